/*
 * Handles three taps on the main page: one shows today's scheduled items in a popup, and the other
 * two open the plans signature view and the NFSe history view modally. The scheduled flow shows a
 * loading image while it works, writes today's date into the shared Session filters and queries
 * the scheduled API. It then hooks the popup's callback back into this page, so the popup can
 * start a new sale or make the page reload.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Custom;
using _belleno.View.Administration;
using _belleno.View.Commercial;
using _belleno.View.Fiscal;
using Rg.Plugins.Popup.Services;
using System.Linq;
using _belleno.Service;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace _belleno.View.Global
{
    public partial class MainPage : ContentPage
    {
        private async void TapGestureRecognizerScheduled_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The loading image also serves as a busy flag: while it is visible, a second tap
            // returns here instead of starting a parallel query.
            if (ImageLoadingScheduled.IsVisible) { return; }

            ImageLoadingScheduled.IsVisible = true;
            ImageScheduled.IsVisible = false;
            ImageScheduledLabel.IsVisible = false;

            // Both bounds are set to the current moment, so the query covers today, and other code
            // that reads Session.FiltersView sees these values afterward.
            Session.FiltersView.StartDate = DateTime.Now;
            Session.FiltersView.EndDate = DateTime.Now;

            //Pesquisa os agendamentos de acordo com o filtro.
            var result = await _serviceScheduledApi.GetList(
                1,
                Session.FiltersView.StartDate,
                Session.FiltersView.EndDate,
                null,
                string.Empty,
                EStatusScheduled.All,
                "DateScheduled",
                "ASC",
                100);

            // The icons must be restored on the error path too, or the loading image would stay
            // visible and the guard above would block every later tap.
            if (result.Errors.Any())
            {
                await _messages.Show(string.Join(" ", result.Errors.ToArray()), true, ETypeAlert.Error);

                ImageScheduled.IsVisible = true;
                ImageScheduledLabel.IsVisible = true;
                ImageLoadingScheduled.IsVisible = false;
                return;
            }

            var popup = new PopUpScheduledDetail(result.Data.Data);

            //Evento que recebe o retorno do redirecionamento do popup.
            popup.CallbackPopUpScheduledDetail += CallbackPopUpScheduledDetail;

            await PopupNavigation.Instance.PushAsync(popup);

            // The tile is re-enabled once the popup has been pushed.
            ImageScheduled.IsVisible = true;
            ImageScheduledLabel.IsVisible = true;
            ImageLoadingScheduled.IsVisible = false;
        }

        /// <summary>
        /// Controla os redirecionamentos do popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallbackPopUpScheduledDetail(object sender, bool e)
        {
            // A true value continues into the new-sale flow, and false reloads the page data.
            if (e)
            {
                FlowNewSale(e);
            }
            else
            {
                LoadOnAppering();
            }
        }

        /// <summary>
        /// Redireciona para View de Assinatura de Planos.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TapGestureRecognizerPlansSignature_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new PlansSignature(showClose: true, showExpired: false));
        }

        private async void TapGestureRecognizerNFSe_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListHistoryNFSe());
        }
    }
}
