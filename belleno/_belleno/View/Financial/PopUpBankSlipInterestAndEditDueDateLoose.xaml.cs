/*
 * Lets the user set interest, fine, discount, instruction and payment-notice settings and due
 * dates on the current sale's bank slips in Session.SaleCurrent.BankSlip, then store or generate
 * them. The constructor loads defaults through the APIs when mobile data is on, or from local
 * repositories otherwise, and writes them onto the session sale, which becomes the binding
 * context. Due dates change either one slip at a time, by tapping a row and picking a date, or for
 * every slip from a chosen day through CheckDates. Both paths set _dueDateChanged, which the save
 * handler reads. Saving stamps every slip with _looseId and the current rates. It then generates
 * the slips online, regenerating first when dates changed, or replaces the sale's local slips when
 * offline.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.ManagmentBankSlip;
using _belleno.Model.Financial;
using _belleno.Service;
using _belleno.View.Global;
using FluentValidation.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpBankSlipInterestAndEditDueDateLoose : ViewBasePopUp
    {
        /// <summary>
        /// Slip last tapped in the list and the target of the date picker; null until a row is
        /// tapped.
        /// </summary>
        private BankSlip _bankSlip;
        /// <summary>
        /// Kept as the inverse of the fixed-day checkbox by SetCheck; a row tap opens the date
        /// picker only while this is true.
        /// </summary>
        private bool _startThisMonth = true;
        /// <summary>
        /// One id per popup instance, stamped on every slip at save and in GenerateAgain so the
        /// slips from one session share it.
        /// </summary>
        private Guid _looseId = Guid.NewGuid();
        /// <summary>
        /// Set by the date picker and by CheckDates; the online save path regenerates the slips
        /// only when it is true.
        /// </summary>
        private bool _dueDateChanged;
        private ServiceBankSlipHistoryApi _serviceBankSlipHistoryApi =
            new ServiceBankSlipHistoryApi(null);
        /// <summary>
        /// These three start as empty objects and are replaced by LoadDefaultData in the
        /// constructor.
        /// </summary>
        private BankSlipDefaultInterestFineDiscount _bankSlipDefaultInterestFineDiscount =
            new BankSlipDefaultInterestFineDiscount();
        private IEnumerable<BankSlipDefaultInstructions> _bankSlipDefaultInstructions =
            new List<BankSlipDefaultInstructions>();
        /// <summary>
        /// May be null after loading, which LoadDefaultData checks before copying notification
        /// settings.
        /// </summary>
        private BankSlipDefaultPaymentNotification _bankSlipDefaultPaymentNotification =
            new BankSlipDefaultPaymentNotification();

        public PopUpBankSlipInterestAndEditDueDateLoose()
        {
            // Must run before any named control such as LW or EntrySystemValue is touched.
            InitializeComponent();
            // Each list row is built by BankSlipRowTemplate.
            LW.ItemTemplate = new DataTemplate(new BankSlipRowTemplate().LoadDataTemplate);
            StackLayoutWarnigPaymet.IsVisible = Session.Company.EnablePaymentNotification;
            // Defaults are written into Session.SaleCurrent before it becomes the binding context
            // on the next line.
            LoadDefaultData();
            BindingContext = Session.SaleCurrent;
            // On every appearance the value entry gets focus with the cursor after its last
            // character.
            Appearing += (sender, e) =>
            {
                EntrySystemValue.Focus();
                EntrySystemValue.CursorPosition = EntrySystemValue.Text.Length;
            };
            // Popup width is the device screen width less 30.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
        }

        /// <summary>
        /// Do load for defaults parameters for users
        /// </summary>
        private void LoadDefaultData()
        {
            // Online, the three default records come from the APIs; offline, they come from the
            // local repositories.
            if (Session.Dashboard.MobileDataOn)
            {
                // The three calls run in sequence on a worker thread, and Wait blocks until all
                // finish, so the fields are set before the copy below reads them.
                Task.Run(async () =>
                {
                    var serviceBankSlipDefaultInterestFineDiscountApi =
                        new ServiceBankSlipDefaultInterestFineDiscountApi();
                    _bankSlipDefaultInterestFineDiscount = await serviceBankSlipDefaultInterestFineDiscountApi.Get();
                    var serviceBankSlipDefaultInstructionsApi = new ServiceBankSlipDefaultInstructionsApi();
                    _bankSlipDefaultInstructions = await serviceBankSlipDefaultInstructionsApi.Get();
                    var serviceBankSlipDefaultPaymentNotificationApi = new ServiceBankSlipDefaultPaymentNotificationApi();
                    _bankSlipDefaultPaymentNotification = await serviceBankSlipDefaultPaymentNotificationApi.Get();
                }).Wait();
            }
            else
            {
                var rBankSlipDefaultInterestFineDiscount = new Repository.Repository<BankSlipDefaultInterestFineDiscount>();
                var rBankSlipDefaultInstructions = new Repository.Repository<BankSlipDefaultInstructions>();
                var rBankSlipDefaultPaymentNotification = new Repository.Repository<BankSlipDefaultPaymentNotification>();
                _bankSlipDefaultInterestFineDiscount = rBankSlipDefaultInterestFineDiscount.GetFirst();
                _bankSlipDefaultInstructions = rBankSlipDefaultInstructions.GetAll();
                _bankSlipDefaultPaymentNotification = rBankSlipDefaultPaymentNotification.GetFirst();
                // When no interest default is stored locally, an empty one is created and added,
                // so later offline loads find a record.
                if (_bankSlipDefaultInterestFineDiscount == null)
                {
                    _bankSlipDefaultInterestFineDiscount = new BankSlipDefaultInterestFineDiscount();
                    rBankSlipDefaultInterestFineDiscount.Add(_bankSlipDefaultInterestFineDiscount, false);
                }
            }
            // Copies the default rates onto the sale, where the bound controls can edit them
            // before save reads them back.
            Session.SaleCurrent.PercentInterst = _bankSlipDefaultInterestFineDiscount.PercentInterest;
            Session.SaleCurrent.PercentMonth = _bankSlipDefaultInterestFineDiscount.PercentMonth;
            Session.SaleCurrent.PercentDiscount = _bankSlipDefaultInterestFineDiscount.PercentDiscount;
            // Notification defaults go onto every slip only when a record was found; otherwise
            // each slip keeps its own settings.
            if (_bankSlipDefaultPaymentNotification != null)
            {
                Session.SaleCurrent.BankSlip.ForEach(ew =>
                {
                    ew.SendMailPaymentThanks = _bankSlipDefaultPaymentNotification.SendMailPaymentThanks;
                    ew.SendMailBeforeDueDate = _bankSlipDefaultPaymentNotification.SendMailBeforeDueDate;
                    ew.SendMailBeforeDueDateDays = _bankSlipDefaultPaymentNotification.SendMailBeforeDueDateDays;
                    ew.SendMailFirstAfterDueDate = _bankSlipDefaultPaymentNotification.SendMailFirstAfterDueDate;
                    ew.SendMailFirstAfterDueDateDays = _bankSlipDefaultPaymentNotification.SendMailFirstAfterDueDateDays;
                    ew.SendMailSecondAfterDueDate = _bankSlipDefaultPaymentNotification.SendMailSecondAfterDueDate;
                    ew.SendMailSecondAfterDueDateDays = _bankSlipDefaultPaymentNotification.SendMailSecondAfterDueDateDays;
                    ew.SendSMSBeforeDueDate = _bankSlipDefaultPaymentNotification.SendSMSBeforeDueDate;
                    ew.SendSMSBeforeDueDateDays = _bankSlipDefaultPaymentNotification.SendSMSBeforeDueDateDays;
                    ew.SendSMSFirstAfterDueDate = _bankSlipDefaultPaymentNotification.SendSMSFirstAfterDueDate;
                    ew.SendSMSFirstAfterDueDateDays = _bankSlipDefaultPaymentNotification.SendSMSFirstAfterDueDateDays;
                    ew.SendSMSSecondAfterDueDate = _bankSlipDefaultPaymentNotification.SendSMSSecondAfterDueDate;
                    ew.SendSMSSecondAfterDueDateDays = _bankSlipDefaultPaymentNotification.SendSMSSecondAfterDueDateDays;
                    ew.SendMailTodayDueDate = _bankSlipDefaultPaymentNotification.SendMailTodayDueDate;
                    ew.SendSMSTodayDueDate = _bankSlipDefaultPaymentNotification.SendSMSTodayDueDate;
                    ew.SendSMSPaymentThanks = _bankSlipDefaultPaymentNotification.SendSMSPaymentThanks;
                });
            }
        }

        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Remembers the tapped slip so DatePickerDueDate_DateSelected knows which slip to
            // change.
            _bankSlip = e.Item as BankSlip;
            (sender as ListView).SelectedItem = null;
            // In fixed-day mode the list is dimmed and a tap only records the slip. Otherwise the
            // picker is loaded with the slip's date and then focused to open it.
            if (_startThisMonth)
            {
                DatePickerDueDate.Date = _bankSlip.DueDate;
                DatePickerDueDate.Focus();
            }
        }

        private void DatePickerDueDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The picker edits the slip tapped in the list; with none tapped there is nothing to date.
            if (_bankSlip == null)
                return;

            // Keeps the previous date in DueDateBackup and marks the slip as hand-edited with
            // DueDateAlter, which the offline save clears when no fixed day is used.
            _dueDateChanged = true;
            _bankSlip.DueDateBackup = _bankSlip.DueDate;
            _bankSlip.DueDate = e.NewDate;
            _bankSlip.DueDateAlter = true;
        }

        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            // A visible loading image means a save is already running, so a repeated tap returns
            // here.
            await _animation.AnimateAsync(sender);
            if (ImageLoading.IsVisible)
                return;
            ImageLoading.IsVisible = true;
            LabelGenerate.IsVisible = false;
            // Every slip receives the shared LooseId and the sale's possibly edited rates.
            // DaysToProtest comes from the loaded defaults, and Instruction and DueDateFirst from
            // Session.BankSlipInterest. Each slip gets a fresh copy of the default instruction
            // list, so no two slips share instruction objects.
            Session.SaleCurrent.BankSlip.ForEach(ew =>
            {
                ew.LooseId = _looseId;
                ew.PercentInterest = Session.SaleCurrent.PercentInterst;
                ew.PercentMonth = Session.SaleCurrent.PercentMonth;
                ew.PercentDiscount = Session.SaleCurrent.PercentDiscount;
                ew.DaysToProtest = _bankSlipDefaultInterestFineDiscount.DaysToProtest;
                ew.Instruction = Session.BankSlipInterest.Instruction;
                ew.DueDateFirst = Session.BankSlipInterest.DueDateFirst;
                ew.Instructions = _bankSlipDefaultInstructions
                    .Select(s => new BankSlipInstructions() { Instruction = s.Instruction }).ToList();
            });
            Session.Dashboard.UpdateDashboard = true;

            if (Session.Dashboard.MobileDataOn)
            {
                // Changed dates are regenerated before the online call, and the local slips for
                // the sale are deleted before the server generates them; a failure stores the
                // sale's slips again.
                if (_dueDateChanged)
                {
                    GenerateAgain();
                }
                var rBankSlip = new Repository.RepositoryBankSlip();
                rBankSlip.DeleteBySaleId(Session.SaleCurrent.SaleId);
                var serviceBankSlipHistoryApi = new ServiceBankSlipHistoryApi(null);
                // Returns false on failure, and the sale's Errors are then joined with commas into
                // the error message.
                var resultado = await serviceBankSlipHistoryApi.GenerateBankSlipLoose();
                // On failure the deleted slips are stored again and the main page is replaced with
                // the loose-slip page or the main page, depending on the company setting. The
                // final layout changes below still run.
                if (!resultado)
                {
                    rBankSlip.Add(Session.SaleCurrent.BankSlip);
                    await _messages.Show($"{String.Join(",", Session.SaleCurrent.Errors.Select(ew => ew))}", true, ETypeAlert.Error, 1, true);
                    ImageLoading.IsVisible = false;
                    LabelGenerate.IsVisible = true;
                    Vibrate.VibrateDevice();
                    if (Session.Company.LooseBankSlip)
                    {
                        Application.Current.MainPage = new MainPageLooseBankSlip(false);
                    }
                    else
                    {
                        Application.Current.MainPage = new MainPage(EDirectTo.Main, false);
                    }
                }
                else
                {
                    // Marks the sale as generated; Cancel clears this flag again.
                    Session.SaleCurrent.BankSlipGenerated = true;
                    Vibrate.VibrateDevice();
                }
            }
            else
            {
                // Offline, without a fixed monthly day, the hand-edit flags are cleared before
                // storing; with it, the dates are recomputed from the chosen day just before the
                // local slips are replaced, and an invalid day stores nothing.
                if (!CheckboxFixDate.IsChecked)
                {
                    Session.SaleCurrent.BankSlip.ForEach(ew =>
                    {
                        ew.DueDateAlter = false;
                    });
                }
                else if (!await CheckDates())
                {
                    LabelGenerate.IsVisible = true;
                    ImageLoading.IsVisible = false;
                    return;
                }
                // Flags the session that due dates were changed before the local slips are
                // replaced.
                Session.BankSlipDueDateChange = true;
                var rBankSlip = new Repository.RepositoryBankSlip();
                rBankSlip.DeleteBySaleId(Session.SaleCurrent.SaleId);
                rBankSlip.Add(Session.SaleCurrent.BankSlip);
                Vibrate.VibrateDevice();
            }
            // Reached after both online outcomes and after a valid offline save. It hides the
            // editing sections, locks the value entry and shows the print and share options.
            StackLayoutSave.IsVisible = false;
            StackLayoutList.IsVisible = false;
            StackLayoutBankSlip.IsVisible = false;
            EntrySystemValue.IsReadOnly = true;
            StackLayoutPrintAndShare.IsVisible = true;
            LabelGenerate.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        /// <summary>
        /// Rebuilds the sale's slips through GenerateBankSlip with the first bank account, then
        /// copies the interest, fine, instruction, instruction list, first due date, notification
        /// and LooseId values of the first slip as it was before back onto every new slip so they
        /// are not lost.
        /// </summary>
        public void GenerateAgain()
        {
            // Holds the first slip as it was before regeneration. The method needs at least one
            // slip, because saleFirst is dereferenced below.
            var saleFirst = Session.SaleCurrent.BankSlip.FirstOrDefault();
            var bankSlip = new BankSlip {
                PercentInterest = saleFirst.PercentInterest,
                PercentMonth = saleFirst.PercentMonth,
                DaysToProtest = saleFirst.DaysToProtest,
                PercentDiscount = saleFirst.PercentDiscount,
                Instruction = saleFirst.Instruction,
                SendMailTodayDueDate = saleFirst.SendMailTodayDueDate,
                SendMailPaymentThanks = saleFirst.SendMailPaymentThanks,
                SendMailBeforeDueDate = saleFirst.SendMailBeforeDueDate,
                SendMailBeforeDueDateDays = saleFirst.SendMailBeforeDueDateDays,
                SendMailFirstAfterDueDate = saleFirst.SendMailFirstAfterDueDate,
                SendMailFirstAfterDueDateDays = saleFirst.SendMailFirstAfterDueDateDays,
                SendMailSecondAfterDueDate = saleFirst.SendMailSecondAfterDueDate,
                SendMailSecondAfterDueDateDays = saleFirst.SendMailSecondAfterDueDateDays,
                SendSMSTodayDueDate = saleFirst.SendSMSTodayDueDate,
                SendSMSPaymentThanks = saleFirst.SendSMSPaymentThanks,
                SendSMSBeforeDueDate = saleFirst.SendSMSBeforeDueDate,
                SendSMSBeforeDueDateDays = saleFirst.SendSMSBeforeDueDateDays,
                SendSMSFirstAfterDueDate = saleFirst.SendSMSFirstAfterDueDate,
                SendSMSFirstAfterDueDateDays = saleFirst.SendSMSFirstAfterDueDateDays,
                SendSMSSecondAfterDueDate = saleFirst.SendSMSSecondAfterDueDate,
                SendSMSSecondAfterDueDateDays = saleFirst.SendSMSSecondAfterDueDateDays,
                LooseId = _looseId
            };
            // Set before Generate runs, with the first stored bank account and false as arguments.
            Session.BankSlipDueDateChange = true;
            var generateBankSlip = new GenerateBankSlip();
            var rAccountBank = new Repository.RepositoryAccountBank();
            var accountBank = rAccountBank.GetFirst();
            generateBankSlip.Generate(accountBank, false);
            Session.SaleCurrent.BankSlip.ForEach(ew =>
            {
                ew.PercentInterest = saleFirst.PercentInterest;
                ew.PercentMonth = saleFirst.PercentMonth;
                ew.DaysToProtest = saleFirst.DaysToProtest;
                ew.PercentDiscount = saleFirst.PercentDiscount;
                ew.Instruction = saleFirst.Instruction;
                // Each new slip gets its own copy of the first slip's instruction objects.
                ew.Instructions = saleFirst.Instructions.Select(s => new BankSlipInstructions() { Instruction = s.Instruction }).ToList();
                ew.DueDateFirst = saleFirst.DueDateFirst;
                ew.SendMailTodayDueDate = saleFirst.SendMailTodayDueDate;
                ew.SendMailPaymentThanks = saleFirst.SendMailPaymentThanks;
                ew.SendMailBeforeDueDate = saleFirst.SendMailBeforeDueDate;
                ew.SendMailBeforeDueDateDays = saleFirst.SendMailBeforeDueDateDays;
                ew.SendMailFirstAfterDueDate = saleFirst.SendMailFirstAfterDueDate;
                ew.SendMailFirstAfterDueDateDays = saleFirst.SendMailFirstAfterDueDateDays;
                ew.SendMailSecondAfterDueDate = saleFirst.SendMailSecondAfterDueDate;
                ew.SendMailSecondAfterDueDateDays = saleFirst.SendMailSecondAfterDueDateDays;
                ew.SendSMSTodayDueDate = saleFirst.SendSMSTodayDueDate;
                ew.SendSMSPaymentThanks = saleFirst.SendSMSPaymentThanks;
                ew.SendSMSBeforeDueDate = saleFirst.SendSMSBeforeDueDate;
                ew.SendSMSBeforeDueDateDays = saleFirst.SendSMSBeforeDueDateDays;
                ew.SendSMSFirstAfterDueDate = saleFirst.SendSMSFirstAfterDueDate;
                ew.SendSMSFirstAfterDueDateDays = saleFirst.SendSMSFirstAfterDueDateDays;
                ew.SendSMSSecondAfterDueDate = saleFirst.SendSMSSecondAfterDueDate;
                ew.SendSMSSecondAfterDueDateDays = saleFirst.SendSMSSecondAfterDueDateDays;
                ew.LooseId = saleFirst.LooseId;
            });
        }

        private async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Cancel is ignored while a save is running. Otherwise it clears the generated flag,
            // marks the interest as set by default and goes back.
            if (ImageLoading.IsVisible)
                return;
            Session.SaleCurrent.BankSlipGenerated = false;
            Session.BankSlipInterest.IsSetByDefaulInterestFineDiscount = true;
            Back();
        }

        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            SetCheck(e.Value);
        }

        /// <summary>
        /// Check a CheckBox to don't edit all dates
        /// </summary>
        /// <param name="value">Value</param>
        private void SetCheck(bool value)
        {
            // When value is true, fixed-day mode is on: the day controls are enabled, and the list
            // is dimmed to half opacity with row taps no longer opening the picker. When false,
            // the opposite applies.
            StackLayoutEditAllDates.IsEnabled = value;
            StackLayoutEditAllDates.Opacity = value ? 1 : 0.5f;
            _startThisMonth = !value;
            LW.Opacity = !value ? 1 : 0.5f;
        }

        private async void EntryDaySelected_Completed(object sender, EventArgs e)
        {
            // Recomputes every slip's due date as soon as the day entry is completed.
            await CheckDates();
        }

        /// <summary>
        /// Set dates in Sale; false when the day is invalid and no date was set
        /// </summary>
        private async Task<bool> CheckDates()
        {
            // Marks the dates as changed even when validation below fails.
            _dueDateChanged = true;
            // The first slip starts in the current month when CheckboxThisMonth is checked,
            // otherwise in the next month.
            var date = CheckboxThisMonth.IsChecked ? DateTime.Now : DateTime.Now.AddMonths(1);
            //verifica se o dia foi preenchido e não é maior que o 31
            if (string.IsNullOrWhiteSpace(EntryDaySelected.Text)
                || EntryDaySelected.Text.ToInt() > 31
                || EntryDaySelected.Text.ToInt() < 1)
            {
                await _messages.Show($"Verifique o dia de vencimento, necessário ser de 1 a 31 dias", true, ETypeAlert.Error);
                LabelCurvedCornersSave.IsEnabled = false;
                LabelCurvedCornersSave.Opacity = 0.5;
                return false;
            }
            var day = EntryDaySelected.Text.ToInt();
            // Starting this month, the chosen day must be later than today. For example, on the
            // 15th, day 15 is rejected and day 16 is accepted.
            if (CheckboxThisMonth.IsChecked)
            {
                if (day <= DateTime.Now.Day)
                {
                    await _messages.Show($"Não é possível inicial no mês atual para o dia que já passou ou é o dia atual. Verifique o dia escolhido e mês", true, ETypeAlert.Error);
                    LabelCurvedCornersSave.IsEnabled = false;
                    LabelCurvedCornersSave.Opacity = 0.5;
                    return false;
                }
            }
            // Worked case: on the 10th with this month checked and day 20, the first slip falls on
            // the 20th of this month and the next on the 20th of the following month, each moved
            // off a weekend.
            var startDate = date;
            // Each slip gets the chosen day in its own month, clamped to that month's last day. A
            // day falling on Saturday moves 2 days to Monday and a Sunday moves 1 day, e.g. day 31
            // from January gives Jan 31, then Feb 28 (or 29), then Mar 31.
            foreach (var bs in Session.SaleCurrent.BankSlip)
            {
                var days = DateTime.DaysInMonth(startDate.Year, startDate.Month);
                bs.DueDate = new DateTime(startDate.Year, startDate.Month, day > days ? days : day);
                if (bs.DueDate.DayOfWeek == DayOfWeek.Saturday || bs.DueDate.DayOfWeek == DayOfWeek.Sunday)
                    bs.DueDate = bs.DueDate.AddDays(bs.DueDate.DayOfWeek == DayOfWeek.Saturday ? 2 : 1); //sabado  //domingo 
                // The next month follows this slip's starting month, so a weekend shift into the
                // next month does not skip a month; the day is set again from the chosen day on
                // each pass.
                startDate = new DateTime(startDate.Year, startDate.Month, 1).AddMonths(1);
            }
            // A valid day re-enables the save button disabled by an earlier failure.
            LabelCurvedCornersSave.IsEnabled = true;
            LabelCurvedCornersSave.Opacity = 1;
            return true;
        }

        private void TapGestureRecognizerFixDate_Tapped(object sender, EventArgs e)
        {
            // Turning the fixed day off also re-enables save, since an invalid day no longer
            // blocks saving.
            if (CheckboxFixDate.IsChecked)
            {
                CheckboxFixDate.IsChecked = false;
                LabelCurvedCornersSave.IsEnabled = true;
                LabelCurvedCornersSave.Opacity = 1;
            }
            else
                CheckboxFixDate.IsChecked = true;
        }

        private void TapGestureRecognizerFixMonth_Tapped(object sender, EventArgs e)
        {
            // Toggles between starting this month and next month, then recomputes all due dates
            // through CheckDates. This happens whether or not fixed-day mode is on.
            if (CheckboxThisMonth.IsChecked)
            {
                CheckboxThisMonth.IsChecked = false;
            }
            else
                CheckboxThisMonth.IsChecked = true;
            CheckDates();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the popup closes only through
            // Cancel or the save flow.
            return true;
        }

        private async void TapGestureRecognizerPaymentNotification_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Companies without payment notifications get a warning and no detail popup.
            if (!Session.Company.EnablePaymentNotification)
            {
                await _messages.Show("Sua empresa não está habilitada a enviar avisos de cobrança. Contate o comercial para mais detalhes"
                    , true, ETypeAlert.Warning);
                return;
            }
            // The detail popup opens with the first slip's settings; its callback then applies the
            // chosen settings to all slips.
            var popUpDetailPaymentNotification = new PopUpDetailPaymentNotification(Session.SaleCurrent.BankSlip.FirstOrDefault(), false);
            popUpDetailPaymentNotification.CallbackEventPaymentNotification += CallbackEventPaymentNotification;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUpDetailPaymentNotification, true);
        }
        /// <summary>
        /// Copies the chosen email and SMS notification settings onto every slip of the sale,
        /// leaving rates, dates and LooseId unchanged.
        /// </summary>
        private void CallbackEventPaymentNotification(object sender, BankSlipDefaultPaymentNotification e)
        {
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
