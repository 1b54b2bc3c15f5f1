/*
 * Stores a payment method with flags for whether it has payment conditions and whether receivables
 * are settled automatically. Setting IsActive raises notices for the font and color texts derived
 * from it, so bound styling follows the flag. IsFilter and IsFormPayment are public fields, not
 * properties, so no change notification covers them.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using SQLite;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    [Table("FormPayment")]
    public class FormPayment : BaseModel
    {
        [PrimaryKey]
        public Guid FormPaymentId { get; set; }
        public string Name { get; set; }
        public bool HasCondition { get; set; }
        public bool AutomaticReceivable { get; set; }
        public bool IsFilter;
        #region IsActive
        private bool _IsActive;

        /// <summary>
        /// Both derived properties read IsActive, so they are re-announced after every change to
        /// keep the font and color in step.
        /// </summary>
        public bool IsActive { get { return _IsActive; } set { SetProperty(ref _IsActive, value); OnPropertyChanged(nameof(IsActiveColor)); OnPropertyChanged(nameof(FontIsActive)); } }
        #endregion

        #region Return Object as Text
        [Ignore]
        public string FontIsActive
        {
            get
            {
                return !IsActive ? "Oxygen-Regular" : "Oxygen-Bold";
            }
        }
        [Ignore]
        public Color IsActiveColor
        {
            get
            {
                return !IsActive ? Color.Gray : ColorsApp.PrimaryColorApp;
            }
        }
        [Ignore]
        public string HasConditionDetail
        {
            get
            {
                // Shown as a Portuguese sentence stating whether the method has payment
                // conditions.
                return !HasCondition ? "Essa forma de pagamento não tem condições" : "Essa forma pagamento tem condição de pagamento";
            }
        }
        [Ignore]
        public string AutomaticReceivableDetail
        {
            get
            {
                // The text says whether receivables are settled manually or automatically.
                return !AutomaticReceivable ? "Baixa manual no contas a receber" : "Baixa automática no contas a receber";
            }
        }
        #endregion

        /// <summary>
        /// Marked [Ignore], so it is not stored in this table.
        /// </summary>
        [Ignore]
        public string KeyPIXName { get; set; }
        public bool IsFormPayment = true;
    }
}
