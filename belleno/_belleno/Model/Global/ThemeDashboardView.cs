/*
 * Carries a single flag, IsDark, for choosing the dashboard theme.
 */
namespace _belleno.Model.Global
{
    public class ThemeDashboardView
    {
        public bool IsDark { get; set; }
    }
}
