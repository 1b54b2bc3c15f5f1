using System.Collections.Generic;

namespace _belleno.Model.Global
{
    /// <summary>
    /// The days of the week for the weekday picker. Number follows DayOfWeek (0 Sunday to 6
    /// Saturday), so it can be compared with a cast DayOfWeek.
    /// </summary>
    public class Day
    {
        public List<DayModel> DayModel;
        public Day()
        {
            DayModel = new List<DayModel>()
            {
                new DayModel() { Number = 1, Name = "Segunda-feira" },
                new DayModel() { Number = 2, Name = "Terça-feira" },
                new DayModel() { Number = 3, Name = "Quarta-feira" },
                new DayModel() { Number = 4, Name = "Quinta-feira" },
                new DayModel() { Number = 5, Name = "Sexta-feira" },
                new DayModel() { Number = 6, Name = "Sábado" },
                new DayModel() { Number = 0, Name = "Domingo" }
            };
        }
    }
}
