/*
 * A confirmation popup that shows a header and an optional warning. Each of its two tap handlers
 * plays the tap animation, raises CallbackEventHandlerConfirm with true for confirm or false for
 * cancel, and then removes the popup from the popup stack if it is still there. Callers subscribe
 * to the event to learn the choice.
 */
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Fonts;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpConfirm : ViewBasePopUp
    {
        /// <summary>
        /// Raised once per tap, before this popup is removed, so subscribers can still act while it
        /// is open.
        /// </summary>
        public event EventHandler<bool> CallbackEventHandlerConfirm;

        public PopUpConfirm(string header = "Confirma a exclusão do item selecionado?", bool showWarnig = false, string labelWarning = "Aviso: Essa operação não poderá ser desfeita.")
        {
            InitializeComponent();
            LabelHeader.Text = header;
            // The warning text is always set, but it is shown only when showWarnig is true.
            LabelWarning.IsVisible = showWarnig;
            LabelWarning.Text = labelWarning;

            // This leaves a 50-unit margin in total, so a 400-wide screen gives a 350-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 50;
        }

        protected async void TapGestureRecognizerConfirm_Tapped(object sender, System.EventArgs e)
        {
            // The animation is awaited first, so the event fires only after the tap feedback
            // finishes.
            await _animation.AnimateAsync(sender);
            this.CallbackEventHandlerConfirm?.Invoke(this, true);
            // The handler may already have closed this popup (and opened others), so only this
            // popup is removed, if it is still open.
            if (PopupNavigation.Instance.PopupStack.Contains(this))
                await PopupNavigation.Instance.RemovePageAsync(this, true);
        }

        protected async void TapGestureRecognizerCancele_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // This follows the same sequence as confirm, but reports false.
            this.CallbackEventHandlerConfirm?.Invoke(this, false);
            if (PopupNavigation.Instance.PopupStack.Contains(this))
                await PopupNavigation.Instance.RemovePageAsync(this, true);
        }
    }
}
