using _belleno.Common;
using _belleno.Helpers;
using _belleno.Helpers.Utils;
using _belleno.Model;
using _belleno.Service;
using _belleno.View.Purchase;
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListExpense : ViewBase
    {
        /// <summary>
        /// Static, so every ListExpense page shares this one service instance, created once on the
        /// type's first use.
        /// </summary>
        static ServiceExpenseApi _serviceApi = new ServiceExpenseApi(null);
    }
}
