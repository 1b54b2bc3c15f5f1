/*
 * Holds the default interest, monthly, discount and days-to-protest settings for bank slips as one
 * SQLite row keyed by a Guid. Each percentage has two properties over one backing field. The plain
 * property sets the field silently. The "Entry" property goes through BaseModel's SetProperty, so
 * only writes made through it can notify bound views.
 */
using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Financial
{
    [Table("BankSlipDefaultInterestFineDiscount")]
    public class BankSlipDefaultInterestFineDiscount : BaseModel
    {
        /// <summary>
        /// No default is assigned here, unlike several other tables in this namespace, so the key
        /// must be set before the row is inserted.
        /// </summary>
        [PrimaryKey]
        public Guid BankSlipDefaultInterestFineDiscountId { get; set; }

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
            // Writing here updates the same field that PercentInterest reads, so both properties
            // always show the same value.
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
            }
        }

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
        /// <summary>
        /// A plain auto-property with no change notification, unlike the percentages' Entry
        /// setters.
        /// </summary>
        public int DaysToProtest { get; set; }
    }
}
