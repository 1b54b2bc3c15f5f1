using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Financial;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailPaymentNotification : ViewBasePopUp
    {
        /// <summary>
        /// From the menu the company defaults are read from and saved to the server; from a slip
        /// popup the slip's own settings are edited and handed back through the callback.
        /// </summary>
        private readonly bool _fromMenu;
        private BankSlipDefaultPaymentNotification _entity = new BankSlipDefaultPaymentNotification();
        private Service.ServiceBankSlipDefaultPaymentNotificationApi _serviceApi = new Service.ServiceBankSlipDefaultPaymentNotificationApi();
        private Repository.Repository<BankSlipDefaultPaymentNotification> _repository = new Repository.Repository<BankSlipDefaultPaymentNotification>();

        /// <summary>
        /// Raised after a successful save with the edited settings. From a slip this is the only
        /// way the changes leave the popup, since nothing is stored then.
        /// </summary>
        public EventHandler<BankSlipDefaultPaymentNotification> CallbackEventPaymentNotification;

        /// <summary>
        /// Copies the slip's mail and SMS flags and day counts into a separate entity, so edits
        /// reach the caller only through the callback. A null slip leaves the entity's defaults.
        /// </summary>
        public PopUpDetailPaymentNotification(BankSlip bankSlip, bool fromMenu)
        {
            InitializeComponent();

            _fromMenu = fromMenu;

            if (bankSlip != null)
            {
                _entity.SendMailTodayDueDate = bankSlip.SendMailTodayDueDate;
                _entity.SendMailPaymentThanks = bankSlip.SendMailPaymentThanks;
                _entity.SendMailBeforeDueDate = bankSlip.SendMailBeforeDueDate;
                _entity.SendMailBeforeDueDateDays = bankSlip.SendMailBeforeDueDateDays;
                _entity.SendMailFirstAfterDueDate = bankSlip.SendMailFirstAfterDueDate;
                _entity.SendMailFirstAfterDueDateDays = bankSlip.SendMailFirstAfterDueDateDays;
                _entity.SendMailSecondAfterDueDate = bankSlip.SendMailSecondAfterDueDate;
                _entity.SendMailSecondAfterDueDateDays = bankSlip.SendMailSecondAfterDueDateDays;
                _entity.SendSMSTodayDueDate = bankSlip.SendSMSTodayDueDate;
                _entity.SendSMSPaymentThanks = bankSlip.SendSMSPaymentThanks;
                _entity.SendSMSBeforeDueDate = bankSlip.SendSMSBeforeDueDate;
                _entity.SendSMSBeforeDueDateDays = bankSlip.SendSMSBeforeDueDateDays;
                _entity.SendSMSFirstAfterDueDate = bankSlip.SendSMSFirstAfterDueDate;
                _entity.SendSMSFirstAfterDueDateDays = bankSlip.SendSMSFirstAfterDueDateDays;
                _entity.SendSMSSecondAfterDueDate = bankSlip.SendSMSSecondAfterDueDate;
                _entity.SendSMSSecondAfterDueDateDays = bankSlip.SendSMSSecondAfterDueDateDays;
            }

            BindingContext = _entity;

            // Screen width minus 30 leaves 15 on each side. For example, a 360-wide screen gives a
            // 330-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!_fromMenu)
                return;

            // Online the server copy is loaded (and cached by the service); offline the cached copy.
            _entity = Session.Dashboard.MobileDataOn ? await _serviceApi.Get() : (_repository.GetFirst() ?? new BankSlipDefaultPaymentNotification());

            if (_entity.Errors.Any())
                await _messages.Show(string.Join(" / ", _entity.Errors), true, ETypeAlert.Error);

            BindingContext = _entity;
        }

        async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The visible spinner marks a save in progress, so a second tap during a save returns
            // here instead of saving twice.
            if (ImageLoading.IsVisible)
                return;

            var validationResult = new PaymentNotificationFluentValidation().Validate(_entity);

            if (!validationResult.IsValid)
            {
                await _messages.Show(validationResult.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error);
                return;
            }

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            if (_fromMenu)
            {
                var response = await _serviceApi.Update(_entity);

                if (!response.Success)
                {
                    await _messages.Show(string.Join(" / ", response.Errors), true, ETypeAlert.Error);

                    // On failure the button comes back and the popup stays open so the save can be
                    // retried.
                    LabelSave.IsVisible = true;
                    ImageLoading.IsVisible = false;
                    return;
                }

                // The local table keeps a single copy, read by the slip popups when offline.
                _repository.Delete();
                // Stored with Sync and New cleared because the server update above has already
                // succeeded.
                _entity.Sync = false;
                _entity.New = false;
                _repository.Add(_entity, false);
            }

            // The popup is closed before the callback runs, so the caller gets the entity only
            // after navigation completes.
            await PopupNavigation.Instance.PopAsync(true);
            CallbackEventPaymentNotification?.Invoke(this, _entity);
        }
    }
}
