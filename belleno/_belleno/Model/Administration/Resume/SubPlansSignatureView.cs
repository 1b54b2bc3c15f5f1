using System;

namespace _belleno.Model.Administration.Resume
{
    /// <summary>
    /// One quantity option of a plan sold in sub-plans.
    /// </summary>
    public class SubPlansSignatureView
    {
        public Guid SubPlansSignatureId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ValuePlanDetail { get; set; }
        public string ValuePlanDetailOrigin { get; set; }
    }
}
