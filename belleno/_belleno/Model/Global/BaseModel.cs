using _belleno.Common;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Base of the models: change notification for bindings and the columns every table shares
    /// (company, dates, active flag and the New/Sync flags the repositories use for upload).
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the field and notifies only when the value changed; returns whether it did.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #region Properties
        /// <summary>
        /// A record made on the device belongs to the signed-in company and is dated now; rows
        /// read from SQLite or the server overwrite all three.
        /// </summary>
        public Guid CompanyId { get; set; } = Session.Company?.CompanyId ?? Guid.Empty;
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public DateTime UpdatedAt { get; set; } = DateTime.Now;
        public bool Active { get; set; }
        /// <summary>
        /// New = never sent to the server; Sync = changed and waiting for upload.
        /// </summary>
        public bool New { get; set; }
        public bool Sync { get; set; }

        [Ignore]
        public List<string> Errors { get; set; } = new List<string>();
        #endregion
    }
}
