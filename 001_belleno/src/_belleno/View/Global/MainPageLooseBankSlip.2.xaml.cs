using _belleno.Model;
using _belleno.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    public partial class MainPageLooseBankSlip : ContentPage
    {
        /// <summary>
        /// Static, so one client is created when the class is first used and shared by every page
        /// instance.
        /// </summary>
        private static ServiceApi _serviceApi = new ServiceApi();
        /// <summary>
        /// Also static and shared across instances; built once with a null argument.
        /// </summary>
        private static ServiceBankSlipHistoryApi _serviceBankSlipHistoryApi = new ServiceBankSlipHistoryApi(null);
    }
}
