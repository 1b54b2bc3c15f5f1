/*
 * Stores a payment condition whose type is either installments or interval days. The string
 * IntervalDays holds the number of installments or the day interval, depending on that type. New
 * instances start as installments with "0". Changing the type raises notices for every property
 * derived from it, so bound views switch text and visibility together.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using SQLite;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    [Table("PaymentCondition")]
    public class PaymentCondition : BaseModel
    {
        [PrimaryKey]
        public Guid PaymentConditionId { get; set; } = Guid.NewGuid();
        /// <summary>
        /// Kept as a string and parsed with ToInt where a number is needed.
        /// </summary>
        private string _IntervalDays = "0";
        public string Name { get; set; }
        public string IntervalDays
        {
            get { return _IntervalDays; }
            set

            {
                SetProperty(ref _IntervalDays, value);
                OnPropertyChanged(nameof(IntervalDays));
            }
        }
        private ETypePaymentCondition _TypePaymentCondition = ETypePaymentCondition.Installments;
        public ETypePaymentCondition TypePaymentCondition
        {
            get
            {
                return _TypePaymentCondition;
            }
            set
            {
                SetProperty(ref _TypePaymentCondition, value);
                OnPropertyChanged(nameof(TypePaymentCondition));
                // These four properties all depend on the type, so they are re-announced along
                // with it.
                OnPropertyChanged(nameof(IsInstallments));
                OnPropertyChanged(nameof(IsIntervalDays));
                OnPropertyChanged(nameof(TypePaymentConditionDetailInstallmens));
                OnPropertyChanged(nameof(TypePaymentConditionDescription));
            }
        }
        [Ignore]
        public string TypePaymentConditionDetail
        {
            get
            {
                return TypePaymentCondition.GetEnumDescription();
            }
        }
        [Ignore]
        public string TypePaymentConditionDetailInstallmens
        {
            get
            {
                if (TypePaymentCondition != ETypePaymentCondition.Installments)
                    return "Intervalor de dias " + IntervalDays;
                else
                {

                    // For installments, "0" gives "A vista", "1" or any lower number gives "Uma
                    // parcela", and "3" gives "3 parcelas". Other types give the day interval text
                    // instead.
                    if (IntervalDays.ToInt() == 0)
                        return "A vista";
                    else if (IntervalDays.ToInt() <= 1)
                        return "Uma parcela";
                    else
                        return IntervalDays + " parcelas";

                }
            }
        }
        /// <summary>
        /// These two compare the same value against different types, so at most one of them is
        /// true.
        /// </summary>
        [Ignore]
        public bool IsIntervalDays { get { return TypePaymentCondition == ETypePaymentCondition.IntervalDays; } }
        [Ignore]
        public bool IsInstallments { get { return TypePaymentCondition == ETypePaymentCondition.Installments; } }
        [Ignore]
        public string TypePaymentConditionDescription
        {
            get
            {
                return TypePaymentCondition.GetEnumDescription();
            }
        }
        [Ignore]
        public Color ImageActive
        {
            // Inactive rows use the inactive color; active ones use the header color.
            get
            {
                if (!Active)
                    return ColorsApp.Inactive;
                else
                    return ColorsApp.LabelHeaderFlow;
            }
        }
    }
}
