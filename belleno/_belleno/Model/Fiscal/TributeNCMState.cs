using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Fiscal
{
    /// <summary>
    /// ICMS rate of an NCM in one state (CodeState is the state code, e.g. 35).
    /// </summary>
    [Table("TributeNCMState")]
    public class TributeNCMState : BaseModel
    {
        [PrimaryKey]
        public Guid TributeNCMStateId { get; set; } = Guid.NewGuid();
        public Guid TributeNCMId { get; set; }
        public int CodeState { get; set; }
        public decimal AliquotICMS { get; set; }
    }
}
