/*
 * Holds one transfer-to-owner entry for binding: raw date, amount, status and request type, plus
 * read-only display strings computed from them on each read. Setters other than IsVisibleLoading
 * raise no change event, so the derived strings reflect whatever values were set before the
 * binding reads them.
 */
using _belleno.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace _belleno.Model.Financial.Resume
{
    public class Transfer : INotifyPropertyChanged
    {

        public Guid BankSlipTransferToOwnerId { get; set; }
        public DateTime DateTransfer { get; set; }
        public string DateTransferDetail => DateTransfer.FormatDatePtBR(false, false);
        public decimal Value { get; set; } 
        public string ValueDetail => Value.FormatBRLNoSign();
        public Enums.EStatusTransferToOwner StatusTransferToOwner { get; set; }
        public string StatusTransferToOwnerDescription => StatusTransferToOwner.GetEnumDescription();
        public Enums.ERequestType RequestType { get; set; }
        public string RequestTypeDescription => RequestType.GetEnumDescription();
        public string Description { get; set; }
        /// <summary>
        /// Builds a style key from a status colour plus the theme suffix, which is read from the
        /// shared session on each get. For example, WaitingConfirmation under a dark theme gives
        /// "orange_dark". Any status not listed falls back to "active".
        /// </summary>
        public string StatusCircle
        {
            get
            {
                string Color = string.Empty;
                string Mode = Session.ThemeDashboard.IsDark ? "_dark" : "_light";

                switch (StatusTransferToOwner)
                {
                    case Enums.EStatusTransferToOwner.Success:
                        Color = "active";
                        break;
                    case Enums.EStatusTransferToOwner.WaitingConfirmation:
                        Color = "orange";
                        break;
                    case Enums.EStatusTransferToOwner.Cancel:
                        Color = "red";
                        break;
                    case Enums.EStatusTransferToOwner.ErrorUnknown:
                        Color = "red";
                        break;
                    default:
                        Color = "active";
                        break;
                }


                return Color + Mode;
            }
        }

        private Boolean _IsVisibleLoading;
        public Boolean IsVisibleLoading
        {
            get { return _IsVisibleLoading; }
            set
            {
                // SetProperty raises the event only when the value actually changes; the call
                // below raises it again for this property on every set, even an unchanged one.
                SetProperty(ref _IsVisibleLoading, value);
                OnPropertyChanged();
            }
        }
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null and nothing is invoked; the property name is
            // filled in by the caller attribute.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Returns false without assigning or notifying when the value is equal, so callers can
            // tell nothing changed.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }
}
