/*
 * Shows an editable product form as a popup and saves it locally, and also to an API when mobile
 * data is on. The shared field _entity is the single product that every handler reads and writes.
 * Tapping brand, category, unit, product type or tax data opens a child popup, and that popup's
 * callback copies the choice into _entity and updates the matching label. Photo taps store the
 * image path on one of three Photo slots, picked by the AutomationId of the tapped image. Save
 * validates, persists and refreshes dashboard counts, then raises CallbackEventProduct and closes.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.CustomRenderers;
using _belleno.FluentValidation;
using _belleno.Model.Commercial;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Global;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailProduct : ViewBasePopUp
    {
        /// <summary>
        /// The product being edited. Several handlers replace this reference: Save swaps in the API
        /// response and the tribute callback swaps in the object returned by the tax popup. Later
        /// edits and saves use whichever object is current.
        /// </summary>
        protected Product _entity;
        private readonly RepositoryProduct _repository = new RepositoryProduct();

        /// <summary>
        /// The image control tapped most recently. TakePhoto, TakePhotoPicture and
        /// CallbackEventPhoto read its AutomationId to choose which Photo slot to write and resize
        /// it, so the photo tap handler must set it before any of them runs.
        /// </summary>
        private Xamarin.Forms.Image _cachedImage;

        /// <summary>
        /// Raised after a successful save, carrying the saved product.
        /// </summary>
        public event System.EventHandler<Product> CallbackEventProduct;

        /// <summary>
        /// When true, the saved product is also appended to Session.Product, and the popup closes
        /// before the event is raised rather than after.
        /// </summary>
        private bool _inSale;

        public PopUpDetailProduct(Product Product, bool inSale = false)
        {
            InitializeComponent();
            _inSale = inSale;
            _entity = Product;
            
            // The tax invoice section appears only when the session's company has fiscal invoicing
            // enabled.
            StackLayoutFiscalInvoice.IsVisible = Session.Company.EnableFiscalInvoice;
            // An anonymous object lets the XAML bind to both the product and the session dashboard
            // through the Product and Global paths.
            BindingContext = new { Product = _entity, Global = Session.Dashboard };

            // Users flagged as salesmen don't see the purchase price or payment commission
            // entries.
            EntrySystemPurchasePrice.IsVisible = !Session.ApplicationUser.IsSalesman;
            EntryPercentPaymentCommission.IsVisible = !Session.ApplicationUser.IsSalesman;

            // Leaves 30 units of margin against the device screen width.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
            EntryName.Focus();
        }

        protected override void OnDisappearing()
        {
            // Refreshes the dashboard product count from the local repository every time the popup
            // goes away, whether or not anything was saved.
            Session.Dashboard.QuantityProduct = _repository.GetCount(true);
            base.OnDisappearing();
        }

        private async void TapGestureRecognizerSave_Tapped(object sender, System.EventArgs e)
        {
            // The tap animation finishes before the busy check, so a second tap during the
            // animation can still get through.
            await _animation.AnimateAsync(sender);

            // The visible loading image works as a busy flag, so repeated taps are ignored while a
            // save is in progress.
            if (ImageLoading.IsVisible) return;
            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;
            var validator = new ProductFluentValidation();
            // Failed validation skips all saving and shows every error message together as one
            // list.
            var result = validator.Validate(_entity);

            if (result.IsValid)
            {
                _entity.UpdatedAt = System.DateTime.Now;

                // Only with mobile data on does the product go to the API. Otherwise it is stored
                // locally with its Sync and New flags left as they were.
                if (Session.Dashboard.MobileDataOn)
                {
                    var serviceProduct = new ServiceProductApi(null);
                    // The API result replaces _entity, so any errors are read from the returned
                    // object.
                    _entity = await serviceProduct.PostPutProduct2(_entity);

                    // On an API error this branch restores the save button and returns early,
                    // because the common reset at the end would otherwise be skipped.
                    if (_entity.Errors.Any())
                    {
                        ImageLoading.IsVisible = false;
                        LabelSave.IsVisible = true;
                        await _messages.Show("Ocorreu um erro ao cadastrar / atualizar o produto. Tente novamente", true, ETypeAlert.Error, 1);
                        return;
                    }

                    // After a successful server save, the product is marked as no longer pending
                    // sync and no longer new.
                    _entity.Sync = false;
                    _entity.New = false;
                }

                // On the online path this check always passes, since errors already returned
                // above. On the offline path it depends on whatever Errors the product carries.
                if (!_entity.Errors.Any())
                {
                    _repository.AddOrUpdate(_entity);

                    // Stock changes with a save, so the dashboard stock count is recomputed from
                    // the repository.
                    Session.Dashboard.QuantityStock = _repository.GetCountStock();

                    if (!_inSale)
                    {
                        // Outside a sale, listeners are told first and the popup closes
                        // afterwards.
                        CallbackEventProduct.Invoke(this, _entity);
                        Back();
                    }
                    else
                    {
                        // Inside a sale, the product joins the session's product list and the
                        // popup closes before listeners are told.
                        Session.Product.Add(_entity);
                        Back();
                        CallbackEventProduct.Invoke(this, _entity);

                    }
                }
            }
            else
            {
                await _messages.Show(result.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error, 1);
            }

            // Restores the save button after both the success path and the validation failure
            // path.
            ImageLoading.IsVisible = false;
            LabelSave.IsVisible = true;
        }

        #region Brand

        private async void TapGestureRecognizerBrand_Tapped(object sender, System.EventArgs e)
        {
            var popUp = new PopUpSelectBrand(false);
            popUp.CallbackEventSelectBrand += CallbackEventSelectBrand;

            // The selection comes back through CallbackEventSelectBrand once the user picks a
            // brand in the child popup.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventSelectBrand(object sender, Brand e)
        {
            // A null brand means nothing was chosen, so the product and label stay unchanged.
            if (e == null) return;
            _entity.BrandId = e.BrandId;

            // The whole brand object is kept on the product only when it is flagged New. Otherwise
            // BrandNew is cleared and only BrandId links the brand.
            if (e.New)
                _entity.BrandNew = e;
            else
                _entity.BrandNew = null;

            LabelSelecionarBrand.Text = e.Name;
            // The text colour follows the dashboard theme: light text on dark, dark text on light.
            LabelSelecionarBrand.TextColor = Session.ThemeDashboard.IsDark ? Xamarin.Forms.Color.FromHex("#E3EEF9") : Xamarin.Forms.Color.FromHex("#1B1D1E");
        }

        #endregion

        #region Category

        private async void TapGestureRecognizerCategory_Tapped(object sender, System.EventArgs e)
        {
            var popUp = new PopUpSelectCategory(false);
            popUp.CallbackEventSelectCategory += CallbackEventSelectCategory;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventSelectCategory(object sender, Category e)
        {
            // Follows the brand pattern: null is ignored, and the category object is kept only
            // when it is new.
            if (e == null) return;
            _entity.CategoryId = e.CategoryId;

            if (e.New)
                _entity.CategoryNew = e;
            else
                _entity.CategoryNew = null;

            LabelCategorySelected.Text = e.Name;
            // Unlike brand and unit, the colour here comes from ColorsApp rather than from the
            // theme check.
            LabelCategorySelected.TextColor = ColorsApp.LabelDefault;
        }

        #endregion

        #region TypeUnit

        private async void TapGestureRecognizerTypeUnit_Tapped(object sender, System.EventArgs e)
        {
            var popUp = new PopUpSelecionarTypeUnit();
            popUp.CallbackEventSelectTypeUnit += CallbackEventSelectTypeUnit;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventSelectTypeUnit(object sender, TypeUnit e)
        {
            // Unit and fractioning are copied together, because the fraction flag controls how the
            // stock quantity below is parsed.
            _entity.TypeUnitId = e.TypeUnitId;
            _entity.IsFractioned = e.IsFractioned;

            // The typed stock quantity is parsed again with the parser that fits the new unit:
            // decimal for fractioned units, Int64 for whole units.
            if (_entity.IsFractioned)
                _entity.QuantityStockEntry = EntrySystemQuantityStock.Text.ToDecimal();
            else
                _entity.QuantityStockEntry = EntrySystemQuantityStock.Text.ToInt64();

            // The label shows the unit's initials rather than its full name.
            LabelSelecionarTypeUnit.Text = e.Initials;
            LabelSelecionarTypeUnit.TextColor = Session.ThemeDashboard.IsDark ? Xamarin.Forms.Color.FromHex("#E3EEF9") : Xamarin.Forms.Color.FromHex("#1B1D1E");
        }

        #endregion

        #region Fiscal[Tribute]

        private void CallbackEventTributeProduct(object sender, Product e)
        {
            // Replaces the edited product with the object from the tax popup instead of copying
            // fields across.
            _entity = e;
        }

        private async void TapGestureRecognizerFiscalInvoice_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The tax popup receives the current product and sends it back through
            // CallbackEventTributeProduct.
            var popUp = new PopUpDetailProductTribute(_entity);
            popUp.CallbackEventTributeProduct += CallbackEventTributeProduct;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        #endregion

        #region Photo

        private async void TapGestureRecognizerPhoto_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            _cachedImage = sender as Xamarin.Forms.Image;

            // The AutomationId identifies which of the three photo slots was tapped. Any other
            // image goes straight to the camera.
            switch (_cachedImage.AutomationId)
            {
                case "CachedImagePhoto1":
                    // A slot that still holds one of the two placeholder names has no photo, so
                    // the source chooser opens. Otherwise the existing photo opens in the viewer.
                    if (_entity.Photo1 != "collection_camera_dark" && _entity.Photo1 != "collection_camera_light")
                        TakePopUpPhoto(_entity.Photo1, _cachedImage.AutomationId);
                    else
                        TakePopTypeTakePhoto(_cachedImage.AutomationId);
                    break;
                case "CachedImagePhoto2":
                    if (_entity.Photo2 != "collection_camera_dark" && _entity.Photo2 != "collection_camera_light")
                        TakePopUpPhoto(_entity.Photo2, _cachedImage.AutomationId);
                    else
                        TakePopTypeTakePhoto(_cachedImage.AutomationId);
                    break;
                case "CachedImagePhoto3":
                    if (_entity.Photo3 != "collection_camera_dark" && _entity.Photo3 != "collection_camera_light")
                        TakePopUpPhoto(_entity.Photo3, _cachedImage.AutomationId);
                    else
                        TakePopTypeTakePhoto(_cachedImage.AutomationId);
                    break;
                default:
                    TakePhoto();
                    break;
            }
        }

        #region PopUpTypeTakePhoto

        /// <summary>
        /// Opens the camera-or-gallery chooser for an empty slot. Its result arrives in
        /// CallbackEventTypeTakePhoto.
        /// </summary>
        private async void TakePopTypeTakePhoto(string photoId)
        {
            var popUp = new PopUpTypeTakePhoto(photoId);
            popUp.CallbackEventTypeTakePhoto += CallbackEventTypeTakePhoto;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventTypeTakePhoto(object sender, PhotoView e)
        {
            // The chooser's flag decides the source: camera when set, gallery otherwise.
            if (e.TakePhotoCam)
                TakePhoto();
            else
                TakePhotoPicture();
        }

        #endregion

        #region PopUpPhoto

        /// <summary>
        /// Opens the viewer for a filled slot. The viewer's choice arrives in CallbackEventPhoto.
        /// </summary>
        private async void TakePopUpPhoto(string photo, string photoId)
        {
            var popUp = new PopUpPhoto(photo, photoId);
            popUp.CallbackEventPhoto += CallbackEventPhoto;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private async void CallbackEventPhoto(object sender, PhotoView e)
        {
            // When the viewer asks for neither the camera nor a delete, a gallery pick starts and
            // the top popup is closed without waiting for the pick.
            if (!e.TakePhotoCam && !e.DeletePhoto)
            {
                TakePhotoPicture();
                await PopupNavigation.Instance.PopAsync();
            }
            else
            {
                // Deleting or retaking works on the slot named by the viewer's Photoid, while any
                // new photo is written to the slot named by _cachedImage.
                switch (e.Photoid)
                {
                    case "CachedImagePhoto1":
                        if (e.DeletePhoto)
                        {
                            // A delete puts back the theme's placeholder in both the photo and the
                            // thumbnail and flags the slot as deleted rather than edited. The
                            // image shrinks to the 40×40 placeholder size.
                            _entity.Photo1 = Session.Dashboard.IsDarkTheme ? "collection_camera_dark" : "collection_camera_light";
                            _entity.PhotoThumbnail1 = (Session.Dashboard.IsDarkTheme ? "collection_camera_dark" : "collection_camera_light");

                            _entity.HasNewOrEditPhoto1 = false;
                            _entity.DeletePhoto1 = true;

                            _cachedImage.HeightRequest = 40;
                            _cachedImage.WidthRequest = 40;
                        }
                        else
                        {
                            // A camera request from the viewer retakes the photo for this slot.
                            TakePhoto();
                        }
                        break;
                    case "CachedImagePhoto2":
                        if (e.DeletePhoto)
                        {
                            _entity.Photo2 = Session.Dashboard.IsDarkTheme ? "collection_camera_dark" : "collection_camera_light";
                            _entity.PhotoThumbnail2 = (Session.Dashboard.IsDarkTheme ? "collection_camera_dark" : "collection_camera_light");

                            _entity.HasNewOrEditPhoto2 = false;
                            _entity.DeletePhoto2 = true;

                            _cachedImage.HeightRequest = 40;
                            _cachedImage.WidthRequest = 40;
                        }
                        else
                        {
                            TakePhoto();
                        }
                        break;
                    case "CachedImagePhoto3":
                        if (e.DeletePhoto)
                        {
                            _entity.Photo3 = Session.Dashboard.IsDarkTheme ? "collection_camera_dark" : "collection_camera_light";
                            _entity.PhotoThumbnail3 = (Session.Dashboard.IsDarkTheme ? "collection_camera_dark" : "collection_camera_light");

                            _entity.HasNewOrEditPhoto3 = false;
                            _entity.DeletePhoto3 = true;

                            _cachedImage.HeightRequest = 40;
                            _cachedImage.WidthRequest = 40;
                        }
                        else
                        {
                            TakePhoto();
                        }
                        break;
                }
            }

        }

        #endregion

        /// <summary>
        /// Captures a photo with the camera and stores its cached path on the current slot. Each
        /// failure type shows its own warning and leaves the product untouched.
        /// </summary>
        private async void TakePhoto()
        {
            string file = null;

            try
            {
                var photo = await MediaPicker.CapturePhotoAsync();
                file = await LoadPhotoAsync(photo);
            }
            catch (FeatureNotSupportedException featureNotSupportedException)
            {
                await _messages.Show("Esse recurso não é suportador pelo seu aparelho", true, ETypeAlert.Warning, 1);
                return;
            }
            catch (PermissionException permissionException)
            {
                await _messages.Show("Para tirar foto é necessário dar permissão ao 360 Smar Trade", true, ETypeAlert.Warning, 1);
                return;
            }
            catch (System.Exception exception)
            {
                await _messages.Show("Um erro ocorreu ao escolher uma foto. Tente novamente ou acione o suporte", true, ETypeAlert.Warning, 1);
                return;
            }

            // A null FileResult gives a null path, and the slot is left as it was.
            if (file == null)
                return;

            switch (_cachedImage.AutomationId)
            {
                case "CachedImagePhoto1":
                    _entity.Photo1 = file;
                    break;
                case "CachedImagePhoto2":
                    _entity.Photo2 = file;
                    break;
                case "CachedImagePhoto3":
                    _entity.Photo3 = file;
                    break;
            }

            // A stored photo grows the image to 80×80, against the 40×40 placeholder.
            _cachedImage.HeightRequest = 80;
            _cachedImage.WidthRequest = 80;
        }

        /// <summary>
        /// Works the same way as TakePhoto, but picks an existing image from the gallery and uses a
        /// different permission message.
        /// </summary>
        private async void TakePhotoPicture()
        {
            string file = null;

            try
            {
                var photo = await MediaPicker.PickPhotoAsync();
                file = await LoadPhotoAsync(photo);
            }
            catch (FeatureNotSupportedException featureNotSupportedException)
            {
                await _messages.Show("Esse recurso não é suportador pelo seu aparelho", true, ETypeAlert.Warning, 1);
                return;
            }
            catch (PermissionException permissionException)
            {
                await _messages.Show("Para escolher uma foto é necessário dar permissão ao 360 Smar Trade", true, ETypeAlert.Warning, 1);
                return;
            }
            catch (System.Exception exception)
            {
                await _messages.Show("Um erro ocorreu ao escolher uma foto. Tente novamente ou acione o suporte", true, ETypeAlert.Warning, 1);
                return;
            }

            // A null FileResult gives a null path, and the slot is left as it was.
            if (file == null)
                return;

            switch (_cachedImage.AutomationId)
            {
                case "CachedImagePhoto1":
                    _entity.Photo1 = file;
                    break;
                case "CachedImagePhoto2":
                    _entity.Photo2 = file;
                    break;
                case "CachedImagePhoto3":
                    _entity.Photo3 = file;
                    break;
            }

            _cachedImage.HeightRequest = 80;
            _cachedImage.WidthRequest = 80;

        }

        /// <summary>
        /// Copies the chosen image into the app cache directory under its original file name and
        /// returns that path, or null when no file was given.
        /// </summary>
        private async Task<string> LoadPhotoAsync(FileResult photo)
        {
            if (photo == null)
                return null;

            var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

            using (var stream = await photo.OpenReadAsync())
            using (var newStream = File.OpenWrite(newFile))
                await stream.CopyToAsync(newStream);

            return newFile;
        }

        #endregion

        #region TypeProduct

        private async void TapGestureRecognizerTypeProduct_Tapped(object sender, System.EventArgs e)
        {
            // The type picker is given the product's current type.
            var popUp = new PopUpSelectTypeProduct(_entity.TypeProduct, false);
            popUp.CallbackEventHandlerSelectedTypeProduct += CallbackEventHandlerSelectedTypeProduct;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventHandlerSelectedTypeProduct(object sender, TypeProductView e)
        {
            // A null selection leaves the product type and its label unchanged.
            if (e == null) return;
            _entity.TypeProduct = e.TypeProduct;
            LabelTypeProductSelected.Text = e.TypeProductDescription;
            LabelTypeProductSelected.TextColor = ColorsApp.LabelDefault;
        }
        #endregion
    }
}
