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
        /// Built with each ListExpense page, so it carries the token of the user signed in then.
        /// </summary>
        ServiceExpenseApi _serviceApi = new ServiceExpenseApi(null);
    }
}
