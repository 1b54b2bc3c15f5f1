using _belleno.Common;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    public partial class PopUpSaleDetail : ViewBasePopUp
    {
        #region Field
        #endregion

        #region Bind( Object source, properties down) Event
        #endregion

        #region Event
        #endregion
    }
}
