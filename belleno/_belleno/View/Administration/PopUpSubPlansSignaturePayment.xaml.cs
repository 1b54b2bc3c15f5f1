using _belleno.Common;
using static _belleno.Common.Session;
using _belleno.Model.Administration.Resume;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSubPlansSignaturePayment : ViewBasePopUp
    {

        /// <summary>
        /// Callback do popup.
        /// </summary>
        public EventHandler<SubPlansSignatureView> CallbackEventPopUpSubPlansSignaturePayment;

        /// <summary>
        /// Metodo inicializar popup.
        /// </summary>
        /// <param name="obj"></param>
        public PopUpSubPlansSignaturePayment(IEnumerable<SubPlansSignatureView> obj)
        {
            InitializeComponent();
            // Width is the screen width minus 50.
            LW.ItemsSource = obj; StacklayoutPopUp.WidthRequest =  DataDeviceAndApp.screenWidth - 50; 
        }

        /// <summary>
        /// Evento do botao voltar.
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the back button, so the popup closes only through an option
            // or the close icon, and the callback always fires.
            return true;
        }


        #region Metodos

        /// <summary>
        /// Metodo para interagir com o popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var obj = (sender as Frame).BindingContext;
            var qtdSelect = obj as SubPlansSignatureView;
            await PopupNavigation.Instance.PopAsync(true);
            // Invoked only after PopAsync completes, so a subscriber that opens another popup does
            // so once this one is off the stack. Carries the tapped item; null only if the frame's
            // BindingContext is not a SubPlansSignatureView.
            CallbackEventPopUpSubPlansSignaturePayment?.Invoke(this, qtdSelect);
        }

        /// <summary>
        /// Metodo para interagir com o popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Back_ClickedOptions(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            // Null tells the subscriber the popup was dismissed with no option chosen, so it must
            // handle a null argument.
            CallbackEventPopUpSubPlansSignaturePayment?.Invoke(this, null);
        }
        #endregion
    }
}
