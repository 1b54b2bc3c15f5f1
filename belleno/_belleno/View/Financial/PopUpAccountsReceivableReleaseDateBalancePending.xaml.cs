/*
 * Shows one receivable release entry as the popup's BindingContext, in one of two modes. In edit
 * mode the value entry stays editable and the header shows the installment details; otherwise the
 * entry shows the pending balance read-only. Saving closes the popup and hands the same entity to
 * the callback.
 */
using _belleno.Model.Financial;
using _belleno.Common;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAccountsReceivableReleaseDateBalancePending : ViewBasePopUp
    {
        AccountsReceivableRelease _entity;

        public EventHandler<AccountsReceivableRelease> CallbackEventHandlerAccountsReceivableReleaseDateBalancePending;

        public PopUpAccountsReceivableReleaseDateBalancePending(AccountsReceivableRelease obj, bool editReleaseSale = false)
        {
            InitializeComponent();

            this._entity = obj;
            this.BindingContext = _entity;

            if (editReleaseSale)
            {
                // Focus and cursor are set once the popup appears, placing the cursor after the
                // current text.
                Appearing += (sender, e) =>
                {
                    EntryValue.Focus();
                    EntryValue.CursorPosition = EntryValue.Text.Length;
                };

                this.LabelHeader.Text = _entity.InstallmentsDetail;
            }
            else
            {
                this.EntryValue.Text = _entity.ValueBalanceDetail;
                this.LabelHeader.Text = "Saldo pendente";
                this.EntryValue.IsReadOnly = true;
            }

            // The panel leaves a 60-unit margin: a 400-wide screen gives a 340-wide panel.
            this.StacklayoutPopUp.WidthRequest = _belleno.Common.Session.DataDeviceAndApp.screenWidth - 60;

        }

        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The popup is closed before the callback runs, so subscribers act after it is gone.
            await PopupNavigation.Instance.PopAsync();
            CallbackEventHandlerAccountsReceivableReleaseDateBalancePending?.Invoke(this, _entity);
        }
    }
}
