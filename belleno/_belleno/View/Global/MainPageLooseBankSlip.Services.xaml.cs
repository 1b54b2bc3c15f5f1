using _belleno.Model;
using _belleno.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    public partial class MainPageLooseBankSlip : ContentPage
    {
        /// <summary>
        /// Built with each page, so both clients carry the token of the user signed in then.
        /// </summary>
        private ServiceApi _serviceApi = new ServiceApi();
        /// <summary>
        /// Built with a null argument.
        /// </summary>
        private ServiceBankSlipHistoryApi _serviceBankSlipHistoryApi = new ServiceBankSlipHistoryApi(null);
    }
}
