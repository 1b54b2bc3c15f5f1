/*
 * XAML-compiled page extending ViewBase that creates two service clients when it is constructed.
 */
using belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using belleno.Api.Service;
using belleno.Api.Model;

namespace belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListAccountsReceivable : ViewBase
    {
        #region Setup

        /// <summary>
        /// Field initializers run for each new page, so every instance gets its own client.
        /// </summary>
        WsFINANCIAL _service = new WsFINANCIAL();
        WsCUSTOMERAPP _service_customer = new WsCUSTOMERAPP();

        #endregion
    }
}
