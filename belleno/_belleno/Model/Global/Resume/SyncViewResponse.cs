using System.Collections.Generic;

namespace _belleno.Model.Global.Resume
{
    /// <summary>
    /// Envelope of the server answers that carry no payload.
    /// </summary>
    public class SyncViewResponse
    {
        public bool Success { get; set; }
        public List<string> Errors { get; set; } = new List<string>();
    }
}
