using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;
using _belleno.Modelo;


namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCommission : ViewBase
    {
    }
}
