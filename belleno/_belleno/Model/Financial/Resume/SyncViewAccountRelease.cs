using _belleno.Model.Global.Resume;
using System.Collections.Generic;

namespace _belleno.Model.Financial.Resume
{
    /// <summary>
    /// Page of receivable releases with the totals of the filter (Data.Data.Release and
    /// Data.Data.Resume).
    /// </summary>
    public class SyncViewAccountRelease : SyncViewPaging<SyncViewAccountRelease.ReleaseAndResume>
    {
        public class ReleaseAndResume
        {
            public List<AccountsReceivable> Release { get; set; } = new List<AccountsReceivable>();
            public InvoiceResumeFinancial Resume { get; set; } = new InvoiceResumeFinancial();
        }
    }
}
