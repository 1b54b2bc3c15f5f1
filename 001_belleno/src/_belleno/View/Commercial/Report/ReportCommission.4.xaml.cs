using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;


namespace _belleno.View.Commercial.Report
{
    public partial class ReportCommission : ViewBase
    {
    }
}
