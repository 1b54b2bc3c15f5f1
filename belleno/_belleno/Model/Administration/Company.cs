using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration.Resume;
using _belleno.Model.Global;
using SQLite;
using System;
using System.Linq;

namespace _belleno.Model.Administration
{
    /// <summary>
    /// The user's company (a single row on the device): registration, address, taxation, plan and
    /// the features the plan enables. The "Fiscal" and "Detail" texts are the lines printed on the
    /// documents.
    /// </summary>
    [Table("Company")]
    public class Company : BaseModel
    {
        public Company()
        {
            // theme
            PhotoDefault = Session.ThemeDashboard != null && Session.ThemeDashboard.IsDark ? "collection_camera_dark" : "collection_camera_light";
        }

        #region Properties
        [PrimaryKey]
        public new Guid CompanyId { get => base.CompanyId; set => base.CompanyId = value; }

        private string _Name;
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }
        private string _NameFantasy;
        public string NameFantasy { get => _NameFantasy; set => SetProperty(ref _NameFantasy, value); }
        /// <summary>
        /// CNPJ or CPF of the company.
        /// </summary>
        public string Document { get; set; }
        public string StateRegistration { get; set; }
        public string MunicipalRegistration { get; set; }
        public DateTime DateOfOpening { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string CellPhone { get; set; }
        public string Site { get; set; }
        public string Contact { get; set; }

        private string _PostalCode;
        public string PostalCode { get => _PostalCode; set => SetProperty(ref _PostalCode, value); }
        private string _Street;
        public string Street { get => _Street; set => SetProperty(ref _Street, value); }
        private string _Number;
        public string Number { get => _Number; set => SetProperty(ref _Number, value); }
        private string _Neighborhood;
        public string Neighborhood { get => _Neighborhood; set => SetProperty(ref _Neighborhood, value); }
        private string _Complement;
        public string Complement { get => _Complement; set => SetProperty(ref _Complement, value); }
        private string _CityName;
        public string CityName { get => _CityName; set => SetProperty(ref _CityName, value); }
        public int CityCode { get; set; }
        public string State { get; set; }
        public string StateInitials { get; set; }
        public int StateCode { get; set; }

        // Taxation
        public ETaxRegime TaxRegime { get; set; }
        public ETaxRegime TaxSpecialRegime { get; set; }
        public ETypeTribute TypeTribute { get; set; }
        public ENatureTax NatureTax { get; set; }
        public decimal Aliquot { get; set; }
        public bool AllowCreditICMS { get; set; }
        public decimal AliquotCreditICMS { get; set; }
        public decimal AliquotISS { get; set; }
        public bool CulturalIccentive { get; set; }
        public bool ISSRequirement { get; set; }
        public bool ISSWithheld { get; set; }
        public bool TaxIncentive { get; set; }

        // Plan
        public Guid PlansSignatureId { get; set; }
        public string PlanName { get; set; }
        public string PlaneDescription { get; set; }
        public string ValuePlanDetail { get; set; }
        public ECompanyTypePayment CompanyTypePayment { get; set; }
        /// <summary>
        /// Guest (trial) company, not yet subscribed.
        /// </summary>
        public bool Guest { get; set; }
        public DateTime DateExpireIn { get; set; }
        /// <summary>
        /// The plan or the trial expired; the app sends the user to the plans.
        /// </summary>
        public bool AccessExpired { get; set; }
        public bool ShowWelcome { get; set; }
        public bool LooseBankSlip { get; set; }
        public bool LooseFiscalInvoice { get; set; }
        public bool EnableBankSlip { get; set; }
        public bool EnableFiscalInvoice { get; set; }
        public bool EnableNFSe { get; set; }
        public bool EnablePaymentNotification { get; set; }
        /// <summary>
        /// Highest value of a loose bank slip; zero or less means no limit.
        /// </summary>
        public decimal MaxValueBankSlip { get; set; }
        // Fees of the plan, as the server words them.
        public string ValueBankSlipDetail { get; set; }
        public string ValueBankSlipLooseDetail { get; set; }
        public string TaxPaymentNotificationEmailDetail { get; set; }
        public string TaxPaymentNotificationSMSDetail { get; set; }

        // Logo
        /// <summary>
        /// Address of the logo on the server, to tell when it changed.
        /// </summary>
        public string PhotoOrigin { get; set; }
        private string _Photo;
        /// <summary>
        /// Logo on the device; the theme placeholder when there is none. Changing a logo already
        /// loaded marks it as new or edited, so the save uploads it.
        /// </summary>
        public string Photo
        {
            get => string.IsNullOrEmpty(_Photo) ? PhotoDefault : _Photo;
            set
            {
                if (!string.IsNullOrEmpty(_Photo) && value != _Photo && value != PhotoDefault)
                    HasNewOrEditPhoto = true;
                SetProperty(ref _Photo, value);
                OnPropertyChanged(nameof(HasPhoto));
            }
        }
        private string _PhotoThumbnail;
        public string PhotoThumbnail
        {
            get => string.IsNullOrEmpty(_PhotoThumbnail) ? PhotoDefault : _PhotoThumbnail;
            set => SetProperty(ref _PhotoThumbnail, value);
        }
        #endregion

        #region ViewModel
        /// <summary>
        /// Theme placeholder for a company without a logo, shared by every Company.
        /// </summary>
        public static string PhotoDefault;
        [Ignore]
        public bool HasPhoto => Photo != PhotoDefault;
        [Ignore]
        public bool HasNewOrEditPhoto { get; set; }
        [Ignore]
        public bool DeletePhoto { get; set; }
        /// <summary>
        /// Plan chosen or being changed, with the payment data.
        /// </summary>
        [Ignore]
        public PlansSignatureView PlansSignatureView { get; set; } = new PlansSignatureView { CreditCard = new CreditCardView() };

        [Ignore]
        public string DocumentFormatted => string.IsNullOrEmpty(Document) ? "" : Document.FormatDocument();
        [Ignore]
        public string DocumentFormattedFiscal => "CNPJ/CPF: " + DocumentFormatted;
        [Ignore]
        public string StateRegistrationFiscal => "IE: " + (string.IsNullOrEmpty(StateRegistration) ? "ISENTO" : StateRegistration);
        [Ignore]
        public string MunicipalRegistrationFiscal => "IM: " + MunicipalRegistration;
        [Ignore]
        public string Phone => "TEL. " + (string.IsNullOrEmpty(PhoneNumber) ? CellPhone : PhoneNumber).FormatPhoneNumber();
        [Ignore]
        public string StreetDetail => $"{Street}, {Number} - {Neighborhood}";
        [Ignore]
        public string CityStateDetail => $"{CityName} - {StateInitials}";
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
        public string PostalCodeFormattedFiscal => "CEP: " + PostalCodeFormatted;
        #endregion

        #region Methods
        /// <summary>
        /// A bank slip needs the beneficiary's name and document and, when checkAddress, its full
        /// address.
        /// </summary>
        public bool IsBankSlipAble(bool checkAddress = true)
        {
            var required = checkAddress
                ? new[] { Name, Document, Street, Number, Neighborhood, PostalCode, CityName, StateInitials }
                : new[] { Name, Document };
            return required.All(ew => !string.IsNullOrWhiteSpace(ew));
        }
        #endregion
    }
}
