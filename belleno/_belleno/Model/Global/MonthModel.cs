using System;

namespace _belleno.Model.Global
{
    public class MonthModel
    {
        /// <summary>
        /// Month number, 1 for January to 12 for December.
        /// </summary>
        public int Number { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The current calendar month is shown highlighted in the picker.
        /// </summary>
        public bool IsCurrent => Number == DateTime.Now.Month;
    }
}
