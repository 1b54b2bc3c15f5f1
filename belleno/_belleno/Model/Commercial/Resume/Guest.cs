using _belleno.Model.Global;
using System;

namespace _belleno.Model.Commercial.Resume
{
    /// <summary>
    /// Sign-up of a guest (trial) company. The enter button is enabled once name, e-mail, phone
    /// and plan are given.
    /// </summary>
    public class Guest : BaseModel
    {
        private string _Name;
        public string Name { get => _Name; set { SetProperty(ref _Name, value); Refresh(); } }
        private string _Email;
        public string Email { get => _Email; set { SetProperty(ref _Email, value); Refresh(); } }
        private string _Phone;
        public string Phone { get => _Phone; set { SetProperty(ref _Phone, value); Refresh(); } }
        /// <summary>
        /// Plan chosen for the trial.
        /// </summary>
        public string PlanSignarure { get; set; }
        private Guid _PlanSignarureId;
        public Guid PlanSignarureId { get => _PlanSignarureId; set { SetProperty(ref _PlanSignarureId, value); Refresh(); } }

        public bool IsValidGuest => !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(Phone) && PlanSignarureId != Guid.Empty;
        public double OpacityIsValidGuest => IsValidGuest ? 1 : 0.5;

        private void Refresh()
        {
            OnPropertyChanged(nameof(IsValidGuest));
            OnPropertyChanged(nameof(OpacityIsValidGuest));
        }
    }
}
