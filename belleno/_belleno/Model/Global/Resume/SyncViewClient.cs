using _belleno.Model.Commercial;
using System;
using System.Collections.Generic;

namespace _belleno.Model.Global.Resume
{
    /// <summary>
    /// Clients changed since the last sync, and the ids of the clients the user still sees (the
    /// others are removed from the device).
    /// </summary>
    public class SyncViewClient
    {
        public SyncViewClientData Data { get; set; }
        public bool Success { get; set; }
        public List<string> Errors { get; set; } = new List<string>();

        public class SyncViewClientData
        {
            public List<Client> Clients { get; set; } = new List<Client>();
            public List<Guid> ClientsId { get; set; } = new List<Guid>();
        }
    }
}
