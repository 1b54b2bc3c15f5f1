/*
 * Shows one accounts-receivable release in a popup for viewing or recording its receipt, and
 * reports the edited entity back to whoever opened it. The constructor binds the passed entity and
 * locks the form or hides actions according to the session user's permissions. Saving validates
 * the entity; a partial amount first opens a pending-balance popup, whose callback sets `_fire`
 * and re-runs the save so the release is posted. After posting, `_fireDisappearing` is cleared so
 * the edit callback raised by the save is not raised again when the popup closes. Other handlers
 * print, email or share a receipt PDF, or call the delete endpoints.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.CustomRenderers;
using _belleno.FluentValidation;
using _belleno.Mail;
using _belleno.Model.Financial;
using _belleno.Model.Global;
using _belleno.Print;
using _belleno.Service;
using _belleno.View.Administration;
using _belleno.View.Global;
using FluentValidation.Results;
using FFImageLoading.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using _belleno.Model.Global.Resume;
using Rg.Plugins.Popup.Pages;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAccountsReceivableReleaseEdit : ViewBasePopUp
    {
        /// <summary>
        /// The caller's own object, used as BindingContext; every handler mutates it in place, so
        /// the caller sees the changes through the callback.
        /// </summary>
        private AccountsReceivableRelease _entity;
        private SendMailAPI _sendMailAPI = new SendMailAPI();
        /// <summary>
        /// Invoked directly with no null check, so a subscriber must be attached before the popup
        /// can save or close.
        /// </summary>
        public EventHandler<AccountsReceivableRelease> CallbackEventHandlerAccountsReceivableReleaseEdit;
        private ServiceAccountsReceivableApi _serviceAccountsReceivableApi = new ServiceAccountsReceivableApi();
        /// <summary>
        /// Set once the pending-balance popup has returned a scheduled date, so the next save posts
        /// instead of asking again.
        /// </summary>
        private bool _fire = false;
        /// <summary>
        /// True by default so closing the popup reports the entity; save and total-delete paths
        /// clear it after reporting or on failure.
        /// </summary>
        private bool _fireDisappearing = true;

        public PopUpAccountsReceivableReleaseEdit(AccountsReceivableRelease obj)
        {
            InitializeComponent();
            _entity = obj;
            // Derives the id from the navigation object so validation and posting see it; it stays
            // null when no form of payment is attached.
            _entity.FormPaymentId = obj.FormPayment != null ? (Guid?)obj.FormPayment.FormPaymentId : null;
            // A release with no receipt date defaults to now, which the date picker then shows.
            if (_entity.DateReceived is null)
                _entity.DateReceived = DateTime.Now;
            BindingContext = _entity;
            // Leaves a 20-unit margin on each side, e.g. a 400-wide screen gives 360.
            StacklayoutPopUp.WidthRequest = _belleno.Common.Session.DataDeviceAndApp.screenWidth - 40;
            // Users without receive permission get a dimmed, disabled view with no action buttons.
            if (!_belleno.Common.Session.ApplicationUser.AllowReceiveAccountsReceivable)
            {
                StackLayoutView.IsEnabled = false; // Evita que se altere 
                StackLayoutView.Opacity = 0.75;
                StackLayoutActions.IsVisible = false;
                StackLayoutWarnig.IsVisible = false;
                LabelHeader.Text = "Visualizar";
            }

            // Deleting requires both admin rights and receive permission.
            FrameDeleteRelease.IsVisible = _belleno.Common.Session.ApplicationUser.IsAdmin && _belleno.Common.Session.ApplicationUser.AllowReceiveAccountsReceivable;
            // Options are disabled and half-transparent for a deleted release.
            LabelOptionsActive.IsEnabled = _entity.StatusAccountPayableReceivable != EStatusAccountPayableReceivable.Deleted;
            LabelOptionsActive.Opacity = _entity.StatusAccountPayableReceivable == EStatusAccountPayableReceivable.Deleted ? 0.5f : 1;
        }

        /// <summary>
        /// Swaps the label for a spinner while SaveRelase runs; also re-entered from the
        /// pending-balance callback with a null sender.
        /// </summary>
        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;
            await SaveRelase();
            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        /// <summary>
        /// Setting the received amount to the full value means SaveRelase never takes the
        /// partial-balance branch here.
        /// </summary>
        private async void TapGestureRecognizerSaveTotal_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            _entity.ValueReceived = _entity.Value;
            _entity.DateReceived = DatePickerDateReceived.Date;
            ImageLoadingTotal.IsVisible = true;
            LabelSaveTotal.IsVisible = false;
            await SaveRelase();
            LabelSaveTotal.IsVisible = true;
            ImageLoadingTotal.IsVisible = false;
        }


        /// <summary>
        /// Example: with Value 100 and ValueReceived 60, the first call opens the pending-balance
        /// popup; its callback sets `_fire` and calls save again, which then posts the release.
        /// </summary>
        private async Task SaveRelase()
        {
            AccountsReceivableReleaseFluentValidation fluentValidation = new AccountsReceivableReleaseFluentValidation();
            ValidationResult resultValidation = fluentValidation.Validate(_entity);
            // Waits half a second after validating and before acting on the result.
            await Task.Delay(500);
            if (resultValidation.IsValid)
            {
                if (_entity.ValueReceived < _entity.Value && !_fire)
                {
                    PopUpAccountsReceivableReleaseDateBalancePending _popUp = new PopUpAccountsReceivableReleaseDateBalancePending(_entity, false);
                    _popUp.CallbackEventHandlerAccountsReceivableReleaseDateBalancePending += CallbackEventHandlerAccountsReceivableReleaseDateBalancePending;
                    await PopupNavigation.Instance.PushAsync(_popUp);
                }
                else
                {
                    // Posts the release; the returned response carries a success flag and error
                    // strings.
                    SyncViewResponse syncViewResponse = await _serviceAccountsReceivableApi.PostNewRelease(_entity);

                    if (!syncViewResponse.Success)
                    {
                        // Server errors are joined with " / ", so ["a","b"] shows as "a / b"; the
                        // caller is still notified with the unchanged entity.
                        await _messages.Show(string.Join(" / ", syncViewResponse.Errors.Select(ew => ew)), true, ETypeAlert.Error);
                        _fireDisappearing = false; // Evita a executar OnDisappearing, pois a mesma executa uma callback de alteração na tela de contas a receber
                        CallbackEventHandlerAccountsReceivableReleaseEdit(this, _entity);
                    }
                    else
                    {
                        // Marks the local entity Paid before notifying the caller.
                        _entity.StatusAccountPayableReceivable = EStatusAccountPayableReceivable.Paid;
                        // Evita a executar OnDisappearing, pois a mesma executa uma callback de alteração na tela de contas a receber, e como nesse caso está tudo atualizado não há a necessidade de executar essa callback
                        _fireDisappearing = false;
                        CallbackEventHandlerAccountsReceivableReleaseEdit(this, _entity);
                        await _messages.Show("Lançamento realizado com sucesso", true, ETypeAlert.Success);
                    }
                }
            }
            else
            {
                // Validation failures show every rule message and post nothing.
                await _messages.Show(resultValidation.Errors.Select(ew => ew.ErrorMessage).ToList(), 
                    true, ETypeAlert.Error);
            }
        }

        private async void TapGestureRecognizerDeleteRelease_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Removes this release on the server; `_fireDisappearing` is left as is, so closing
            // still reports the entity.
            SyncViewResponse syncViewResponse = await _serviceAccountsReceivableApi.DeleteRelease(_entity.AccountsReceivableReleaseId);

            if (!syncViewResponse.Success)
                await _messages.Show(string.Join(" / ", syncViewResponse.Errors.Select(ew => ew)), true, ETypeAlert.Error);
            else
            {

                // On success the local status reverts to waiting for payment.
                _entity.StatusAccountPayableReceivable = EStatusAccountPayableReceivable.WaitingPayReceive;
                await _messages.Show("Lançamento excluído com sucesso", true, ETypeAlert.Success, 1, true);
            }
        }

        private async void TapGestureRecognizerSelectFormPayment_Tapped(object sender, EventArgs e)
        {
            PopUpSelectFormPayment _popUp = new PopUpSelectFormPayment(true);
            _popUp.CallbackEventHandlerSelectedFormaPayment += CallbackEventHandlerSelectedFormaPayment;
            await PopupNavigation.Instance.PushAsync(_popUp);
        }

        /// <summary>
        /// Stores both the id and the object so validation and display agree, and resets the label
        /// colour from its placeholder state.
        /// </summary>
        private void CallbackEventHandlerSelectedFormaPayment(object sender, FormPayment e)
        {
            _entity.FormPaymentId = e.FormPaymentId;
            _entity.FormPayment = e;
            LabelSelecFormaPayment.Text = e.Name;
            LabelSelecFormaPayment.TextColor = ColorsApp.LabelDefault;
        }

        /// <summary>
        /// Keeps the entity's receipt date in step with the picker.
        /// </summary>
        private void DatePickerPaid_DateSelected(object sender, DateChangedEventArgs e)
        {
            _entity.DateReceived = e.NewDate;
        }

        /// <summary>
        /// Only the scheduled date is copied from the returned entity before the save is re-run.
        /// </summary>
        private void CallbackEventHandlerAccountsReceivableReleaseDateBalancePending(object sender, AccountsReceivableRelease e)
        {
            _entity.DateScheduled = e.DateScheduled;
            _fire = true;
            TapGestureRecognizerSave_Tapped(null, null);
        }

        private async void TapGestureRecognizerPrint_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            bool isPrinterSelected = _belleno.Common.Session.ParametersMobile.IsPrinterSelected;
            // With no printer chosen, the printer list is opened and nothing is printed; the user
            // must tap Print again.
            if (!isPrinterSelected)
            {
                await PopupNavigation.Instance.PushAsync(new Printers());
                return;
            }
            await PrintAccountReceive.Print(_entity, false);
        }

        private async void TapGestureRecognizerSendMail_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The request URL carries the release id and sendmail=true.
            await _sendMailAPI.Send($"{EndPoint.AccountsReceivable}/print-receipt-send-mail?accountsReceivableReleaseId={_entity.AccountsReceivableReleaseId}&sendmail=true");
        }

        private async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            try
            {
                // Any failure while fetching the PDF or opening the share sheet ends in the same
                // generic error message.
                FileView file = await _serviceAccountsReceivableApi.GetPDF(_entity.AccountsReceivableReleaseId);
                await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareFileRequest
                {
                    Title = "Segue comprovante",
                    File = new Xamarin.Essentials.ShareFile(file.FullPath, "application/pdf")
                }
                );
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error);
            }
        }

        protected override void OnDisappearing()
        {
            // Reports the entity on close unless a save path already reported it or cleared the
            // flag.
            if (_fireDisappearing)
                CallbackEventHandlerAccountsReceivableReleaseEdit(this, _entity);

            base.OnDisappearing();
        }

        private async void TapGestureRecognizerDeleteReleaseTotal_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Fills in the full value and the current time before calling the total-delete
            // endpoint, with the same spinner swap as the save buttons.
            _entity.ValueReceived = _entity.Value;
            _entity.DateReceived = DateTime.Now;
            ImageLoadingDeleteReleaseTotal.IsVisible = true;
            LabelDeleteReleaseTotal.IsVisible = false;
            await DeleteRelaseTotal();
            LabelDeleteReleaseTotal.IsVisible = true;
            ImageLoadingDeleteReleaseTotal.IsVisible = false;
        }

        private async Task DeleteRelaseTotal()
        {
            // Same half-second wait as SaveRelase before calling the server.
            await Task.Delay(500);
            SyncViewResponse syncViewResponse = await _serviceAccountsReceivableApi.DeleteReleaseTotal(_entity.AccountsReceivableReleaseId);

            if (!syncViewResponse.Success)
            {
                await _messages.Show(string.Join(" / ", syncViewResponse.Errors.Select(ew => ew)), true, ETypeAlert.Error);
                // On failure the close callback is suppressed, so the caller is not notified at
                // all.
                _fireDisappearing = false; // Evita a executar OnDisappearing, pois a mesma executa uma callback de alteração na tela de contas a receber
            }
            else
            {
                // On success the local status becomes Paid and the close callback still fires.
                _entity.StatusAccountPayableReceivable = EStatusAccountPayableReceivable.Paid;
                await _messages.Show("Lançamento excluído com sucesso", true, ETypeAlert.Success, 1, true);
            }
        }
    }
}
