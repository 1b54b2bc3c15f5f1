using _belleno.Common;
using _belleno.Service;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    public partial class ListAccountsReceivable : ViewBase
    {
        /// <summary>
        /// Built with the page, so it carries the token of the user signed in when the page opens.
        /// </summary>
        private readonly ServiceAccountsReceivableApi _serviceAccountsReceivableApi = new ServiceAccountsReceivableApi();
    }
}
