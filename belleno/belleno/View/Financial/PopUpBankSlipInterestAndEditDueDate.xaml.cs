/*
 * Drives a popup where the user sets interest, fine, discount and protest terms and the due dates
 * for the current sale's bank slips, then stores or regenerates them. The constructor seeds
 * Session.BankSlipInterest from the stored defaults when flagged, copies it onto each slip and
 * binds the form to it, so form edits reach the slips only when Save copies them again. Due dates
 * change either one slip at a time through a list tap and the date picker, or all at once through
 * a fixed day checked by CheckDates, which reassigns the dates and calls GenerateAgain. Save then
 * generates online or rewrites the local slips, raises the callback and closes.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.ManagmentBankSlip;
using _belleno.Model.Financial;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    public partial class PopUpBankSlipInterestAndEditDueDate : ViewBasePopUp
    {
        /// <summary>
        /// Slip last tapped in the list, which the date picker writes to. It is null until a row is
        /// tapped.
        /// </summary>
        BankSlip _bankSlip;
        /// <summary>
        /// Set once a picker date is applied; on the online Save path it makes GenerateAgain run
        /// before generation.
        /// </summary>
        bool _dueDateChanged;
        /// <summary>
        /// True while fixed-day mode is off, since SetCheck stores the negation of its flag; only
        /// then does tapping a row open the date picker.
        /// </summary>
        bool _startThisMonth = true;
        /// <summary>
        /// Raised after a successful save with the sale's BankSlipGenerated value: true after
        /// online generation, and whatever it already held on the offline path.
        /// </summary>
        public event EventHandler<bool> CallbackEventBankSlipInterestAndEditDueDate;
        public PopUpBankSlipInterestAndEditDueDate()
        {
            InitializeComponent();
            LW.ItemTemplate = new DataTemplate(CreateDueDateDetailCell);

            StackLayoutWarnigPaymet.IsVisible = Session.Company.EnablePaymentNotification;

            // With slips present, the defaults are loaded as needed and then pushed onto each
            // slip; with none, only Session.BankSlipInterest is seeded so the form still shows
            // them.
            if (Session.SaleCurrent.BankSlip.Any())
            {
                var repository = new Repository<BankSlipDefaultInterestFineDiscount>();
                // The flag is cleared after loading, so reopening the popup keeps the user's
                // session edits; Cancel sets it again so the stored defaults are reloaded next
                // time.
                if(Session.BankSlipInterest.IsSetByDefaulInterestFineDiscount)
                {
                    var bankSlipDefaultInterestFineDiscount = repository.GetFirst();

                    // With no stored default record, a new one is created and added, so its
                    // initial values seed the session and later openings find a record.
                    if(bankSlipDefaultInterestFineDiscount == null)
                    {
                        bankSlipDefaultInterestFineDiscount = new BankSlipDefaultInterestFineDiscount();
                        repository.Add(bankSlipDefaultInterestFineDiscount, false);
                    }

                    Session.BankSlipInterest.PercentInterest = bankSlipDefaultInterestFineDiscount.PercentInterest;
                    Session.BankSlipInterest.PercentMonth = bankSlipDefaultInterestFineDiscount.PercentMonth;
                    Session.BankSlipInterest.PercentDiscount = bankSlipDefaultInterestFineDiscount.PercentDiscount;
                    Session.BankSlipInterest.DaysToProtest = bankSlipDefaultInterestFineDiscount.DaysToProtest;

                    Session.BankSlipInterest.IsSetByDefaulInterestFineDiscount = false;
                }

                // Instruction and DueDateFirst come from the session, as the defaults record does
                // not supply them here.
                Session.SaleCurrent.BankSlip.ForEach(ew =>
                {
                    ew.PercentInterest = Session.BankSlipInterest.PercentInterest;
                    ew.PercentMonth = Session.BankSlipInterest.PercentMonth;
                    ew.DaysToProtest = Session.BankSlipInterest.DaysToProtest;
                    ew.PercentDiscount = Session.BankSlipInterest.PercentDiscount;
                    ew.Instruction = Session.BankSlipInterest.Instruction;
                    ew.DueDateFirst = Session.BankSlipInterest.DueDateFirst;
                });
            }
            else
            {
                var repository = new Repository<BankSlipDefaultInterestFineDiscount>();

                if (Session.BankSlipInterest.IsSetByDefaulInterestFineDiscount)
                {
                    var bankSlipDefaultInterestFineDiscount = repository.GetFirst();

                    if (bankSlipDefaultInterestFineDiscount == null)
                    {
                        bankSlipDefaultInterestFineDiscount = new BankSlipDefaultInterestFineDiscount();
                        repository.Add(bankSlipDefaultInterestFineDiscount, false);
                    }

                    Session.BankSlipInterest.PercentInterest = bankSlipDefaultInterestFineDiscount.PercentInterest;
                    Session.BankSlipInterest.PercentMonth = bankSlipDefaultInterestFineDiscount.PercentMonth;
                    Session.BankSlipInterest.PercentDiscount = bankSlipDefaultInterestFineDiscount.PercentDiscount;
                    Session.BankSlipInterest.DaysToProtest = bankSlipDefaultInterestFineDiscount.DaysToProtest;

                    Session.BankSlipInterest.IsSetByDefaulInterestFineDiscount = false;
                }
            }

            Session.BankSlipInterest.InputValueDetail = $"{Session.SaleCurrent.ValueFinalSaleWithDiscountAndOthersValues.FormatBRLSign()} / {Session.SaleCurrent.InputValue.FormatBRLSign()}";

            // The form binds to the shared session object, not to the slips, so edited terms stay
            // in Session.BankSlipInterest until Save copies them onto each slip.
            BindingContext = Session.BankSlipInterest;
            LW.ItemsSource = Session.SaleCurrent.BankSlip;
            // Each row is given 75 units of height, e.g. 4 slips request 300.
            LW.HeightRequest = Session.SaleCurrent.BankSlip.Count * 75;

            // The fixed-day option is offered only for two or more slips; with one slip, the list
            // tap and picker edit its date.
            StackLayoutFixDate.IsVisible = Session.SaleCurrent.BankSlip.Count > 1;
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
            // Past dates cannot be picked; the minimum is the moment the popup opens.
            DatePickerDueDate.MinimumDate = DateTime.Now;

            // Starts with fixed-day mode off: its panel disabled and dimmed, the list at full
            // opacity and row taps opening the picker.
            SetCheck(false);
        }

        void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped row becomes the picker's target; clearing the selection removes the
            // highlight so the same row can be tapped again.
            _bankSlip = e.Item as BankSlip;
            (sender as ListView).SelectedItem = null;

            // In fixed-day mode the tap only records the slip; dates come from CheckDates instead.
            if (_startThisMonth)
            {
                DatePickerDueDate.Date = _bankSlip.DueDate;
                DatePickerDueDate.Focus();
            }
        }
        void DatePickerDueDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The picker edits the slip tapped in the list; with none tapped there is nothing to date.
            if (_bankSlip == null)
                return;

            // DueDateBackup keeps the date from before this change and DueDateAlter marks the slip
            // as edited; the offline Save clears DueDateAlter on every slip unless fixed-day mode
            // is ticked.
            _dueDateChanged = true;
            _bankSlip.DueDateBackup = _bankSlip.DueDate;
            _bankSlip.DueDate = e.NewDate;
            _bankSlip.DueDateAlter = true;
        }

        async void TapGestureRecognizerSave_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Acts as a busy flag: while a save is in progress the spinner is visible and further
            // taps return here.
            if (ImageLoading.IsVisible)
                return;

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            // Form edits live on Session.BankSlipInterest; they reach the slips only through this
            // copy, made before either branch stores or generates them.
            Session.SaleCurrent.BankSlip.ForEach(ew =>
            {
                ew.PercentInterest = Session.BankSlipInterest.PercentInterest;
                ew.PercentMonth = Session.BankSlipInterest.PercentMonth;
                ew.DaysToProtest = Session.BankSlipInterest.DaysToProtest;
                ew.PercentDiscount = Session.BankSlipInterest.PercentDiscount;
                ew.Instruction = Session.BankSlipInterest.Instruction;
                ew.DueDateFirst = Session.BankSlipInterest.DueDateFirst;
            });

            // Online, the slips are generated through the API; offline, they are only rewritten in
            // the local repository.
            if (Session.Dashboard.MobileDataOn)
            {
                if (_dueDateChanged)
                {
                    // Picker edits change dates one slip at a time, so GenerateAgain rebuilds the
                    // set before upload. This path does not call CheckDates; fixed-day dates are
                    // those already set by the day entry or the month toggle.
                    GenerateAgain();
                }

                // The local slips for this sale are removed before the online generation. If that
                // call fails, the sale's slips are stored again and the popup stays open.
                new RepositoryBankSlip().DeleteBySaleId(Session.SaleCurrent.SaleId);

                var response = await new ServiceBankSlipHistoryApi(null).GenerateBankSlip();

                if (!response)
                {
                    new RepositoryBankSlip().Add(Session.SaleCurrent.BankSlip, false);
                    // Errors collected on the sale are joined with commas into one alert.
                    await _messages.Show(string.Join(",", Session.SaleCurrent.Errors.Select(ew => ew)), true, ETypeAlert.Error, 1, true, false);

                    // Hiding the spinner and showing the save label again lets the user retry.
                    ImageLoading.IsVisible = false;
                    LabelSave.IsVisible = true;
                }
                else
                {
                    Session.SaleCurrent.BankSlipGenerated = true;
                    // The callback always receives true here, because the flag is set on the line
                    // before.
                    CallbackEventBankSlipInterestAndEditDueDate?.Invoke(this, Session.SaleCurrent.BankSlipGenerated);

                    Vibrate.VibrateDevice();
                    Back();
                }
            }
            else
            {
                // Without fixed-day mode, the DueDateAlter flags set by the picker are cleared
                // before storing; with it, CheckDates recomputes every date and must pass.
                if (!CheckboxFixDate.IsChecked)
                {
                    Session.SaleCurrent.BankSlip.ForEach(ew =>
                    {
                        ew.DueDateAlter = false;
                    });
                }
                else if (!await CheckDates())
                {
                    // An invalid day stores nothing; the popup stays open for a valid one.
                    ImageLoading.IsVisible = false;
                    LabelSave.IsVisible = true;
                    return;
                }

                Session.BankSlipDueDateChange = true;

                var repositoryBankSlip = new RepositoryBankSlip();
                // Delete then add replaces the sale's stored slips with the current in-memory
                // list.
                repositoryBankSlip.DeleteBySaleId(Session.SaleCurrent.SaleId);
                repositoryBankSlip.Add(Session.SaleCurrent.BankSlip, false);

                // BankSlipGenerated is passed unchanged, so an offline save reports whatever an
                // earlier generation or Cancel left in it.
                CallbackEventBankSlipInterestAndEditDueDate?.Invoke(this, Session.SaleCurrent.BankSlipGenerated);

                Vibrate.VibrateDevice();
                Back();
            }
        }
        async void TapGestureRecognizerCancel_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Cancel is ignored while a save is in progress.
            if (ImageLoading.IsVisible)
                return;

            // Marks the sale as not generated and re-arms default loading for the next opening.
            // Values already copied onto the slips by the constructor or by CheckDates stay as
            // they are.
            Session.SaleCurrent.BankSlipGenerated = false;
            Session.BankSlipInterest.IsSetByDefaulInterestFineDiscount = true;

            Back();
        }
        void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            SetCheck(e.Value);
        }
        void SetCheck(bool value)
        {
            // Turning fixed-day mode on enables its panel and dims the list; _startThisMonth takes
            // the inverse, so list taps stop opening the picker.
            StackLayoutEditAllDates.IsEnabled = value;
            StackLayoutEditAllDates.Opacity = value ? 1 : 0.5f;
            _startThisMonth = !value;
            LW.Opacity = !value ? 1 : 0.5f;
        }
        async void EntryDaySelected_Completed(object sender, EventArgs e)
        {
            // The result is not used here; CheckDates itself shows the alert and enables or dims
            // the save button.
            await CheckDates();
        }
        async Task<bool> CheckDates()
        {
            // Start month is the current one when CheckboxThisMonth is ticked, else the next.
            // AddMonths clamps the day, e.g. from Jan 31 it gives Feb 28 or 29, so only year and
            // month are used below.
            var actualDate = DateTime.Now.AddMonths(CheckboxThisMonth.IsChecked ? 0 : 1);

            // Empty text or a day outside 1 to 31 fails; the save button stays dimmed and disabled
            // until a later check passes or fixed-day mode is unticked.
            if (string.IsNullOrWhiteSpace(EntryDaySelected.Text) || EntryDaySelected.Text.ToInt() > 31 || EntryDaySelected.Text.ToInt() < 1)
            {
                await _messages.Show("Verifique o dia de vencimento, necessário ser de 1 a 31 dias", true, ETypeAlert.Error, 1, false, false);

                LabelCurvedCornersSave.IsEnabled = false;
                LabelCurvedCornersSave.Opacity = 0.5;
                return false;
            }

            var day = EntryDaySelected.Text.ToInt();

            if (CheckboxThisMonth.IsChecked)
            {
                // Starting this month needs a day still ahead: on the 15th, day 15 or earlier
                // fails and 16 passes.
                if (day <= DateTime.Now.Day)
                {
                    await _messages.Show("Não é possível inicial no mês atual para o dia que já passou ou é o dia atual. Verifique o dia escolhido e mês", true, ETypeAlert.Error, 1, false, false);

                    LabelCurvedCornersSave.IsEnabled = false;
                    LabelCurvedCornersSave.Opacity = 0.5;
                    return false;
                }
            }

            var tempDate = actualDate;

            // Each instalment falls in the month after the previous one's starting month, so a
            // weekend shift into the next month does not skip a month. Example: day 31, start Jan
            // 2025 gives Jan 31, Feb 28, Mar 31.
            foreach (var item in Session.SaleCurrent.BankSlip)
            {
                var days = DateTime.DaysInMonth(tempDate.Year, tempDate.Month);
                // Short months clamp the day, e.g. day 30 in February gives the 28th or 29th.
                item.DueDate = new DateTime(tempDate.Year, tempDate.Month, day > days ? days : day);

                // Weekend dates move to the following Monday: Saturday plus 2 days, Sunday plus 1.
                // This can cross into the next month, e.g. Saturday 31 May 2025 becomes Monday 2
                // June.
                if (item.DueDate.DayOfWeek == DayOfWeek.Saturday || item.DueDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    item.DueDate = item.DueDate.AddDays(item.DueDate.DayOfWeek == DayOfWeek.Saturday ? 2 : 1);
                }

                // Stepping from the first of the month keeps AddMonths from clamping the day and
                // drifting later months.
                tempDate = new DateTime(tempDate.Year, tempDate.Month, 1).AddMonths(1);
            }

            // GenerateAgain runs only after every new date is set; the save button is then
            // re-enabled.
            GenerateAgain();

            LabelCurvedCornersSave.IsEnabled = true;
            LabelCurvedCornersSave.Opacity = 1;
            return true;
        }
        public void GenerateAgain()
        {
            // The interest, fine, discount, instruction, first due date and notification settings
            // are read from the first slip before Generate runs, then copied onto every slip
            // afterwards. This assumes at least one slip exists, or bankSlipFirst is null inside
            // the loop.
            var bankSlipFirst = Session.SaleCurrent.BankSlip.FirstOrDefault();

            Session.BankSlipDueDateChange = true;

            // Generate runs with the first account from RepositoryAccountBank; the settings
            // captured above are then reapplied to whatever slips the sale holds afterwards.
            var generate = new GenerateBankSlip();
            var repositoryAccountBank = new RepositoryAccountBank();
            var accountBank = repositoryAccountBank.GetFirst();

            generate.Generate(accountBank, false);

            Session.SaleCurrent.BankSlip.ForEach(ew =>
            {
                ew.PercentInterest = bankSlipFirst.PercentInterest;
                ew.PercentMonth = bankSlipFirst.PercentMonth;
                ew.DaysToProtest = bankSlipFirst.DaysToProtest;
                ew.PercentDiscount = bankSlipFirst.PercentDiscount;
                ew.Instruction = bankSlipFirst.Instruction;
                ew.DueDateFirst = bankSlipFirst.DueDateFirst;

                ew.SendMailTodayDueDate = bankSlipFirst.SendMailTodayDueDate;
                ew.SendMailPaymentThanks = bankSlipFirst.SendMailPaymentThanks;
                ew.SendMailBeforeDueDate = bankSlipFirst.SendMailBeforeDueDate;
                ew.SendMailBeforeDueDateDays = bankSlipFirst.SendMailBeforeDueDateDays;
                ew.SendMailFirstAfterDueDate = bankSlipFirst.SendMailFirstAfterDueDate;
                ew.SendMailFirstAfterDueDateDays = bankSlipFirst.SendMailFirstAfterDueDateDays;
                ew.SendMailSecondAfterDueDate = bankSlipFirst.SendMailSecondAfterDueDate;
                ew.SendMailSecondAfterDueDateDays = bankSlipFirst.SendMailSecondAfterDueDateDays;

                ew.SendSMSTodayDueDate = bankSlipFirst.SendSMSTodayDueDate;
                ew.SendSMSPaymentThanks = bankSlipFirst.SendSMSPaymentThanks;
                ew.SendSMSBeforeDueDate = bankSlipFirst.SendSMSBeforeDueDate;
                ew.SendSMSBeforeDueDateDays = bankSlipFirst.SendSMSBeforeDueDateDays;
                ew.SendSMSFirstAfterDueDate = bankSlipFirst.SendSMSFirstAfterDueDate;
                ew.SendSMSFirstAfterDueDateDays = bankSlipFirst.SendSMSFirstAfterDueDateDays;
                ew.SendSMSSecondAfterDueDate = bankSlipFirst.SendSMSSecondAfterDueDate;
                ew.SendSMSSecondAfterDueDateDays = bankSlipFirst.SendSMSSecondAfterDueDateDays;
            });
        }
        void TapGestureRecognizerFixDate_Tapped(System.Object sender, System.EventArgs e)
        {
            // Unticking re-enables save, since a failed CheckDates may have dimmed it and the
            // fixed-day checks no longer apply; ticking leaves the button as it is.
            if (CheckboxFixDate.IsChecked)
            {
                CheckboxFixDate.IsChecked = false;
                LabelCurvedCornersSave.IsEnabled = true;
                LabelCurvedCornersSave.Opacity = 1;
            }
            else
            {
                CheckboxFixDate.IsChecked = true;
            }
        }
        void TapGestureRecognizerFixMonth_Tapped(System.Object sender, System.EventArgs e)
        {
            CheckboxThisMonth.IsChecked = !CheckboxThisMonth.IsChecked;
            // CheckDates is not awaited and its result is discarded; its alert and save button
            // state follow when the check completes.
            CheckDates();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the popup closes only through
            // Save or Cancel.
            return true;
        }

        async void TapGestureRecognizerPaymentNotification_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Companies without payment notification get a warning and no popup; the constructor
            // also hides the warning panel for them.
            if (!Session.Company.EnablePaymentNotification)
            {
                await _messages.Show("Sua empresa não está habilitada a enviar avisos de cobrança. Contate o comercial para mais detalhes", true, ETypeAlert.Warning, 1, false, false);

                return;
            }

            // The detail popup starts from the first slip's settings; its callback then applies
            // the chosen settings to all slips.
            var popup = new PopUpDetailPaymentNotification(Session.SaleCurrent.BankSlip.FirstOrDefault(), false);

            popup.CallbackEventPaymentNotification += CallbackEventPaymentNotification;

            await PopupNavigation.Instance.PushAsync(popup, true);
        }

        void CallbackEventPaymentNotification(object sender, BankSlipDefaultPaymentNotification e)
        {
            // Every slip gets the same settings; GenerateAgain keeps them aligned by copying the
            // first slip's onto the rest after a regeneration.
            Session.SaleCurrent.BankSlip.ForEach(ew =>
            {
                ew.SendMailTodayDueDate = e.SendMailTodayDueDate;
                ew.SendMailPaymentThanks = e.SendMailPaymentThanks;
                ew.SendMailBeforeDueDate = e.SendMailBeforeDueDate;
                ew.SendMailBeforeDueDateDays = e.SendMailBeforeDueDateDays;
                ew.SendMailFirstAfterDueDate = e.SendMailFirstAfterDueDate;
                ew.SendMailFirstAfterDueDateDays = e.SendMailFirstAfterDueDateDays;
                ew.SendMailSecondAfterDueDate = e.SendMailSecondAfterDueDate;
                ew.SendMailSecondAfterDueDateDays = e.SendMailSecondAfterDueDateDays;

                ew.SendSMSTodayDueDate = e.SendSMSTodayDueDate;
                ew.SendSMSPaymentThanks = e.SendSMSPaymentThanks;
                ew.SendSMSBeforeDueDate = e.SendSMSBeforeDueDate;
                ew.SendSMSBeforeDueDateDays = e.SendSMSBeforeDueDateDays;
                ew.SendSMSFirstAfterDueDate = e.SendSMSFirstAfterDueDate;
                ew.SendSMSFirstAfterDueDateDays = e.SendSMSFirstAfterDueDateDays;
                ew.SendSMSSecondAfterDueDate = e.SendSMSSecondAfterDueDate;
                ew.SendSMSSecondAfterDueDateDays = e.SendSMSSecondAfterDueDateDays;
            });
        }
    }
}
