using _belleno.Common;
using System;

namespace _belleno.Model.Commercial.Resume
{
    /// <summary>
    /// A row of the client reports (top clients, clients without sale, birthdays).
    /// </summary>
    public class TopClient
    {
        public int RowNumber { get; set; }
        /// <summary>
        /// The birthday report shows the birth date instead of the registration date.
        /// </summary>
        public bool IsReportByBirthDate { get; set; }
        public Guid ClientId { get; set; }
        public string Client { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? BirthDate { get; set; }
        public int QuantitySales { get; set; }
        public decimal ValueInvoice { get; set; }

        public string TypeDate => IsReportByBirthDate ? "Aniversário" : "Cadastro";
        public string CreatedAtDetail => (IsReportByBirthDate && BirthDate.HasValue ? BirthDate.Value : CreatedAt).FormatDatePtBR();
        public string ValueInvoiceDetail => ValueInvoice.FormatBRLNoSign();
    }
}
