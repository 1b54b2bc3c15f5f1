using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using SQLite;
using System;
using System.Linq;
using Xamarin.Forms;

namespace _belleno.Model.Commercial
{
    /// <summary>
    /// A client of the company, stored locally. The fields an address lookup fills raise change
    /// notifications, so the edit form shows them at once.
    /// </summary>
    [Table("Client")]
    public class Client : BaseModel
    {
        public Client()
        {
            // A new client starts active, so the lists and the sale flow (active clients only)
            // show it. Rows loaded from the database overwrite it.
            Active = true;
        }

        #region Properties
        [PrimaryKey]
        public Guid ClientId { get; set; } = Guid.NewGuid();
        public EClientType ClientType { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Salesman who attends the client; null means every salesman.
        /// </summary>
        public Guid? ApplicationUserId { get; set; }

        private string _Name;
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }
        private string _NameFantasy;
        public string NameFantasy { get => _NameFantasy; set => SetProperty(ref _NameFantasy, value); }
        /// <summary>
        /// CPF or CNPJ as typed, with or without the mask.
        /// </summary>
        private string _Document;
        public string Document { get => _Document; set { SetProperty(ref _Document, value); OnPropertyChanged(nameof(DocumentFormatted)); } }
        public string CPF { get; set; }
        public string CNPJ { get; set; }
        private string _StateRegistration;
        public string StateRegistration { get => _StateRegistration; set => SetProperty(ref _StateRegistration, value); }
        public string MunicipalRegistration { get; set; }
        public bool TaxpayeExemptFromStateRegistration { get; set; }
        public ETaxRegime TaxRegime { get; set; }
        public ESexType SexType { get; set; }
        public DateTime? BirthDate { get; set; }
        public DateTime? DateInactive { get; set; }

        private string _PostalCode;
        public string PostalCode { get => _PostalCode; set => SetProperty(ref _PostalCode, value); }
        /// <summary>
        /// The address was typed by hand instead of coming from the postal code lookup.
        /// </summary>
        public bool ManualPostalCode { get; set; } = true;
        private string _Street;
        public string Street { get => _Street; set => SetProperty(ref _Street, value); }
        private string _Number;
        public string Number { get => _Number; set => SetProperty(ref _Number, value); }
        private string _Neighborhood;
        public string Neighborhood { get => _Neighborhood; set => SetProperty(ref _Neighborhood, value); }
        private string _Complement;
        public string Complement { get => _Complement; set => SetProperty(ref _Complement, value); }
        private string _Reference;
        public string Reference { get => _Reference; set => SetProperty(ref _Reference, value); }
        private string _CityName;
        public string CityName { get => _CityName; set => SetProperty(ref _CityName, value); }
        public int CityCode { get; set; }
        public string State { get; set; }
        public string StateInitials { get; set; }
        public int StateCode { get; set; }

        private string _PhoneNumber;
        public string PhoneNumber { get => _PhoneNumber; set => SetProperty(ref _PhoneNumber, value); }
        private string _CellPhone;
        public string CellPhone { get => _CellPhone; set => SetProperty(ref _CellPhone, value); }
        private string _Email;
        public string Email { get => _Email; set => SetProperty(ref _Email, value); }
        public string Site { get; set; }
        public string Contact { get; set; }

        public bool AllowSaleWithPendency { get; set; }
        public bool AllowSendPaymentNotification { get; set; }
        /// <summary>
        /// The client has receivables overdue or open.
        /// </summary>
        public bool HasPendency { get; set; }

        // Where the sale, slip and invoice mails go.
        public bool SendMailSales { get; set; }
        private string _EmailSales;
        public string EmailSales { get => _EmailSales; set => SetProperty(ref _EmailSales, value); }
        public bool SendMailBankSlip { get; set; }
        private string _EmailBankSlip;
        public string EmailBankSlip { get => _EmailBankSlip; set => SetProperty(ref _EmailBankSlip, value); }
        public bool SendMailFiscalInvoice { get; set; }
        private string _EmailFiscalInvoice;
        public string EmailFiscalInvoice { get => _EmailFiscalInvoice; set => SetProperty(ref _EmailFiscalInvoice, value); }

        /// <summary>
        /// Name of the attending salesman, from the Salesman join of the detail query.
        /// </summary>
        public string FirstName { get; set; }
        public string LastName { get; set; }
        #endregion

        #region ViewModel
        [Ignore]
        public string SalesmanName { get; set; }
        [Ignore]
        public string SalesmanNameClient => $"{FirstName} {LastName}".Trim();
        /// <summary>
        /// The client is being created from the sale flow.
        /// </summary>
        [Ignore]
        public bool OriginNewSale { get; set; }
        /// <summary>
        /// Set by the CNPJ lookup when it found the company.
        /// </summary>
        [Ignore]
        public bool IsValid { get; set; }
        [Ignore]
        public bool IsCurrent { get; set; }

        private bool _IsVisibleLoading;
        [Ignore]
        public bool IsVisibleLoading { get => _IsVisibleLoading; set => SetProperty(ref _IsVisibleLoading, value); }

        [Ignore]
        public bool IsLegalEntity => ClientType == EClientType.LegalEntity;
        /// <summary>
        /// Legal entities are known by their trade name, when they have one.
        /// </summary>
        [Ignore]
        public string NameDetail => IsLegalEntity && !string.IsNullOrEmpty(NameFantasy) ? NameFantasy : Name;
        [Ignore]
        public string DocumentFormatted => string.IsNullOrEmpty(Document) ? "" : Document.FormatDocument();
        [Ignore]
        public string PostalCodeFormatted
        {
            get
            {
                // 8 digits are shown as 00000-000; anything else as typed.
                var digits = new string((PostalCode ?? "").Where(char.IsDigit).ToArray());
                return digits.Length == 8 ? digits.Substring(0, 5) + "-" + digits.Substring(5) : PostalCode ?? "";
            }
        }
        [Ignore]
        public string StreetComplet => $"{Street}, {Number}" + (string.IsNullOrEmpty(Complement) ? "" : $" {Complement}") + $" - {Neighborhood}";
        [Ignore]
        public string Address => $"{Street}, {Number} - {Neighborhood}, {CityName} - {StateInitials}";
        [Ignore]
        public string AddressLong => $"{Address}, {PostalCodeFormatted}";
        [Ignore]
        public string AddressShort => $"{CityName} - {StateInitials}";
        [Ignore]
        public string StateDetails => $"{StateInitials} - {State?.ToUpper()}";
        [Ignore]
        public bool IsContactDetail => !string.IsNullOrEmpty(Contact);
        [Ignore]
        public string ContactDetail => "Contato: " + Contact;
        [Ignore]
        public string PhoneNumberToPrint => string.IsNullOrEmpty(CellPhone) ? PhoneNumber ?? "" : CellPhone;

        // Lines of the printed documents (receipt, slip, DANFE); never null.
        [Ignore]
        public string StreetFiscal => $"{Street}, {Number} - {Neighborhood}";
        [Ignore]
        public string CityStateFiscal => $"{CityName} - {StateInitials}";
        [Ignore]
        public string PostalCodeFormattedFiscal => "CEP: " + PostalCodeFormatted;
        [Ignore]
        public string StateRegistrationFiscal => "IE: " + (string.IsNullOrEmpty(StateRegistration) ? "ISENTO" : StateRegistration);

        [Ignore]
        public bool ImagePendencyEnabled => HasPendency;
        [Ignore]
        public Color ImagePendencyColor => HasPendency ? ColorsApp.BellAlert : ColorsApp.Inactive;
        [Ignore]
        public Color ImageActive => Active ? ColorsApp.ClientActive : ColorsApp.Inactive;
        [Ignore]
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        [Ignore]
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
        #endregion

        #region Methods
        /// <summary>
        /// A bank slip needs the payer's document and full address.
        /// </summary>
        public bool IsBankSlipAble()
        {
            return new[] { Name, Document, Street, Neighborhood, PostalCode, CityName, StateInitials }.All(ew => !string.IsNullOrWhiteSpace(ew));
        }

        /// <summary>
        /// Fills the empty texts the printed receipt draws, so none of them prints as null.
        /// </summary>
        public void EnablePrinterSale()
        {
            Name = Name ?? "";
            NameFantasy = string.IsNullOrEmpty(NameFantasy) ? Name : NameFantasy;
            Document = Document ?? "";
            Reference = Reference ?? "";
            Complement = Complement ?? "";
        }
        #endregion
    }
}
