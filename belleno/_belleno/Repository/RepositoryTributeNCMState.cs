/*
 * Removes or rewrites the per-state ICMS rates of an NCM record.
 */
using System;
using System.Globalization;
using _belleno.Common;
using _belleno.Model.Fiscal;

namespace _belleno.Repository
{
    public class RepositoryTributeNCMState : Repository<TributeNCMState>
    {
        public void Delete(Guid TributeNCMId)
        {
            conn.Execute(string.Format("DELETE FROM TributeNCMState WHERE TributeNCMId = '{0}'", TributeNCMId));
        }

        public override bool Update(TributeNCMState obj, bool fromGet = false)
        {
            // InvariantCulture formats the rate with a dot, for example 12.5 rather than 12,5.
            // Sync = 1 marks the row as changed, and the method returns true without checking how
            // many rows matched.
            conn.Execute(string.Format(CultureInfo.InvariantCulture, "UPDATE TributeNCMState SET AliquotICMS = '{0}', Sync = 1 WHERE CodeState = '{1}' AND TributeNCMId = '{2}'", obj.AliquotICMS, obj.CodeState, obj.TributeNCMId));
            return true;
        }
    }
}
