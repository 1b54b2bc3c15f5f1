/*
 * Builds a popup for a client's bank slips: every slip starts as Aprovado and gets one shared set
 * of interest and fine instructions, either parsed from the first default instruction when its
 * group matches the first slip's group or filled with -1 sentinels. The constructor then sets up
 * the controls from the first slip's instructions and from the settings, computes each slip's
 * Days, and wires the tap and checkbox handlers. Those handlers change only the first slip's
 * Status and ExpirationDate. Save totals all slips and calls RenderPopUp only if some slip still
 * has one of the four approved statuses.
 */
using _belleno.Common;
using _belleno.Model.Financial;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static _belleno.Common.Enums;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpBankSlipInterestAndEditDueDateLoose : ViewBasePopUp
    {
        /// <summary>
        /// The slip set read by the constructor and captured by every handler; the handlers edit
        /// only its first element.
        /// </summary>
        ClientBankSlip clientBankSlip;
        WpSettings _wpSettings;
        /// <summary>
        /// Chosen once in the constructor; the same instance is assigned to every slip, so all
        /// slips share one instructions object.
        /// </summary>
        BankSlipInstructions bankSlipInstructions;
        public PopUpBankSlipInterestAndEditDueDateLoose(ClientBankSlip clientBankSlip, WpSettings wpSettings, List<Model.Financial.BankSlipDefaultInstructions> bankSlipDefaultInstructions)
        {
            InitializeComponent();
            this.clientBankSlip = clientBankSlip;
            // The Select lambda changes each slip in place, and ToList forces it to run, so the
            // whole list starts as Aprovado before any handler can change a status.
            this.clientBankSlip.BankSlipList = clientBankSlip.BankSlipList.Select(x => { x.Status = Configurations.BankSlipStatus.Aprovado; return x; }).ToList();
            this._wpSettings = wpSettings;

            // With no defaults, every field gets -1, which the checks further down treat as "no
            // value".
            if (bankSlipDefaultInstructions.Count == 0)
            {
                bankSlipInstructions = new BankSlipInstructions
                {
                    AfterDueInterest = -1,
                    AfterDueInterestPercentage = -1,
                    AfterDueFine = -1,
                    AfterDueFinePercentage = -1,
                    AfterDueDaysToDiscard = -1,
                    AfterDueDaysToReceive = -1,
                    BeforeDueInterest = -1,
                    BeforeDueInterestPercentage = -1,
                    BeforeDueFine = -1,
                    BeforeDueFinePercentage = -1,
                    BeforeDueDaysToDiscard = -1,
                    BeforeDueDaysToReceive = -1
                };

                // Takes the first slip's Group (null on an empty list) and gives it to all slips,
                // so the whole set shares one group.
                var selectCompanyBankSlip = clientBankSlip.BankSlipList.Select(x => x.Group).FirstOrDefault();
                this.clientBankSlip.BankSlipList = this.clientBankSlip.BankSlipList.Select(bankSlip => { bankSlip.Group = selectCompanyBankSlip; bankSlip.SelectedBankSlipInstructions = bankSlipInstructions; return bankSlip; }).ToList();


            }
            else
            {
                // Only the first slip's group and the first default's group are compared; any
                // later default entries are ignored.
                if (this.clientBankSlip.BankSlipList.Select(x => x.Group).FirstOrDefault() == bankSlipDefaultInstructions.Select(y => y.Group).FirstOrDefault())
                {
                    var inst = bankSlipDefaultInstructions.Select(x => x.BankSlipInstruction).FirstOrDefault();
                    // A value ending in "$" is a fixed amount and leaves the percentage field at
                    // -1; any other value is read as a percentage after trimming '%'. For example,
                    // "2.5$" gives AfterDueInterest 2.5 and AfterDueInterestPercentage -1, while
                    // "1%" gives -1 and 1. The two before-due day fields are always -1 here. A
                    // null instruction gives all sentinels.
                    bankSlipInstructions = inst != null ? new BankSlipInstructions
                    {
                        AfterDueInterest = inst.AfterDueInterest.EndsWith("$") ? Converter.ParseDecimal(inst.AfterDueInterest.Trim(new Char[] { '$' })) : -1,
                        AfterDueInterestPercentage = inst.AfterDueInterest.EndsWith("$") ? -1 : Converter.ParseDecimal(inst.AfterDueInterest.Trim(new Char[] { '%' })),
                        AfterDueFine = inst.AfterDueFine.EndsWith("$") ? Converter.ParseDecimal(inst.AfterDueFine.Trim(new Char[] { '$' })) : -1,
                        AfterDueFinePercentage = inst.AfterDueFine.EndsWith("$") ? -1 : Converter.ParseDecimal(inst.AfterDueFine.Trim(new Char[] { '%' })),
                        AfterDueDaysToDiscard = inst.AfterDueDaysOfTolerance,
                        AfterDueDaysToReceive = inst.AfterDueDaysToReceiveBankSlip,
                        BeforeDueInterest = inst.BeforeDueInterest.EndsWith("$") ? Converter.ParseDecimal(inst.BeforeDueInterest.Trim(new Char[] { '$' })) : -1,
                        BeforeDueInterestPercentage = inst.BeforeDueInterest.EndsWith("$") ? -1 : Converter.ParseDecimal(inst.BeforeDueInterest.Trim(new Char[] { '%' })),
                        BeforeDueFine = inst.BeforeDueFine.EndsWith("$") ? Converter.ParseDecimal(inst.BeforeDueFine.Trim(new Char[] { '$' })) : -1,
                        BeforeDueFinePercentage = inst.BeforeDueFine.EndsWith("$") ? -1 : Converter.ParseDecimal(inst.BeforeDueFine.Trim(new Char[] { '%' })),
                        BeforeDueDaysToDiscard = -1,
                        BeforeDueDaysToReceive = -1
                    } :

                    new BankSlipInstructions
                    {
                        AfterDueInterest = -1,
                        AfterDueInterestPercentage = -1,
                        AfterDueFine = -1,
                        AfterDueFinePercentage = -1,
                        AfterDueDaysToDiscard = -1,
                        AfterDueDaysToReceive = -1,
                        BeforeDueInterest = -1,
                        BeforeDueInterestPercentage = -1,
                        BeforeDueFine = -1,
                        BeforeDueFinePercentage = -1,
                        BeforeDueDaysToDiscard = -1,
                        BeforeDueDaysToReceive = -1
                    };

                    // Unlike the other two branches, this one keeps each slip's own Group.
                    this.clientBankSlip.BankSlipList = this.clientBankSlip.BankSlipList.Select(bankSlip => { bankSlip.SelectedBankSlipInstructions = bankSlipInstructions; return bankSlip; }).ToList();

                }
                else
                {
                    // When the groups differ, the defaults are dropped and the set gets sentinels
                    // and one common group, as in the empty case.
                    bankSlipInstructions = new BankSlipInstructions
                    {
                        AfterDueInterest = -1,
                        AfterDueInterestPercentage = -1,
                        AfterDueFine = -1,
                        AfterDueFinePercentage = -1,
                        AfterDueDaysToDiscard = -1,
                        AfterDueDaysToReceive = -1,
                        BeforeDueInterest = -1,
                        BeforeDueInterestPercentage = -1,
                        BeforeDueFine = -1,
                        BeforeDueFinePercentage = -1,
                        BeforeDueDaysToDiscard = -1,
                        BeforeDueDaysToReceive = -1
                    };

                    var selectCompanyBankSlip = clientBankSlip.BankSlipList.Select(x => x.Group).FirstOrDefault();
                    this.clientBankSlip.BankSlipList = this.clientBankSlip.BankSlipList.Select(bankSlip => { bankSlip.Group = selectCompanyBankSlip; bankSlip.SelectedBankSlipInstructions = bankSlipInstructions; return bankSlip; }).ToList();

                }
            }

            // Only the first slip is read. If both values are set, the percentage is written
            // second and wins. Replacing "," shows a value such as 2,5 as 2.5 under comma-decimal
            // cultures.
            if (clientBankSlip.BankSlipList.FirstOrDefault().SelectedBankSlipInstructions.AfterDueInterest != -1)
            {
                EntrySystemValue.Text = clientBankSlip.BankSlipList.FirstOrDefault().SelectedBankSlipInstructions.AfterDueInterest.ToString().Replace(",", ".");
            }

            if(clientBankSlip.BankSlipList.FirstOrDefault().SelectedBankSlipInstructions.AfterDueInterestPercentage != -1)
                EntrySystemValue.Text = clientBankSlip.BankSlipList.FirstOrDefault().SelectedBankSlipInstructions.AfterDueInterestPercentage.ToString().Replace(",", ".");

            // When BlockEditInterestFine is false, the entry is locked and styled bold black so it
            // stays readable.
            if (!clientBankSlip.BankSlipList.FirstOrDefault().SelectedBankSlipInstructions.BlockEditInterestFine)
            {
                EntrySystemValue.IsEnabled = false;
                EntrySystemValue.FontAttributes = FontAttributes.Bold;
                EntrySystemValue.TextColor = Color.Black;
            }

            // When BlockEditDueDate is false, the month-change checkbox cannot be toggled.
            if (!clientBankSlip.BankSlipList.FirstOrDefault().SelectedBankSlipInstructions.BlockEditDueDate)
            {
                CheckboxThisMonth.IsEnabled = false;
            }


            // If any slip is Vencido and marked NaoPagar, every slip's tolerance passed to
            // WorkingDaysSince drops by one (5 becomes 4, and the -1 sentinel becomes -2);
            // otherwise it is passed unchanged.
            if (clientBankSlip.BankSlipList.Exists(x => x.Status == BankSlipStatus.Vencido && x.BankSlipInstructionsPay == BankSlipInstructionsPay.NaoPagar))
            {
                foreach (var item in this.clientBankSlip.BankSlipList)
                {
                    item.Days = LogicBusiness.WorkingDaysSince(item.ExpirationDate, item.SelectedBankSlipInstructions.AfterDueDaysToDiscard - 1);
                };
            }
            else
            {
                foreach (var item in this.clientBankSlip.BankSlipList)
                {
                    item.Days = LogicBusiness.WorkingDaysSince(item.ExpirationDate, item.SelectedBankSlipInstructions.AfterDueDaysToDiscard);
                };
            }

            // The payment-condition label shows the first slip's ReceiveInstructions after the
            // resource prefix.
            LabelPaymentCondiction.Text = $"{AppResources.LabelPaymentCondition} {clientBankSlip.BankSlipList.FirstOrDefault().SelectedBankSlipInstructions.ReceiveInstructions}";

            // Both layouts bind to the same ClientBankSlip, so totals written on save appear in
            // their bindings.
            StackLayoutSave.BindingContext = clientBankSlip;
            StackLayoutList.BindingContext = clientBankSlip;
            // Tapping the warning area opens an alert popup with the first slip's WarnigPayment
            // text.
            StackLayoutWarnigPaymet.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushPopupAsync(new PopUp.PopUpAlert(AppResources.ModalTitlePaymentConditions, clientBankSlip.BankSlipList.FirstOrDefault().SelectedBankSlipInstructions.WarnigPayment, AppResources.ModalButtonMessage));

                })
            });

            // This check runs only when the setting equals 1. Generation is disabled if any
            // NaoPagar slip has Days of zero or less, or if any Vencido slip came from the Portal
            // origin. With any other setting value, LabelGenerate keeps its markup state.
            if (_wpSettings.ESalesWpSetManageBankSlip.BlockGenerateBankSlipForClientWithExpiredTitles == 1)
            {
                if (clientBankSlip.BankSlipList.Exists(x => x.Days <= 0 && x.BankSlipInstructionsPay == BankSlipInstructionsPay.NaoPagar)
                    || clientBankSlip.BankSlipList.Exists(x => x.Status == BankSlipStatus.Vencido && x.Origin == BankSlipOrigin.Portal))
                {
                    LabelGenerate.IsEnabled = false;
                }
                else
                {
                    LabelGenerate.IsEnabled = true;
                }
            }

            // The fixed-date option starts checked, which matches the Aprovado status given at
            // construction.
            CheckboxFixDate.IsChecked = true;
            StackLayoutFixDate.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {

                    // The first slip gets AprovadoMandatoryProtoco when its group needs the field
                    // name and no protocol number is entered; otherwise it goes back to Aprovado.
                    // The checkboxes are then set to show the fixed-date choice.
                    if (clientBankSlip.BankSlipList.FirstOrDefault().Group.FieldNameIsNecessary && clientBankSlip.BankSlipList.FirstOrDefault().MandatoryProtocolNumber.Length == 0)
                    {
                        clientBankSlip.BankSlipList.FirstOrDefault().Status = BankSlipStatus.AprovadoMandatoryProtoco;
                    }
                    else
                    {
                        clientBankSlip.BankSlipList.FirstOrDefault().Status = BankSlipStatus.Aprovado;
                    }

                    CheckboxFixDate.IsChecked = true;
                    CheckboxThisMonth.IsChecked = false;

                })
            });

            // Only checking the box changes the status; unchecking leaves
            // AprovadoMudarVencimentoMes in place until another handler sets it.
            CheckboxThisMonth.CheckedChanged += (sender, e) =>
            {
                if (e.Value)
                {
                    clientBankSlip.BankSlipList.FirstOrDefault().Status = BankSlipStatus.AprovadoMudarVencimentoMes;
                }
            };

            StackLayoutEditAllDates.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // An empty entry counts as day 1.
                    string text = EntryDaySelected.Text.NoNull();
                    if (text.Length == 0)
                    {
                        text = "1";
                    }
                    byte day = (byte)Converter.ParseInt(text);
                    // Days outside 1–31 are rejected before the month length is checked.
                    if (day < 1 || day > 31)
                    {
                        this.DisplayAlert(AppResources.AlertTitleAttention, AppResources.AlertValidDay, AppResources.AlertButtonCancel);
                    }
                    else
                    {                   
                       var due = DatePickerDueDate.Date;
                        // The picker's year and month are combined with the typed day. For
                        // example, day 31 with a 30-day month fails this check and shows the
                        // maximum-day alert instead of building an invalid date.
                        if (day <= DateTime.DaysInMonth(due.Year, due.Month))
                        {
                            // Only the first slip gets the new due date and
                            // AprovadoMudarVencimentoCalendario; the fixed-date box is unchecked
                            // to match.
                            this.clientBankSlip.BankSlipList.FirstOrDefault().ExpirationDate = new DateTime(due.Year, due.Month, day);
                            clientBankSlip.BankSlipList.FirstOrDefault().Status = BankSlipStatus.AprovadoMudarVencimentoCalendario;
                            CheckboxFixDate.IsChecked = false;

                        }
                        else
                        {
                            this.DisplayAlert(AppResources.AlertTitleAttention, $"{AppResources.AlertMaximumDay} {day}", AppResources.AlertButtonCancel);
                        }
                    }

                    // Clears the entry whenever the day used was "1", whether typed or filled in
                    // for empty input.
                    if (text == "1")
                    {
                        EntryDaySelected.Text = "";
                    }
                })
            });

            StackLayoutSave.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Totals cover every slip, not just the first. For example, original values 60
                    // and 40 with interest 1.5 and 1 give TotalBruto 100, TotalInterest 2.5 and
                    // TotalAdjustedValue 102.5.
                    double totalBruto = 0D,
                           totalInterest = 0D;

                    foreach (var item in clientBankSlip.BankSlipList)
                    {
                        totalBruto = totalBruto + item.OriginalValue;
                        totalInterest = totalInterest + item.Interest;
                    }

                    clientBankSlip.TotalBruto = totalBruto;
                    clientBankSlip.TotalInterest = totalInterest;
                    clientBankSlip.TotalAdjustedValue = totalBruto + totalInterest;

                    // The totals are written first in every case, but RenderPopUp is called only
                    // when at least one slip holds one of these four statuses; otherwise an alert
                    // is shown.
                    if (this.clientBankSlip.BankSlipList.Any(x => x.Status == BankSlipStatus.Aprovado) ||
                        this.clientBankSlip.BankSlipList.Any(x => x.Status == BankSlipStatus.AprovadoMandatoryProtoco) ||
                        this.clientBankSlip.BankSlipList.Any(x => x.Status == BankSlipStatus.AprovadoMudarVencimentoCalendario) ||
                        this.clientBankSlip.BankSlipList.Any(x => x.Status == BankSlipStatus.AprovadoMudarVencimentoMes))
                    {
                        RenderPopUp(clientBankSlip);
                    }
                    else
                    {
                        this.DisplayAlert(AppResources.AlertTitleAttention, AppResources.AlertErrorAddBankSlip, AppResources.AlertButtonCancel);
                    }

                })
            });

            // On iOS, the save and cancel labels get solid dark green and maroon fills and
            // borders.
            if (DeviceInfo.Platform.ToString().ToLower().Contains("ios"))
            {
                LabelCurvedCornersSave.BackgroundColor = Color.DarkGreen;
                LabelCurvedCornersSave.BorderColor = Color.DarkGreen;
                LabelCurvedCornersCancel.BackgroundColor = Color.Maroon;
                LabelCurvedCornersCancel.BorderColor = Color.Maroon;
            }

            LabelCurvedCornersCancel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The flag is cleared before the popups close, and SetDelegate runs after they
                    // are closed.
                    this.AfterDueIntereste = false;
                    base.CloseAllPopup_Clicked(null, null);
                    SetDelegate();
                })
            });


            // A setting value of 1 hides the print and share area; any other value leaves its
            // markup visibility unchanged.
            if (_wpSettings.ESalesWpSetManageBankSlip.HideBankSlipPrint == 1)
            {
                StackLayoutPrintAndShare.IsVisible = false;
            }
        }

    }
}
