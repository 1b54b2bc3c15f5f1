/*
 * Base page for the app's screens, holding shared helpers and paging fields for subclasses and
 * handling back navigation and the loading overlay. Back pops the top modal page when there is
 * one, ignores any error from the pop and always hides the keyboard; the hardware back button goes
 * through it. StarLoading pushes a Loading popup onto the Rg.Plugins.Popup stack. The EndLoading
 * overloads pop the top popup, which is the loading one only if nothing was pushed above it.
 */
using System;
using System.Threading.Tasks;
using _belleno.Custom;
using _belleno.Repository;
using _belleno.Service;
using _belleno.Model.Administration;
using Rg.Plugins.Popup.Services;
using _belleno.View.Common;
using Xamarin.Forms;
using _belleno.View.Global;
using _belleno.View.Commercial;

namespace _belleno.Common
{
    public class ViewBase : ContentPage
    {
        protected bool _hasData = true;

        /// <summary>
        /// Page size and starting offset for subclasses' paging; nothing in this class reads them.
        /// </summary>
        protected int _rowCount = 15;

        protected int _offset = 0;

        protected string _searchr;

        protected Messages _messages = new Messages();

        protected TapGestureRecognizer _tapVoltar = new TapGestureRecognizer();

        protected AnimationEffect _animation = new AnimationEffect();

        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        protected ServiceApp _serviceApp = new ServiceApp();

        protected bool _onlineMode;

        protected override bool OnBackButtonPressed()
        {
            Back();
            // Returning true marks the press as handled, so the platform's default back action
            // does not also run.
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected async void Back_Clicked(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            Back();
        }

        protected async void Back()
        {
            try
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    await Navigation.PopModalAsync();
                }
            }
            catch (Exception)
            {
            }

            KeyboardDevice.HideKeyboard();
        }

        protected async Task StarLoading()
        {
            await PopupNavigation.Instance.PushAsync(new _belleno.View.Common.Loading(),true);
        }

        protected async Task EndLoading(bool alert = false, string mensagem = "Ação realizada com sucesso", bool vibrar = false)
        {
            if (alert)
            {
                // The alert is started before the loading popup is popped.
                _messages.Show(mensagem, vibrar, Enums.ETypeAlert.Warning);
            }

            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        protected async Task EndLoading(bool apiCheck)
        {
            if (apiCheck)
            {
                // With apiCheck, an API error or missing internet access leaves the loading popup
                // open. Otherwise the popup is popped without checking the stack count.
                if (Session.StatusSync.ErrorApi)
                {
                    return;
                }

                //Sem acesso a internet caregar a lista offline
                if(!Session.StatusSync.NoInternetAccess)
                {
                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
            else
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync(true);
                }         
            }
        }

        protected async void TapGestureRecognizerOptionsReport_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpOptionsReport());
        }

        protected async void TapGestureRecognizerOptionsSaleComplete_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpOptionsSaleComplete(false));
        }
    }
}
