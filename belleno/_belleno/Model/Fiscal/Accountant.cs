using _belleno.Model.Global;
using System;

namespace _belleno.Model.Fiscal
{
    /// <summary>
    /// The company's accountant, who receives the NF-e files. The address fields notify, since the
    /// postal code lookup fills them on screen.
    /// </summary>
    public class Accountant : BaseModel
    {
        public Guid AccountantId { get; set; }
        public string Name { get; set; }
        public string Document { get; set; }
        /// <summary>
        /// Registration at the accounting council.
        /// </summary>
        public string CRC { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string CellPhone { get; set; }
        public string Site { get; set; }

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

        /// <summary>
        /// Note printed on the receipts, shown when ShowObservationTribute.
        /// </summary>
        public string ObservationReceipt { get; set; }
        public bool ShowObservationTribute { get; set; }
    }
}
