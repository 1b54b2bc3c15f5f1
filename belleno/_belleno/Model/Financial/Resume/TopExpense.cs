using System;

namespace _belleno.Model.Financial.Resume
{
    /// <summary>
    /// A row of the expense report.
    /// </summary>
    public class TopExpense
    {
        public string TypeExpense { get; set; }
        public DateTime ReleaseDate { get; set; }
        public decimal Value { get; set; }
        public string Details { get; set; }
    }
}
