/*
 * Represents one expense entry. The constructor gives it a new id and the current time as its
 * release date. The user id is copied from the session user when the instance is built, so it
 * needs a session user then, and later session changes do not affect it. The value follows the
 * same plain/Entry property pair as the bank-slip models. Several [Ignore] texts turn the date,
 * value and details into Portuguese display strings.
 */
using _belleno.Common;
using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Financial
{
    public class Expense : BaseModel
    {
        public Expense()
        {
            ExpenseId = Guid.NewGuid();
            ReleaseDate = DateTime.Now;
        }
        public Guid ExpenseId { get; set; }
        public Guid ApplicationUserId { get; set; } = Session.ApplicationUser.ApplicationUserId;
        private DateTime _ReleaseDate;

        public DateTime ReleaseDate
        {
            get { return _ReleaseDate; }
            set { _ReleaseDate = value; SetProperty(ref _ReleaseDate, value); }
        }
        private decimal _value;

        public decimal Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public decimal ValueEntry
        {
            get
            {
                if (_value != 0)
                    return _value;
                else
                    return Value;
            }
            set
            {
                SetProperty(ref _value, value);
            }
        }
        public int year { get; set; }
        public string Details { get; set; }
        public string Name { get; set; }
        public string IconApp { get; set; }
        public string Description { get; set; }
        public int ReleaseDateDay { get; set; }
        [Ignore]
        public string ReleaseDateDetailExpenses { get { return string.Format(" {0} - {1}", ReleaseDate.Date.Day, ReleaseDate.GetNameDay().ToUpper()); } }
        [Ignore]
        public string ValueDetail { get { return Value.FormatBRLNoSign(); } }
        [Ignore]
        public string DetalhesDetail { get { return !string.IsNullOrEmpty(Details) ? Details : "Sem detalhes"; } }
        public Guid TypeExpenseId { get; set; }
        public string TypeExpense
        {
            get
            {
                // Shows the prompt "toque aqui para selecionar" until a type name has been
                // assigned.
                return _TypeExpense ?? "toque aqui para selecionar";
            }
            set
            {
                _TypeExpense = value;
            }
        }
        private string _TypeExpense;


        /// <summary>
        /// Today gives "Hoje" and yesterday gives "Ontem". Two or three days ago gives the
        /// capitalized weekday name; anything older or in the future gives the pt-BR date. For
        /// example, if today is the 10th, the 7th shows its weekday and the 6th shows the date.
        /// </summary>
        public string CreatedAtDetailExpense
        {
            get
            {
                if (ReleaseDate.Date == DateTime.Now.Date)
                    return "Hoje";
                else if (ReleaseDate.Date == DateTime.Now.Date.AddDays(-1))
                    return "Ontem";
                else if (ReleaseDate.Date == DateTime.Now.Date.AddDays(-2) || ReleaseDate.Date == DateTime.Now.Date.AddDays(-2) || ReleaseDate.Date == DateTime.Now.Date.AddDays(-3))
                    return ReleaseDate.Date.GetNameDay().Capitalize();
                else
                    return ReleaseDate.FormatDatePtBR();
            }
        }
    }
}
