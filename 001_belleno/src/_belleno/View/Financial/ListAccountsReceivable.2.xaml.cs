using _belleno.Common;
using _belleno.Service;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    public partial class ListAccountsReceivable : ViewBase
    {
        /// <summary>
        /// Static, so every instance of this page shares one service client created once.
        /// </summary>
        private static readonly ServiceAccountsReceivableApi _serviceAccountsReceivableApi = new ServiceAccountsReceivableApi();
    }
}
