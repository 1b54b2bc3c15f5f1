using System.Collections.Generic;

namespace _belleno.Model.Global.Resume
{
    /// <summary>
    /// Envelope of a paged list: Data.Data is the page, Data.Rows its size and Data.TotalRows the
    /// size of the whole list. A new envelope holds an empty page, so a failed call still lists
    /// nothing instead of failing.
    /// </summary>
    public class SyncViewPaging<T> where T : new()
    {
        public SyncViewPagingData Data { get; set; } = new SyncViewPagingData();
        public bool Success { get; set; }
        public List<string> Errors { get; set; } = new List<string>();

        public class SyncViewPagingData
        {
            public T Data { get; set; } = new T();
            public int Rows { get; set; }
            public int TotalRows { get; set; }
        }
    }
}
