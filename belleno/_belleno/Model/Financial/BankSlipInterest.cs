/*
 * Collects the interest, monthly and discount percentages for a bank slip, with its due date, days
 * to protest, instruction and display texts. It carries no table attribute. As in the stored
 * defaults, each percentage has a silent plain setter and an "Entry" setter through SetProperty.
 * Setting the monthly rate through its Entry property also refreshes the derived daily-rate text.
 * The two value texts at the end come from the session company on every read.
 */
using System;
using _belleno.Common;
using _belleno.Model.Global;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    public class BankSlipInterest : BaseModel
    {
        private decimal _PercentInterest;

        public decimal PercentInterest
        {
            get { return _PercentInterest; }
            set { _PercentInterest = value; }
        }

        public decimal PercentInterstEntry
        {
            get
            {
                if (_PercentInterest != 0)
                    return _PercentInterest;
                else
                    return PercentInterest;
            }
            set
            {
                SetProperty(ref _PercentInterest, value);
            }
        }

        private decimal _PercentMonth;

        public decimal PercentMonth
        {
            get { return _PercentMonth; }
            set { _PercentMonth = value; }
        }

        public decimal PercentMonthEntry
        {
            get
            {
                if (_PercentMonth != 0)
                    return _PercentMonth;
                else
                    return PercentMonth;
            }
            set
            {
                SetProperty(ref _PercentMonth, value);
                // The daily text is derived from PercentMonth, so a bound label only recomputes if
                // this notice is raised after the rate changes.
                OnPropertyChanged(nameof(PercentMonthDetailDairy));
            }
        }
        private string _PercentMonthDetailDairy;

        public string PercentMonthDetailDairy
        {
            // The text is rebuilt from PercentMonth on every read, overwriting the field. For
            // example, a monthly rate of 3 gives 3 / 30 = 0.1, formatted as a percentage and
            // followed by the Portuguese note that this is a daily average that varies with the
            // month.
            get { return _PercentMonthDetailDairy = (PercentMonth / 30).FormatPercentagemSign() + " em média ao dia (varia de acordo com o mês)"; }
            set
            {
                SetProperty(ref _PercentMonthDetailDairy, value);
                OnPropertyChanged(nameof(PercentMonthDetailDairy));
            }
        }
        public int DaysToProtest { get; set; }
        /// <summary>
        /// Set to the moment of construction, including the time of day, not just the date.
        /// </summary>
        public DateTime DueDateFirst { get; set; } = DateTime.Now;
        private decimal _PercentDiscount;

        public decimal PercentDiscount
        {
            get { return _PercentDiscount; }
            set { _PercentDiscount = value; }
        }
        public decimal PercentDiscountEntry
        {
            get
            {
                if (_PercentDiscount != 0)
                    return _PercentDiscount;
                else
                    return PercentDiscount;
            }
            set
            {
                SetProperty(ref _PercentDiscount, value);
            }
        }
        public string Instruction { get; set; }
        public string InputValueDetail { get; set; }
        public string ValueFinalSaleWithDiscountAndOthersValuesDetail { get; set; }
        /// <summary>
        /// Starts true on every new instance.
        /// </summary>
        public bool IsSetByDefaulInterestFineDiscount { get; set; } = true;

        public string ValueBankSlipDetail
        {
            get
            {
                // Read from the session company each time, so it needs a company in session and is
                // not kept on the instance.
                return Session.Company.ValueBankSlipDetail;
            }
        }
        public string ValueBankSlipLooseDetail
        {
            get
            {
                return Session.Company.ValueBankSlipLooseDetail;
            }
        }
    }
}
