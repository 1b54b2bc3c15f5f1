using belleno.BaseMaster;
using belleno.Business.DataAccess;
using belleno.Common;
using belleno.CustomControls;
using belleno.Resources;
using belleno.View.Items;
using belleno.ViewModel.Commercial;
using belleno.ViewModel.DTO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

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
