/*
 * Each new Month builds its own list of twelve MonthModel entries, so a picker can bind to
 * MonthModel and mark the entry whose Number matches the current month through
 * MonthModel.IsCurrent.
 */
using System.Collections.Generic;

namespace _belleno.Model.Global
{
    /// <summary>
    /// The twelve months for the month picker, in calendar order; Number is 1 to 12.
    /// </summary>
    public class Month
    {
        /// <summary>
        /// A public field, not a property, and created fresh for each instance, so changes to one
        /// picker's list do not reach another.
        /// </summary>
        public List<MonthModel> MonthModel;
        public Month()
        {
            MonthModel = new List<MonthModel>()
            {
                new MonthModel() { Number = 1, Name = "Janeiro" },
                new MonthModel() { Number = 2, Name = "Fevereiro" },
                new MonthModel() { Number = 3, Name = "Março" },
                new MonthModel() { Number = 4, Name = "Abril" },
                new MonthModel() { Number = 5, Name = "Maio" },
                new MonthModel() { Number = 6, Name = "Junho" },
                new MonthModel() { Number = 7, Name = "Julho" },
                new MonthModel() { Number = 8, Name = "Agosto" },
                new MonthModel() { Number = 9, Name = "Setembro" },
                new MonthModel() { Number = 10, Name = "Outubro" },
                new MonthModel() { Number = 11, Name = "Novembro" },
                new MonthModel() { Number = 12, Name = "Dezembro" }
            };
        }
    }
}
