namespace _belleno.Model.Global
{
    public class StateModel
    {
        /// <summary>
        /// Two-digit numeric state code, e.g. 35 for SAO PAULO.
        /// </summary>
        public int Code { get; set; }
        public string Name { get; set; }
        public string Initials { get; set; }
        /// <summary>
        /// Marks the state shown as selected in the picker.
        /// </summary>
        public bool IsCurrent { get; set; }
    }
}
