/*
 * Loads the page's XAML at runtime, then looks up four named elements and stores them for the rest
 * of the partial class to use.
 */
using _belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportStock : ViewBase
    {
        private void __InitComponentRuntime()
        {
            // This must run first, because FindByName can only find elements once the XAML tree is
            // loaded.
            this.LoadFromXaml(typeof(ReportStock));
            LabelSearchLWEmpty = this.FindByName<StackLayout>("LabelSearchLWEmpty");
            LW = this.FindByName<ListView>("LW");
            StackLayoutFooter = this.FindByName<StackLayout>("StackLayoutFooter");
            ImageOptions = this.FindByName<Frame>("ImageOptions");
        }
    }
}
