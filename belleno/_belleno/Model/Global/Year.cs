using System;

namespace _belleno.Model.Global
{
    public class Year
    {
        public int Value { get; set; }
        /// <summary>
        /// The current calendar year is shown highlighted in the picker.
        /// </summary>
        public bool IsCurrent => Value == DateTime.Now.Year;
    }
}
