/*
 * Shows the bank slip default instructions fetched from the API in a list, and lets the user open
 * each one in a detail popup or create a new one. Load clears the shared _list, refills it from
 * the service and switches between the list and an empty-state panel. Both popups register the
 * same callback, so when a popup raises it the page reloads from the API. When the page
 * disappears, the repository's Delete is called and then Add receives a copy of the current list.
 */
using static _belleno.Common.Enums;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using _belleno.Model.Financial;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static _belleno.Common.Session;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListBankSlipDefaultInstructions : _belleno.Common.ViewBase
    {
        private Repository<BankSlipDefaultInstructions> _repository = new Repository<BankSlipDefaultInstructions>();
        private ObservableCollection<BankSlipDefaultInstructions> _list = new ObservableCollection<BankSlipDefaultInstructions>();
        private ServiceBankSlipDefaultInstructionsApi _serviceBankSlipDefaultInstructionsApi = new ServiceBankSlipDefaultInstructionsApi();

        public ListBankSlipDefaultInstructions()
        {
            InitializeComponent();
            // Only administrators see the button for creating a new instruction.
            ImageNew.IsVisible = ApplicationUser.IsAdmin;
            Load();
        }

        private async void Load()
        {            
            await StarLoading();
            // Clearing first keeps a reload triggered by a popup callback from appending
            // duplicates.
            _list.Clear();

            var res = await _serviceBankSlipDefaultInstructionsApi.Get();
            foreach (var item in res)
            {
                _list.Add(item);
            }

            LW.ItemsSource = _list;
            // The list and the empty-state panel are always set to opposite visibility.
            LW.IsVisible = _list.Any();
            StackLayoutsearchLWEmpty.IsVisible = !_list.Any();

            await EndLoading(false, "Ação realizada com sucesso", false);
        }
        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as BankSlipDefaultInstructions;
            (sender as ListView).SelectedItem = null;
            // Items opened from the list are marked as deletable before the popup receives them.
            item.AllowDelete = true;
            var PopUpDetailBankSlipDefaultInstructions = new PopUpDetailBankSlipDefaultInstructions(item);
            PopUpDetailBankSlipDefaultInstructions.CallbackEventHandlerBankSlipDefaultInstructions += CallbackEventHandlerBankSlipDefaultInstructions;
            await PopupNavigation.Instance.PushAsync(PopUpDetailBankSlipDefaultInstructions, true);
        }

        private void CallbackEventHandlerBankSlipDefaultInstructions(object sender, EventArgs e)
        {
            Load();
        }

        private async void TapGestureRecognizerNew_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // With three instructions already loaded, a warning is shown and no popup opens.
            if (_list.Count >= 3)
            {
                await _messages.Show("Permitido apenas 3 instruções adicionais", true, ETypeAlert.Warning);
                return;
            }
            var PopUpDetailBankSlipDefaultInstructions = new PopUpDetailBankSlipDefaultInstructions(new BankSlipDefaultInstructions() { New = true });
            PopUpDetailBankSlipDefaultInstructions.CallbackEventHandlerBankSlipDefaultInstructions += CallbackEventHandlerBankSlipDefaultInstructions;
            await PopupNavigation.Instance.PushAsync(PopUpDetailBankSlipDefaultInstructions, true);
        }

        protected override void OnDisappearing()
        {
            // Delete runs before Add, and ToList hands Add a snapshot of the list.
            _repository.Delete();
            _repository.Add(_list?.ToList());
            base.OnDisappearing();
        }
    }
}
