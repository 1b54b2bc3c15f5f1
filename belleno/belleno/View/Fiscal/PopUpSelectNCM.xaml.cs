/*
 * Lists the NCM tax records from the repository and passes the tapped one to the opener through
 * CallbackEventSelectNCM, then closes. The new-record tap opens PopUpDetailNCM for a blank record.
 * When that popup reports back, the list is reloaded and the returned record is passed on as a
 * selection, while this popup stays open.
 */
using _belleno.Common;
using _belleno.Model.Fiscal;
using _belleno.Repository;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectNCM : ViewBasePopUp
    {
        private RepositoryTributeNCM repository = new RepositoryTributeNCM();

        public EventHandler<TributeNCM> CallbackEventSelectNCM;

        public PopUpSelectNCM()
        {
            InitializeComponent();
            // Loaded once here; it is reloaded only after the detail popup calls back.
            LW.ItemsSource = repository.GetAllNCM();
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var _item = e.Item as TributeNCM;
            (sender as ListView).SelectedItem = null;
            // The subscriber runs before the popup is popped; _item is null if the tapped item is
            // not a TributeNCM.
            CallbackEventSelectNCM?.Invoke(this,_item);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private async void TapGestureRecognizerNewNCM_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // New = true marks the record as not yet stored.
            PopUpDetailNCM popUpDetailNCM = new PopUpDetailNCM(new TributeNCM() { New = true }, false);
            popUpDetailNCM.CallbackEventHandlerTributeNCM += CallbackEventHandlerTributeNCM;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUpDetailNCM);
        }

        private void CallbackEventHandlerTributeNCM(object sender, TributeNCM e)
        {
            // Reloading lets the record that came back from the detail popup appear in the list.
            LW.ItemsSource = repository.GetAllNCM();
            CallbackEventSelectNCM?.Invoke(this, e);
        }
    }
}
