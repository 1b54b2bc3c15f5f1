using _belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace _belleno.View.Financial
{
    public partial class ListAccountsReceivable : ViewBase
    {
        #region Setup

        /// <summary>
        /// Field initializers run before the constructor body, so both services exist before any
        /// page code uses them.
        /// </summary>
        WsFINANCIAL _service = new WsFINANCIAL();
        /// <summary>
        /// Each page instance creates its own customer service client.
        /// </summary>
        WsCUSTOMERAPP _service_customer = new WsCUSTOMERAPP();

        #endregion
    }
}
