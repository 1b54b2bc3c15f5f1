using System.Collections.Generic;

namespace _belleno.Model.Financial.Resume
{
    /// <summary>
    /// Page of expenses with the total of the month (Data.ValueMonth). A new one holds an empty
    /// page.
    /// </summary>
    public class SyncViewExpense
    {
        public SyncViewExpenseData Data { get; set; } = new SyncViewExpenseData();
        public bool Success { get; set; }
        public List<string> Errors { get; set; } = new List<string>();

        public class SyncViewExpenseData
        {
            public List<ExpenseListView> Data { get; set; } = new List<ExpenseListView>();
            public int Rows { get; set; }
            public int TotalRows { get; set; }
            public decimal ValueMonth { get; set; }
        }
    }
}
