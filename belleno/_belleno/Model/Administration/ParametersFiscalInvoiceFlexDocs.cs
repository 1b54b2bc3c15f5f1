/*
 * Stores the fiscal invoice parameters as a single SQLite table row: a security key, a series, a
 * starting number and a sequence counter. No logic here advances or checks the sequence.
 */
using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Administration
{
    [Table("ParametersFiscalInvoiceFlexDocs")]
    public class ParametersFiscalInvoiceFlexDocs : BaseModel
    {
        [PrimaryKey]
        public Guid ParametersFiscalInvoiceFlexDocsId { get; set; } = Guid.NewGuid();
        public string SecurityKey { get; set; }
        public string Serie { get; set; }
        public int StartFiscalInvoiceIn { get; set; }
        public int FiscalInvoiceSequence { get; set; }
    }
}
