using static _belleno.Common.Enums;
using _belleno.Model.Global;
using System;
using System.Collections.Generic;

namespace _belleno.Model.Administration.Resume
{
    /// <summary>
    /// A subscription plan as offered by the server, and the payment being made for it (card data,
    /// coupon, bank slip). ValuePlanDetail notifies, since the coupon and the sub-plan choice
    /// rewrite it on screen.
    /// </summary>
    public class PlansSignatureView : BaseModel
    {
        public Guid PlansSignatureId { get; set; }
        public string Name { get; set; }
        public string NameDetail { get; set; }
        public string Description { get; set; }
        public string DescriptionResume { get; set; }
        private string _ValuePlanDetail;
        public string ValuePlanDetail { get => _ValuePlanDetail; set => SetProperty(ref _ValuePlanDetail, value); }
        /// <summary>
        /// Price before any discount.
        /// </summary>
        public string ValuePlanDetailOrigin { get; set; }
        public bool CurrentPlan { get; set; }
        public bool IsDefault { get; set; }
        public bool ChampionSales { get; set; }
        /// <summary>
        /// Plan of loose bank slips, paid from the slips themselves.
        /// </summary>
        public bool LooseBankSlip { get; set; }
        /// <summary>
        /// Plan of loose invoices, sold in sub-plans (quantities).
        /// </summary>
        public bool LooseFiscalInvoice { get; set; }
        public IEnumerable<SubPlansSignatureView> SubPlansSignature { get; set; } = new List<SubPlansSignatureView>();
        public SubPlansSignatureView SubPlansSignatureChoice { get; set; }
        public bool AllowPaymentByCreditCard { get; set; }
        public bool AllowPaymentByBankSlip { get; set; }

        // Payment
        public ECompanyTypePayment CompanyTypePayment { get; set; }
        public CreditCardView CreditCard { get; set; }
        public Guid? CouponDiscountId { get; set; }
        public string Document { get; set; }
        public string Email { get; set; }
        public string CellPhone { get; set; }
        public DateTime DueDateBankslip { get; set; }

        // Answer of the payment
        public string StatusSignature { get; set; }
        public string AuthorizationCode { get; set; }
        public string DigitableLine { get; set; }
        public string DueDateBankslipNewExpirationDetail { get; set; }
    }
}
