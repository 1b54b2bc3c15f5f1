/*
 * Shows a popup with either one photo or a scrollable list of photos, plus edit controls when
 * editing is allowed. Delete closes the popup and, in single-photo mode, reports that photo with
 * DeletePhoto set through CallbackEventPhoto. New opens the take-photo popup and relays the
 * PhotoView it reports through the same event.
 */
using System;
using System.Collections.Generic;
using _belleno.Common;
using static _belleno.Common.Session;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPhoto : ViewBasePopUp
    {
        /// <summary>
        /// Raised either with the photo marked for deletion or with the result relayed from the
        /// take-photo popup.
        /// </summary>
        public event EventHandler<PhotoView> CallbackEventPhoto;
        /// <summary>
        /// Set only in single-photo mode; stays null when a photo list is given, where Delete
        /// only closes the popup.
        /// </summary>
        private PhotoView _entity;

        public PopUpPhoto(string photo = null, string photoId = null, bool edit = true, List<PhotoView> photos = null)
        {
            InitializeComponent();

            StackLayoutEdit.IsVisible = edit;

            // Sizes the popup to the screen width less 40 units.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 40;

            // A non-null list takes precedence, so photo and photoId are ignored and _entity stays
            // null.
            if (photos != null)
            {
                ScrollViewPhotos.IsVisible = true;
                ScrollViewPhotos.ItemsSource = photos;
            }
            else
            {
                _entity = new PhotoView {Photoid = photoId};

                ImagePhoto.Source = photo;
                ImagePhoto.IsVisible = true;
            }

            ImageLoading.IsVisible = false;
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PopAsync();
        }

        protected async void TapGestureRecognizerDelete_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The popup closes before the event fires, so subscribers run after it is gone.
            await PopupNavigation.Instance.PopAsync();

            if (_entity == null)
                return;

            _entity.DeletePhoto = true;

            CallbackEventPhoto?.Invoke(this, _entity);
        }

        protected async void TapGestureRecognizerNew_Tapped(object sender, EventArgs e)
        {
            // In list mode _entity is null, so a null photo id is passed on.
            var popUpTypeTakePhoto = new PopUpTypeTakePhoto(_entity?.Photoid);
            popUpTypeTakePhoto.CallbackEventTypeTakePhoto += CallbackEventTypeTakePhoto;

            await PopupNavigation.Instance.PushAsync(popUpTypeTakePhoto);
        }

        private void CallbackEventTypeTakePhoto(object sender, PhotoView e)
        {
            // Sender becomes this popup, not the take-photo popup.
            CallbackEventPhoto?.Invoke(this, e);
        }
    }
}
