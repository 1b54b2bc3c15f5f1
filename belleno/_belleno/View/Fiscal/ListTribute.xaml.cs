/*
 * Shows NCM tribute records from a local repository in a list, first pulling fresh data from a
 * remote service when mobile data is on. Tapping a row or the new button opens a detail popup. The
 * page subscribes to the popup's callback and reloads the whole list through UpdateList when it
 * fires.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Fiscal;
using _belleno.Repository;
using _belleno.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListTribute : ViewBase
    {
        readonly RepositoryTributeNCM _repository = new RepositoryTributeNCM();

        public ListTribute()
        {
            InitializeComponent();

            Load();
        }

        /// <summary>
        /// Hides the list and new button behind a loading image until data is ready. The new button
        /// only reappears if the session has access.
        /// </summary>
        async void Load()
        {
            LW.IsVisible = false;
            ImageNew.IsVisible = false;
            ImageLoading.IsVisible = true;

            if (Session.Dashboard.MobileDataOn)
                await LoadOnline();
            else
            {
                ImageLoading.IsVisible = false;
                await UpdateList();
            }

            ImageNew.IsVisible = Session.Dashboard.HasAccess;
        }

        async Task LoadOnline()
        {
            // Waits one second before the request, and the loading image stays visible throughout.
            await Task.Delay(1000);

            var service = new ServiceTributeNCMAndStateApi();
            var response = await service.GetTributeNCM();

            // On failure the error is shown, but the list still loads from whatever the repository
            // already holds.
            if (!response)
                await _messages.Show("Ocorreu um erro ao atualizar os dados. Verifique sua conexão e tente novamente", true, ETypeAlert.Error, 1, false, false);

            ImageLoading.IsVisible = false;
            UpdateList();
        }

        async Task UpdateList()
        {
            var itens = _repository.GetAll("NCM", false);
            // The empty label and the list are mutually exclusive, so with zero items only the
            // label shows.
            LabelSearchLWEmpty.IsVisible = !itens.Any();
            LW.IsVisible = itens.Any();
            LW.ItemsSource = itens.ToList();
        }

        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var itemSelect = (e.Item as TributeNCM);

            (sender as ListView).SelectedItem = null;

            // Reloads the record by id so the popup gets the stored version, not the list row.
            var response = _repository.GetById(itemSelect.TributeNCMId);

            PopUpDetailNCM popUpDetail = new PopUpDetailNCM(response, true);
            popUpDetail.CallbackEventHandlerTributeNCM += CallbackEventHandlerTributeNCM;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUpDetail);
        }

        async void TapGestureRecognizerNewTributeNCM_TappedAsync(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // A blank record flagged New opens the same popup in create mode.
            var contenpopup = new PopUpDetailNCM(new TributeNCM { New = true }, true);
            contenpopup.CallbackEventHandlerTributeNCM += CallbackEventHandlerTributeNCM;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(contenpopup);
        }

        void CallbackEventHandlerTributeNCM(object sender, TributeNCM e)
        {
            // The returned record is ignored, and the full list is re-read.
            UpdateList();
        }
    }
}
