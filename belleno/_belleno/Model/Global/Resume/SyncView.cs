using System.Collections.Generic;

namespace _belleno.Model.Global.Resume
{
    /// <summary>
    /// Envelope of the server answers: the payload in Data, messages in Errors.
    /// </summary>
    public class SyncView<T>
    {
        public T Data { get; set; }
        public bool Success { get; set; }
        public List<string> Errors { get; set; } = new List<string>();
    }
}
