/*
 * Popup for choosing how a photo is supplied: each option plays a tap animation, closes the popup,
 * then raises CallbackEventTypeTakePhoto with one PhotoView carrying the given photo id. Cancel
 * only closes the popup and raises nothing.
 */
using _belleno.Common;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpTypeTakePhoto : ViewBasePopUp
    {
        #region[Events]

        public PopUpTypeTakePhoto(string photoId = null)
        {
            InitializeComponent();
            this._entity = new PhotoView();
            _entity.Photoid = photoId;
            // Leaves a 60-unit margin, so a 360-wide screen gives a 300-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 60;
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }

        protected async void TapGestureRecognizerByCam_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The popup is closed before the event fires, so handlers run after it is gone.
            await PopupNavigation.Instance.PopAsync();

            _entity.TakePhotoCam = true;
            CallbackEventTypeTakePhoto?.Invoke(this, _entity);
        }

        protected async void TapGestureRecognizerByPicture_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();

            // TakePhotoCam is left unset here, so the handler gets its initial value.
            CallbackEventTypeTakePhoto?.Invoke(this, _entity);
        }

        private PhotoView _entity;
        public event System.EventHandler<PhotoView> CallbackEventTypeTakePhoto;

        #endregion
    }
}
