using _belleno.Common;
using _belleno.Model;
using _belleno.Service;
using FFImageLoading;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    public partial class ListExpense : ViewBase
    {
        /// <summary>
        /// Static, so every ListExpense page shares this one service instance, created once on the
        /// type's first use.
        /// </summary>
        static ServiceExpenseApi _serviceApi = new ServiceExpenseApi(null);
    }
}
