using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration;
using _belleno.Model.Financial;
using _belleno.Model.Fiscal;
using _belleno.Model.Global;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace _belleno.Model.Commercial
{
    /// <summary>
    /// A sale (or budget) with its items, payment and documents. The totals are worked out by
    /// SetCalculate from the items, the sale discount, the delivery fee and the other values.
    /// </summary>
    [Table("Sale")]
    public class Sale : BaseModel
    {
        #region Properties
        [PrimaryKey]
        public Guid SaleId { get; set; } = Guid.NewGuid();
        public int Number { get; set; }
        public Guid ClientId { get; set; }
        public Guid TypeSaleId { get; set; }
        /// <summary>
        /// Salesman who made the sale.
        /// </summary>
        public Guid? ApplicationUserId { get; set; }
        private DateTime _DateDelivery;
        public DateTime DateDelivery { get => _DateDelivery; set => SetProperty(ref _DateDelivery, value); }
        /// <summary>
        /// First due date chosen for the installments; null lets the payment condition decide.
        /// </summary>
        private DateTime? _DateFirstDueDate;
        public DateTime? DateFirstDueDate { get => _DateFirstDueDate; set => SetProperty(ref _DateFirstDueDate, value); }
        public string Observation { get; set; }
        public bool IsDeleted { get; set; }
        public ESaleOrigin Origin { get; set; } = ESaleOrigin.Mobile;
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int Version { get; set; }
        public string DeviceId { get; set; }
        public bool SaleOnline { get; set; }
        public bool SendBankSlipOnSync { get; set; }
        public bool SendResumeToClientOnSync { get; set; }

        /// <summary>
        /// Names joined by the list and detail queries (client, form of payment, salesman).
        /// </summary>
        public string ClientName { get; set; }
        public string FormPaymentName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// Each value is kept in one field with two accessors: the plain one for loading, the
        /// Entry one for the screen, which notifies.
        /// </summary>
        private decimal _InputValue;
        public decimal InputValue { get => _InputValue; set => _InputValue = value; }
        [Ignore]
        public decimal InputValueEntry { get => _InputValue; set => SetProperty(ref _InputValue, value); }

        private decimal _ValueTaxDelivery;
        public decimal ValueTaxDelivery { get => _ValueTaxDelivery; set => _ValueTaxDelivery = value; }
        [Ignore]
        public decimal ValueTaxDeliveryEntry { get => _ValueTaxDelivery; set => SetProperty(ref _ValueTaxDelivery, value); }

        /// <summary>
        /// Sale discount: a percentage of the items total when IsPercentDiscount, else an amount.
        /// </summary>
        private decimal _PercentDiscount;
        public decimal PercentDiscount { get => _PercentDiscount; set => _PercentDiscount = value; }
        [Ignore]
        public decimal PercentDiscountEntry { get => _PercentDiscount; set => SetProperty(ref _PercentDiscount, value); }
        public bool IsPercentDiscount { get; set; }
        [Ignore]
        public bool IsRealDiscount { get => !IsPercentDiscount; set => IsPercentDiscount = !value; }

        /// <summary>
        /// Items total, then the total after the sale discount.
        /// </summary>
        public decimal ValueFinalSale { get; set; }
        public decimal ValueFinalSaleWithDiscount { get; set; }
        /// <summary>
        /// Values added by the NF-e (taxes charged on top of the items).
        /// </summary>
        public decimal OtherValues { get; set; }
        public decimal PercentInterst { get; set; }
        public decimal PercentMonth { get; set; }

        public int FiscalInvoiceNumber { get; set; }
        public EFiscalInvoiceStatus FiscalInvoiceStatus { get; set; }
        public decimal ValueTotalBaseICMS { get; set; }
        public decimal ValueTotalICMS { get; set; }
        #endregion

        #region Relations
        [Ignore]
        public Client Client { get; set; }
        [Ignore]
        public Company Company { get; set; }
        [Ignore]
        public TypeSale TypeSale { get; set; }
        [Ignore]
        public FormPayment FormPayment { get; set; }
        [Ignore]
        public PaymentCondition PaymentCondition { get; set; }
        [Ignore]
        public FiscalInvoice FiscalInvoice { get; set; }
        [Ignore]
        public NFSe NFSe { get; set; }
        [Ignore]
        public List<SaleItem> SaleItem { get; set; } = new List<SaleItem>();
        /// <summary>
        /// Items as they were when an existing sale was opened, to restore the stock on change.
        /// </summary>
        [Ignore]
        public List<SaleItem> SaleItemBackup { get; set; } = new List<SaleItem>();
        [Ignore]
        public List<SaleFormPayment> SaleFormPayment { get; set; } = new List<SaleFormPayment>();
        [Ignore]
        public List<SalePaymentCondition> SalePaymentCondition { get; set; } = new List<SalePaymentCondition>();
        [Ignore]
        public List<AccountsReceivableRelease> AccountsReceivableRelease { get; set; } = new List<AccountsReceivableRelease>();
        [Ignore]
        public List<BankSlip> BankSlip { get; set; } = new List<BankSlip>();
        [Ignore]
        public List<BankSlipDefaultInstructions> BankSlipDefaultInstructions { get; set; } = new List<BankSlipDefaultInstructions>();
        [Ignore]
        public List<FiscalInvoiceReferenced> FiscalInvoiceReferenced { get; set; } = new List<FiscalInvoiceReferenced>();
        #endregion

        #region Flow state
        [Ignore]
        public bool Saved { get; set; }
        /// <summary>
        /// A sale can be changed unless a bank slip of it was paid or its NF-e was authorized.
        /// </summary>
        [Ignore]
        public bool ChangePermitted => !BankSlipGeneratedAndPaid && !FiscalInvoiceGenerated;
        [Ignore]
        public bool DirectToComplete { get; set; }
        [Ignore]
        public bool ConvertedToSale { get; set; }
        [Ignore]
        public decimal ValueFinalSaleBackup { get; set; }
        [Ignore]
        public bool BankSlipGenerated { get; set; }
        [Ignore]
        public bool BankSlipGeneratedAndPaid { get; set; }
        [Ignore]
        public bool BankSlipGeneratedShowGenerateAgain { get; set; }
        [Ignore]
        public bool FiscalInvoiceGenerated { get; set; }
        [Ignore]
        public bool NFSeGenerated { get; set; }
        [Ignore]
        public bool EnableFiscalInvoiceReferenced { get; set; }
        [Ignore]
        public bool PrintingSimpleSale { get; set; }
        [Ignore]
        public bool PrintingBankSlip { get; set; }
        [Ignore]
        public bool PrintingFiscalInvoice { get; set; }
        #endregion

        #region Return Object as Text
        /// <summary>
        /// Total with the delivery fee and the other values; the amount the installments share.
        /// </summary>
        [Ignore]
        public decimal ValueFinalSaleWithDiscountAndOthersValues => ValueFinalSaleWithDiscount + ValueTaxDelivery + OtherValues;

        private string _ValueFinalProductAddDetail;
        [Ignore]
        public string ValueFinalProductAddDetail { get => _ValueFinalProductAddDetail; set => SetProperty(ref _ValueFinalProductAddDetail, value); }

        [Ignore]
        public string PaymentConditionName => PaymentCondition?.Name;
        [Ignore]
        public bool FormPaymentBankSlip => FormPayment != null && FormPayment.Name == "BOLETO";
        [Ignore]
        public bool HasCondiction => FormPayment != null && FormPayment.HasCondition;
        [Ignore]
        public int QuantityProductAdd => SaleItem.Count;
        [Ignore]
        public decimal QuantityItensAdd => SaleItem.Sum(ew => ew.Quantity);
        [Ignore]
        public int QuantityItens => SaleItem.Count;
        [Ignore]
        public string Salesman => $"{FirstName} {LastName}".Trim();
        [Ignore]
        public string NumberDetail => $"nº {Number}";
        [Ignore]
        public string SaleDetail => $"Nº {Number} - {CreatedAt.FormatDatePtBR(true)}";
        [Ignore]
        public string CreatedAtDetail => CreatedAt.FormatDatePtBR();
        [Ignore]
        public string PriceTotalDetail => ValueFinalSaleWithDiscount.FormatBRLNoSign();
        [Ignore]
        public string PercentDiscountDetail => IsPercentDiscount ? PercentDiscount.FormatPercentagemSign() : PercentDiscount.FormatBRLSign();
        [Ignore]
        public double ChangePermitteOpacity => ChangePermitted ? 1 : 0.5;
        [Ignore]
        public float OpacityGenerateFiscalInvoicePrint => FiscalInvoiceGenerated ? 0.5f : 1f;
        [Ignore]
        public float OpacityGerarBankSlipSaleCompleted => FiscalInvoiceGenerated ? 1f : 0.5f;
        [Ignore]
        public string FiscalInvoiceStatusDetail => FiscalInvoiceStatus.GetEnumDescription();
        [Ignore]
        public Color ColorFiscalInvoiceStatusDetail
        {
            get
            {
                switch (FiscalInvoiceStatus)
                {
                    case EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice:
                        return ColorsApp.PrimaryColorApp;
                    case EFiscalInvoiceStatus.ErrorUnknown:
                    case EFiscalInvoiceStatus.NotRenerated:
                    case EFiscalInvoiceStatus.CancelamentoDeFiscalInvoiceHomologado:
                        return ColorsApp.Inactive;
                    default:
                        return ColorsApp.Error;
                }
            }
        }
        [Ignore]
        public Color ColorBankSlip => BankSlipGenerated ? ColorsApp.PrimaryColorApp : ColorsApp.Inactive;
        #endregion

        #region Methods
        /// <summary>
        /// Recomputes the totals: items total (each item already carries its own discount), minus
        /// the sale discount, and refreshes the values shown in the flow.
        /// </summary>
        public void SetCalculate()
        {
            ValueFinalSale = SaleItem.Sum(ew => ew.PriceSoldWithDiscount);
            decimal discount = IsPercentDiscount ? ValueFinalSale * (PercentDiscount / 100) : PercentDiscount;
            ValueFinalSaleWithDiscount = ValueFinalSale - discount;
            ValueFinalProductAddDetail = ValueFinalSaleWithDiscountAndOthersValues.FormatBRLNoSign();

            OnPropertyChanged(nameof(ValueFinalSale));
            OnPropertyChanged(nameof(ValueFinalSaleWithDiscount));
            OnPropertyChanged(nameof(ValueFinalSaleWithDiscountAndOthersValues));
            OnPropertyChanged(nameof(PriceTotalDetail));
            OnPropertyChanged(nameof(PercentDiscountDetail));
            OnPropertyChanged(nameof(QuantityProductAdd));
            OnPropertyChanged(nameof(QuantityItensAdd));
            OnPropertyChanged(nameof(QuantityItens));
        }
        #endregion
    }
}
