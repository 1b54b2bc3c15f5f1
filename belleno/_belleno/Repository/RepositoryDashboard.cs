/*
 * Writes the dashboard row back to the local database and clears its pending-sync flag on every
 * write.
 */
using _belleno.Model.Global;
using System;

namespace _belleno.Repository
{
    public class RepositoryDashboard : Repository<DashboardView>
    {

        /// <summary>
        /// SyncPending is always cleared before the write, and the method returns true whatever
        /// count Update reports.
        /// </summary>
        public override bool Update(DashboardView obj, bool sync = false)
        {
            lock (locker)
            {
                obj.SyncPending = false;
                int count = conn.Update(obj);

                return true;
            }
        }

        public bool UpdateLastSync(DateTime lastSync)
        {
            lock (locker)
            {
                // When no dashboard row exists nothing is written, yet the method still returns
                // true.
                var dash = GetFirst();

                if (dash != null)
                {
                    dash.LastSync = lastSync;
                    dash.SyncPending = false;
                    int count = conn.Update(dash);
                }

                return true;
            }
        }
    }
}
