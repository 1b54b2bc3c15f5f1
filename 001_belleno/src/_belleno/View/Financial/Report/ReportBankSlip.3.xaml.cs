using Xamarin.Forms;
using _belleno.Common;

namespace _belleno.View.Financial.Report
{
    public partial class ReportBankSlip : ViewBase
    {
    }
}
