/*
 * Loads NCM tax records and copies each per-state ICMS rate onto the record's matching AliquotNN
 * property. The property is found by reflection from the state's CodeState. GetById applies every
 * state row, while GetByNCMCodeState applies one state chosen by NCM code and state code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Common;
using _belleno.Model.Fiscal;

namespace _belleno.Repository
{
    public class RepositoryTributeNCM : Repository<TributeNCM>
    {
        public IEnumerable<TributeNCM> GetAllNCM()
        {
            lock (locker)
            {
                // DISTINCT covers all three columns, so only NCM, TributeNCMId and New are filled
                // on the returned records.
                var result = conn.Query<TributeNCM>("SELECT DISTINCT NCM,TributeNCMId, New FROM TributeNCM");
                return result;
            }
        }

        public override TributeNCM GetById(Guid Id)
        {
            lock (locker)
            {
                var tributeNCM = conn.Query<TributeNCM>(string.Format("SELECT * FROM TributeNCM WHERE TributeNCMId = '{0}'", Id)).FirstOrDefault();
                var stateList = conn.Query<TributeNCMState>(string.Format("SELECT * FROM TributeNCMState WHERE  TributeNCMId = '{0}'", tributeNCM.TributeNCMId));

                foreach (var item in stateList)
                {
                    // The property name is built from the state code: CodeState 35 looks for
                    // Aliquot35. States with no such property are skipped.
                    var prop = tributeNCM.GetType().GetProperty(string.Format("Aliquot{0}", item.CodeState));
                    if (prop != null)
                    {
                        // For a nullable property such as decimal?, the rate is converted to the
                        // underlying decimal, which SetValue accepts for the nullable property.
                        var propType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                        var val = Convert.ChangeType(item.AliquotICMS, propType);
                        prop.SetValue(tributeNCM, val, null);
                    }
                }

                // The state rows stay attached only for records marked New; for any other record
                // the list is set to null.
                if (tributeNCM.New == true)
                {
                    tributeNCM.TributeNCMState = stateList;
                }
                else
                {
                    tributeNCM.TributeNCMState = null;
                }

                return tributeNCM;
            }
        }

        public TributeNCM GetByNCMCodeState(string NCM, int CodeState)
        {
            lock (locker)
            {
                // The NCM value is bound as a parameter. The matching record and the state row for
                // CodeState must both exist, and TributeNCMState must already be a list, for the
                // lines below to work.
                var tributeNCM = conn.Query<TributeNCM>("SELECT * FROM TributeNCM WHERE NCM = ?", NCM).FirstOrDefault();
                var state = conn.Query<TributeNCMState>(string.Format("SELECT * FROM TributeNCMState WHERE TributeNCMId = '{0}' AND CodeState = {1}", tributeNCM.TributeNCMId, CodeState)).FirstOrDefault();

                var prop = tributeNCM.GetType().GetProperty(string.Format("Aliquot{0}", state.CodeState));
                if (prop != null)
                {
                    var propType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    var val = Convert.ChangeType(state.AliquotICMS, propType);
                    prop.SetValue(tributeNCM, val, null);
                }
                tributeNCM.TributeNCMState.Add(state);
                return tributeNCM;
            }
        }      
    }
}
