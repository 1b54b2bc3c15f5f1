using _belleno.Model.Global;
using System.Collections.Generic;

namespace _belleno.Model.Administration.Resume
{
    /// <summary>
    /// Pages of the welcome tour and the page shown; the back, next and finish buttons follow the
    /// page.
    /// </summary>
    public class WelcomeView : BaseModel
    {
        public bool BankSlipLoosePlan { get; set; }

        private List<Steps> _Steps = new List<Steps>();
        public List<Steps> Steps
        {
            get => _Steps;
            set { SetProperty(ref _Steps, value); Refresh(); }
        }

        private int _CurrentStep;
        /// <summary>
        /// Position of the page shown, from 0.
        /// </summary>
        public int CurrentStep
        {
            get => _CurrentStep;
            set { SetProperty(ref _CurrentStep, value); Refresh(); }
        }

        public bool ShowBack => CurrentStep > 0;
        public bool ShowNext => CurrentStep < Steps.Count - 1;
        public bool ShowFinish => CurrentStep == Steps.Count - 1;

        private void Refresh()
        {
            OnPropertyChanged(nameof(ShowBack));
            OnPropertyChanged(nameof(ShowNext));
            OnPropertyChanged(nameof(ShowFinish));
        }
    }
}
