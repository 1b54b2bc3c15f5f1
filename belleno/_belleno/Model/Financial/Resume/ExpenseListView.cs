/*
 * Holds one expense row for list display, with raw values and text derived from them. Price and
 * Value each share a backing field with an Entry property. Only the Entry setters go through
 * SetProperty and raise PropertyChanged. CreatedAtDetailExpense turns ReleaseDate into a relative
 * day label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using _belleno.Common;

namespace _belleno.Model.Financial.Resume
{
    public class ExpenseListView : INotifyPropertyChanged
    {
        public Guid ExpenseId { get; set; }
        public bool New { get; set; }
        public Guid ApplicationUserId { get; set; }
        public string? ApplicationUser { get; set; }
        public string ApplicationUserDetail => $"Lançado por/para: {ApplicationUser}";

        decimal _Price;
        public decimal Price
        {
            get { return _Price; }
            set { _Price = value; }
        }
        /// <summary>
        /// Reads and writes the same _Price as Price. Setting an equal value raises nothing. The
        /// event carries the name "PriceEntry", so a binding on Price is not notified.
        /// </summary>
        public decimal PriceEntry
        {
            get { return _Price; }
            set { SetProperty(ref _Price, value); }
        }

        decimal _Value;
        public decimal Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        /// <summary>
        /// Works like PriceEntry over _Value, with the event named "ValueEntry".
        /// </summary>
        public decimal ValueEntry
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value); }
        }

        public int Year { get; set; }
        public string? Details { get; set; }
        public string? Name { get; set; }
        public string ValueDetail => $"{Value.FormatBRLNoSign()}";
        public Guid TypeExpenseId { get; set; }
        public string? TypeExpense { get; set; }
        /// <summary>
        /// Defaults to the local time at construction, so the label reads "Hoje" until this is set.
        /// </summary>
        public DateTime ReleaseDate { get; set; } = DateTime.Now;
        public string? CreatedAtDetailExpense
        {
            get
            {
                var dateNow = DateTime.Now.Date;
                var current = ReleaseDate.Date;

                // Compares dates only, ignoring time. Today gives "Hoje", yesterday "Ontem", and
                // two or three days back the capitalized day name. Any other date, future ones
                // included, is formatted in full. For example, if today is the 10th, a date on the
                // 7th shows its day name and one on the 6th shows the full date.
                if (current == dateNow)
                    return "Hoje";
                else
                if (current == dateNow.AddDays(-1))
                    return "Ontem";
                else
                if (current == dateNow.AddDays(-2) || current == dateNow.AddDays(-2) || current == dateNow.AddDays(-3))
                    return $"{ReleaseDate.Date.GetNameDay().Capitalize()}";

                return $"{ReleaseDate.FormatDatePtBR()}";
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true only when the stored value actually changed and the event was raised.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        public List<string> Errors { get; set; } = new List<string>();
    }
}
