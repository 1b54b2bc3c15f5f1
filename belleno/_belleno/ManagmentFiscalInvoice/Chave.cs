/*
 * Holds the pieces of a fiscal invoice key, plus a complete value in ChaveFiscalInvoice, as plain
 * strings. No logic links the pieces to that value, so callers must fill them and keep them
 * consistent.
 */
namespace _belleno.ManagmentFiscalInvoice
{
    public class Chave
    {
        /// <summary>
        /// Every part is a string, so numeric parts keep any leading zeros they are given.
        /// </summary>
        public string cUF { get; set; }
        public string Ano { get; set; }
        public string Mes { get; set; }
        public string Document { get; set; }
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public string Number { get; set; }
        public string TpEmis { get; set; }
        public string CodigoSeguranca { get; set; }
        public string CDV { get; set; }
        public string CNF { get; set; }
        public string ChaveFiscalInvoice { get; set; }
    }
}
