using _belleno.Common;
using _belleno.Model.Global;

namespace _belleno.Model.Financial.Resume
{
    /// <summary>
    /// Receivable totals of a month: to receive, received, and the next and previous months.
    /// </summary>
    public class InvoiceResumeFinancial : BaseModel
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Quantity { get; set; }
        public decimal ValueToReceive { get; set; }
        public decimal ValueReceived { get; set; }
        public decimal ValueReceiveNextMonth { get; set; }
        public decimal ValueReceiveLastMonth { get; set; }

        public string MonthDetail => Month.GetNameMonth();
        public string ValueToReceiveDetail => ValueToReceive.FormatBRLNoSign();
    }
}
