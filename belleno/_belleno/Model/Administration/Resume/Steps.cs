/*
 * Holds a title, a current step number and display flags for steps zero to five. No logic keeps
 * Step in line with the ShowStep flags, so callers set each one.
 */
namespace _belleno.Model.Administration.Resume
{
    public class Steps
    {
        public string Title { get; set; }
        public int Step { get; set; }
        public bool ShowStep0 { get; set; }
        public bool ShowStep1 { get; set; }
        public bool ShowStep2 { get; set; }
        public bool ShowStep3 { get; set; }
        public bool ShowStep4 { get; set; }
        public bool ShowStep5 { get; set; }
        public string DateExpirationDetail { get; set; }
        public bool BankSlipLoosePlan { get; set; }
        public bool ShowDateExpiration { get; set; }
    }
}
