using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Commercial.Resume
{
    /// <summary>
    /// A scheduled visit to a client: once or recurring on a weekday (ScheduledDayFix, 0 Sunday
    /// to 6 Saturday), with an optional reminder and the outcome of the visit.
    /// </summary>
    public class ScheduledView : BaseModel
    {
        #region Properties
        public Guid ScheduledId { get; set; } = Guid.NewGuid();
        public Guid ClientId { get; set; }
        public string Client { get; set; }
        public string AddressLong { get; set; }
        public Guid? ApplicationUserId { get; set; }
        public string Salesman { get; set; }
        public ETypeScheduled TypeScheduled { get; set; }
        /// <summary>
        /// Weekday of a recurring visit; a new schedule starts on Monday.
        /// </summary>
        public int ScheduledDayFix { get; set; } = (int)DayOfWeek.Monday;
        public DateTime? ScheduledDateFix { get; set; }
        public DateTime DateScheduled { get; set; } = DateTime.Now;
        public DateTime? DateScheduledEnd { get; set; }
        public DateTime DateVisited { get; set; }
        public ETypeRemember TypeRemember { get; set; } = ETypeRemember.NoRemember;
        public int RememberTime { get; set; }
        public string Observation { get; set; }
        public EStatusScheduled StatusScheduled { get; set; }
        /// <summary>
        /// Later occurrences of the same series exist.
        /// </summary>
        public bool HasMoreScheduled { get; set; }
        /// <summary>
        /// The status row chosen in the visit outcome list.
        /// </summary>
        public bool IsActive { get; set; }
        #endregion

        #region ViewModel
        private bool _IsVisibleLoading;
        public bool IsVisibleLoading { get => _IsVisibleLoading; set => SetProperty(ref _IsVisibleLoading, value); }
        private bool _IsVisibleLoading2;
        public bool IsVisibleLoading2 { get => _IsVisibleLoading2; set => SetProperty(ref _IsVisibleLoading2, value); }
        private bool _IsVisibleLoadingAllowScheduledDelete = true;
        public bool IsVisibleLoadingAllowScheduledDelete { get => _IsVisibleLoadingAllowScheduledDelete; set => SetProperty(ref _IsVisibleLoadingAllowScheduledDelete, value); }
        private bool _IsVisibleLoadingAllowScheduledLoading;
        public bool IsVisibleLoadingAllowScheduledLoading { get => _IsVisibleLoadingAllowScheduledLoading; set => SetProperty(ref _IsVisibleLoadingAllowScheduledLoading, value); }

        /// <summary>
        /// Editing a schedule follows the user's permission to schedule visits.
        /// </summary>
        public bool AllowScheduled => Session.ApplicationUser != null && Session.ApplicationUser.AllowScheduled;
        public string ScheduledDetails => $"{DateScheduled.FormatDatePtBR(true)} - {TypeScheduled.GetEnumDescription()}";
        public string StatusScheduledDescription => StatusScheduled.GetEnumDescription();
        public Color ColorScheduledStatusDetails
        {
            get
            {
                switch (StatusScheduled)
                {
                    case EStatusScheduled.Visited:
                    case EStatusScheduled.VisitedWithSale:
                        return ColorsApp.PrimaryColorApp;
                    case EStatusScheduled.Scheduled:
                    case EStatusScheduled.NewScheduled:
                    case EStatusScheduled.RetunrOtherDay:
                        return ColorsApp.BellAlert;
                    default:
                        return ColorsApp.Error;
                }
            }
        }
        #endregion
    }
}
