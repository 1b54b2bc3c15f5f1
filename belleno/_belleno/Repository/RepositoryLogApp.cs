/*
 * Stores alerts in the Alert table and keeps the dashboard's PendingNotification flag in step,
 * both in the database and in Session.Dashboard. Adding alerts sets the flag. Marking alerts read
 * clears it once no unread alert remains.
 */
using System;
using System.Collections.Generic;
using _belleno.Model.Global;
using _belleno.Common;

namespace _belleno.Repository
{
    public class RepositoryLogApp : Repository<AlertView>
    {
        public void Add(String Description, string api = "Sem detalhes")
        {
            lock (locker)
            {
                // Every occurrence of EndPoint.Api is removed from both texts before the alert is
                // stored as unread.
                conn.Insert(new AlertView { Description = Description.Replace(EndPoint.Api, ""), API = api.Replace(EndPoint.Api, ""), Read = false });
            }
            // Both the in-memory session flag and the stored row are set so the alert indicator
            // survives a restart. Before login there is no dashboard yet.
            if (Session.Dashboard != null)
                Session.Dashboard.PendingNotification = true;
            conn.Execute("UPDATE Dashboard SET PendingNotification = 1");
        }

        public void Add(IEnumerable<string> Errors, string api = "Sem detalhes")
        {
            lock (locker)
            {
                // Inserts one row per error. An empty collection inserts nothing but still raises
                // the pending flag below.
                foreach (var item in Errors)
                {
                    conn.Insert(new AlertView { Description = item.Replace(EndPoint.Api, ""), API = api.Replace(EndPoint.Api, ""), Read = false });
                }
            }
            if (Session.Dashboard != null)
                Session.Dashboard.PendingNotification = true;
            conn.Execute("UPDATE Dashboard SET PendingNotification = 1");
        }

        public void UpdateRead(System.Guid LogAppId)
        {
            lock (locker)
            {
                conn.Execute($@"UPDATE Alert
                                               SET DataRead = datetime('now'), Read = 1
                                               WHERE LogAppId = '{LogAppId}'");

                // The unread count, taken after the update, decides the flag. The stored flag is
                // cleared only when the count is zero, while the session flag is set to match in
                // either case.
                int count = conn.ExecuteScalar<int>(@"SELECT COUNT(0)
                                                            FROM Alert
                                                            WHERE Read = 0");

                if (count == 0)
                {
                    conn.Execute("UPDATE Dashboard SET PendingNotification = 0");
                }

                if (Session.Dashboard != null) Session.Dashboard.PendingNotification = count > 0 ? true : false;
            }
        }

        public void UpdateReadAll()
        {
            lock (locker)
            {
                // Marks every alert read and clears both copies of the flag together.
                conn.Execute("UPDATE Alert SET DataRead = datetime('now'), Read = 1");
                conn.Execute("UPDATE Dashboard SET PendingNotification = 0");
                Session.Dashboard.PendingNotification = false;
            }
        }

        #region Public Void Delete()

        public override void Delete()
        {
            lock (locker)
            {
                // The cutoff is today minus seven days, written as yyyy-MM-dd, which sorts the
                // same way as the text SQLite's DATE returns. Run on a Friday, alerts logged on
                // the previous Friday stay and older ones are deleted.
                conn.Execute($"DELETE FROM Alert WHERE DATE(DataLog) < '{DateTime.Now.AddDays(-7):yyyy-MM-dd}'");
            }
        }

        #endregion
    }
}
