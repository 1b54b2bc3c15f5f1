/*
 * Lets the user edit the signed-in company's record in a pop-up. On construction it fetches the
 * company from the API, binds Session.Company to the form, and shows either the plan panel or the
 * guest panel. Pickers for state, tax regime, special tax regime, tribute type, nature of tax and
 * photo source are pushed on PopupNavigation and report back through events, whose handlers write
 * into the shared _entity and update the matching label. Saving validates the entity, updates the
 * local repository, sends it to the API and, on success, replaces Session.Company, raises
 * CallbackEventCompany and closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Behavior;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Administration;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Global;
using FFImageLoading.Forms;
using FluentValidation.Results;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailMyCompany : _belleno.Common.ViewBasePopUp
    {
        /// <summary>
        /// Local store that is written during save before the API call is made.
        /// </summary>
        private RepositoryCompany _repository = new RepositoryCompany();
        /// <summary>
        /// Built with a null argument; it is used here for Get, PutCompany and FindPostalCode.
        /// </summary>
        private ServiceCompanyApi _serviceCompanyApi = new ServiceCompanyApi(null);
        /// <summary>
        /// Raised only after a save that passes validation and comes back from PutCompany with no
        /// errors, carrying the saved entity.
        /// </summary>
        public event EventHandler<Company> CallbackEventCompany;
        /// <summary>
        /// Taken from Session.Company in GetOnline and used as the BindingContext; every handler
        /// reads and writes it, so it holds no value until GetOnline has finished.
        /// </summary>
        protected Company _entity;
        public PopUpDetailMyCompany()
        {
            InitializeComponent();
            // GetOnline is async void and not awaited, so the constructor returns before the
            // company arrives; the main layout is revealed only when the fetch ends.
            GetOnline();
            // Exactly one of the two frames is visible, chosen by the Guest flag of the session
            // company.
            FramePlan.IsVisible = !Session.Company.Guest;
            FrameGuest.IsVisible = Session.Company.Guest;

            //desativar assinatura para iOS ate o dia 26.04.22
            if (Device.RuntimePlatform == "iOS" && FramePlan.IsVisible)
            {
                // On iOS the plan frame stays hidden until today is later than this fixed day;
                // other platforms and guests are not affected.
                var dataIOS = new DateTime(2022, 4, 26);
                FramePlan.IsVisible = (DateTime.Today.Date > dataIOS.Date);
            }
        }

        public async void GetOnline()
        {
            // Session.Company is read only after Get completes, so the form binds whatever company
            // is in the session at that point.
            await _serviceCompanyApi.Get();
            _entity = _belleno.Common.Session.Company;
            BindingContext = _entity;

            StackLayoutMain.IsVisible = true;
            ImageLoadingMain.IsVisible = false;
        }

        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            //animar botão
            await _animation.AnimateAsync(sender);

            // The loading image doubles as a busy flag: while a save is running, further taps
            // return here without doing anything.
            if (ImageLoading.IsVisible)
                return;

            //Visualizar imagem de load
            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            // The short pause lets the loading image show before the validation and network work
            // begin.
            await Task.Delay(500);
            _entity.Document = this.EntryDocument.Text;
            // An empty opening date defaults to today; any other text goes through the ToDate
            // extension.
            _entity.DateOfOpening = string.IsNullOrEmpty(this.EntrySystemDateOfOpening.Text) ? DateTime.Today : this.EntrySystemDateOfOpening.Text.ToDate();
            var valid = new CompanyFluentValidation();
            // UpdatedAt is stamped before validation, so the validated entity is the same one that
            // is stored and sent.
            _entity.UpdatedAt = DateTime.Now;
            var retorno = valid.Validate(_entity);
            if (retorno.IsValid)
            {
                // The local update happens before PutCompany, so the repository keeps the edits
                // even when the API then reports errors.
                _repository.Update(_entity, true);
                var retornoCompany = await _serviceCompanyApi.PutCompany(_entity);
                // API errors are shown together in one error alert and the pop-up stays open;
                // validation errors take the else branch below instead.
                if (retornoCompany.Errors.Any())
                {
                    await _messages.Show(retornoCompany.Errors.Select(ew => ew).ToList(), true, ETypeAlert.Error, 1);
                }
                else
                {
                    // OnlyNumbers is applied only after a successful put, so PutCompany received
                    // the document exactly as typed in the entry.
                    _entity.Document = _entity.Document.OnlyNumbers();
                    Session.Company = _entity;
                    CallbackEventCompany?.Invoke(this, _entity);
                    Back(); //Voltar
                }
            }
            else
            {
                await _messages.Show(retorno.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error, 1);
            }

            // Runs on every path that does not throw, restoring the Save label after an error so
            // the user can try again.
            ImageLoading.IsVisible = false;
            LabelSave.IsVisible = true;
        }

        private async void TapGestureRecognizerPostalCode_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Only text exactly 9 characters long is looked up, as in the masked form 12345-678;
            // empty or shorter text shows a warning instead.
            if (!string.IsNullOrEmpty(this.EntryPostalCode.Text) && this.EntryPostalCode.Text.Length == 9)
            {
                // FindPostalCode is async void and is not awaited, so this handler ends while the
                // lookup is still running.
                FindPostalCode(this.EntryPostalCode.Text);
            }
            else
            {
                await _messages.Show("Verifique o CEP e tente novamente", true, ETypeAlert.Warning, 1);
            }
        }

        private async void FindPostalCode(string postalCode)
        {
            ImageLoadingPostalCode.IsVisible = true;
            ImagePostalCode.IsVisible = false;
            var retornoPostalCode = await _serviceCompanyApi.FindPostalCode(postalCode);
            // The address section is shown whether or not the lookup succeeds, so the user can
            // type the address by hand after a failure.
            this.StackLayoutAddress.IsVisible = true;
            await this.StackLayoutAddress.ScaleTo(1, 250, Easing.CubicOut);
            if (retornoPostalCode.PostalCodeIsValid)
            {
                _entity.PostalCode = postalCode;
                _entity.Street = retornoPostalCode.Street.ToUpper();
                _entity.Neighborhood = retornoPostalCode.Neighborhood.ToUpper();
                _entity.CityName = retornoPostalCode.City;
                _entity.CityCode = retornoPostalCode.CityCode;
                _entity.State = retornoPostalCode.State;
                _entity.StateCode = retornoPostalCode.StateCode;
                _entity.StateInitials = retornoPostalCode.StateInitials;
                // The state label shows initials, a dash and the name, for example "SP - SAO
                // PAULO".
                LabelSelectState.Text = retornoPostalCode.StateInitials + " - " + retornoPostalCode.State.ToUpperCase();
                // The state comes from the lookup, so the label is locked; the else branch unlocks
                // it so a state can be chosen through PopUpSelectState.
                this.LabelSelectState.IsEnabled = false;
            }
            else
            {
                // On a failed lookup only complement, street, neighborhood and city name are
                // cleared; PostalCode and the state fields keep their earlier values.
                _entity.Complement = string.Empty;
                _entity.Street = string.Empty;
                _entity.Neighborhood = string.Empty;
                _entity.CityName = string.Empty;
                this.LabelSelectState.IsEnabled = true;
            }
            await Task.Delay(250);
            ImagePostalCode.IsVisible = true;
            ImageLoadingPostalCode.IsVisible = false;
        }

        private void CheckBoxActives_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The credit section is disabled and dimmed to half opacity whenever the checkbox is
            // unchecked.
            StackLayoutCreditICMS.IsEnabled = e.Value;
            StackLayoutCreditICMS.Opacity = e.Value ? 1F : 0.5F;
        }

        private async void TapGestureRecognizerPhoto_Tapped(object sender, EventArgs e)
        {
            //animar botão
            await _animation.AnimateAsync(sender);
            // If a photo other than the default is set, the preview pop-up with its options opens;
            // otherwise the user first picks camera or gallery.
            if (_entity.Photo != Company.PhotoDefault)
                TakePopUpPhoto();
            else
                TakePopTypeTakePhoto();
        }

        private async void TakePopTypeTakePhoto()
        {
            var dialog = new PopUpTypeTakePhoto(null);
            dialog.CallbackEventTypeTakePhoto += CallbackEventTypeTakePhoto;
            await PopupNavigation.Instance.PushAsync(dialog);
        }

        private void CallbackEventTypeTakePhoto(object sender, Model.Global.PhotoView e)
        {
            // TakePhotoCam true opens the camera; any other choice opens the gallery picker.
            if(e.TakePhotoCam)
            {
                TakePhoto();
            }
            else
            {
                TakePhotoPicture();
            }
        }

        private async void TakePopUpPhoto()
        {
            var dialog = new PopUpPhoto(_entity.Photo, null, true, null);
            dialog.CallbackEventPhoto += CallbackEventPhoto;
            await PopupNavigation.Instance.PushAsync(dialog);
        }

        private async void CallbackEventPhoto(object sender, Model.Global.PhotoView e)
        {
            // Neither camera nor delete means the gallery was chosen: the picker starts and, since
            // TakePhotoPicture is not awaited, the preview pop-up is popped at once.
            if (!e.TakePhotoCam && !e.DeletePhoto)
            {
                TakePhotoPicture();
                await PopupNavigation.Instance.PopAsync();
                return;
            }

            // Delete resets both photo paths to Company.PhotoDefault and sets DeletePhoto, leaving
            // the preview pop-up open.
            if (e.DeletePhoto)
            {
                _entity.Photo = Company.PhotoDefault;
                _entity.PhotoThumbnail = Company.PhotoDefault;
                _entity.HasNewOrEditPhoto = false;
                _entity.DeletePhoto = true;
                return;
            }

            //Fechar pop-up de amostragem
            await PopupNavigation.Instance.PopAsync();
            _entity.DeletePhoto = false;
            TakePhoto();
        }

        private async void TakePhoto()
        {
            try
            {
                // A null result from the camera means the user cancelled and is handled inside
                // LoadPhotoAsync; each failure type shows its own warning.
                var photo = await MediaPicker.CapturePhotoAsync();
                await LoadPhotoAsync(photo);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Feature is not supported on the device
                await _messages.Show("Esse recurso não é suportador pelo seu aparelho", true, ETypeAlert.Warning, 1);
            }
            catch (PermissionException pEx)
            {
                await _messages.Show("Para tirar foto é necessário dar permissão ao Zentavo", true, ETypeAlert.Warning, 1);
                // Permissions not granted
            }
            catch (Exception ex)
            {
                await _messages.Show("Um erro ocorreu ao escolher uma foto. Tente novamente ou acione o suporte", true, ETypeAlert.Warning, 1);
                // Other error has occurred.
            }
        }
        /// <summary>
        /// Copies the chosen photo into the cache directory under its own file name and points
        /// _entity.Photo at that copy; a null FileResult means cancel and leaves the entity
        /// untouched.
        /// </summary>
        async Task LoadPhotoAsync(FileResult photo)
        {
            // canceled
            if (photo == null)
            {
                return;
            }
            // save the file into local storage
            var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

            // Both streams are disposed when the copy ends, so the new file is closed before its
            // path is stored on the entity.
            using (var stream = await photo.OpenReadAsync())
            using (var newStream = File.OpenWrite(newFile))
                await stream.CopyToAsync(newStream);

            // The new file is flagged so that PutCompany uploads it.
            _entity.Photo = newFile;
            _entity.HasNewOrEditPhoto = true;
            _entity.DeletePhoto = false;
        }

        private async void TakePhotoPicture()
        {
            try
            {
                // Same error handling as TakePhoto, but uses the gallery picker instead of the
                // camera.
                var photo = await MediaPicker.PickPhotoAsync();
                await LoadPhotoAsync(photo);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Feature is not supported on the device
                await _messages.Show("Esse recurso não é suportador pelo seu aparelho", true, ETypeAlert.Warning, 1);
            }
            catch (PermissionException pEx)
            {
                await _messages.Show("Para escolher uma foto é necessário dar permissão ao Zentavo", true, ETypeAlert.Warning, 1);
                // Permissions not granted
            }
            catch (Exception ex)
            {
                await _messages.Show("Um erro ocorreu ao escolher uma foto. Tente novamente ou acione o suporte", true, ETypeAlert.Warning, 1);
                // Other error has occurred.
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Tapping the row's label flips the checkbox, which raises CheckedChanged and so
            // updates the credit section.
            CheckBoxActives.IsChecked = !CheckBoxActives.IsChecked;
        }

        private async void TapGestureRecognizerSelectState_Tapped(object sender, EventArgs e)
        {
            var dialog = new PopUpSelectState(false);
            dialog.CallbackEventState += CallbackEventState;
            await PopupNavigation.Instance.PushAsync(dialog);
        }

        private void CallbackEventState(object sender, Model.Global.StateModel e)
        {
            this.LabelSelectState.Text = e.Initials + " - " + e.Name;
            // The chosen state is stored as name, initials and code, the same three fields that a
            // successful postal-code lookup fills.
            _entity.State = e.Name;
            _entity.StateInitials = e.Initials;
            _entity.StateCode = e.Code;
            this.LabelSelectState.Text = e.Initials + " - " + e.Name.ToUpperCase();
        }

        //TapGestureRecognizerMyPlan_Tapped
        private async void TapGestureRecognizerMyPlan_Tapped(object sender, EventArgs e)
        {
            //animar botão
            await _animation.AnimateAsync(sender);
            // The plan detail pop-up receives the entity being edited, including any changes not
            // yet saved.
            await PopupNavigation.Instance.PushAsync(new PopUpDetailMyPlan(_entity));
        }

        private async void TapGestureRecognizerSelectTaxRegime_Tapped(object sender, EventArgs e)
        {
            // The picker opens with the current regime selected; the special regime picker below
            // reuses the same dialog type with its own handler.
            var dialog = new PopUpSelectTaxRegime(_entity.TaxRegime);
            dialog.CallbackEventHandlerSelectedTaxRegime += CallbackEventHandlerSelectedTaxRegime;
            await PopupNavigation.Instance.PushAsync(dialog);
        }
        private void CallbackEventHandlerSelectedTaxRegime(object sender, Model.Global.TaxRegimeView e)
        {
            LabelSelectTaxRegime.Text = e.TaxRegimeDescription;
            // Once a value is chosen the label color is reset to ColorsApp.LabelDefault.
            LabelSelectTaxRegime.TextColor = ColorsApp.LabelDefault;
            _entity.TaxRegime = e.TaxRegime;
        }

        private async void TapGestureRecognizerPlansSignature_Tapped(object sender, EventArgs e)
        {
            //animar botão
            await _animation.AnimateAsync(sender);
            // The signature page opens modally first, and then the topmost pop-up is popped from
            // PopupNavigation.
            await Navigation.PushModalAsync(new PlansSignature(false, true));
            await PopupNavigation.Instance.PopAsync();
        }
        private void TapGestureRecognizerCulturalIccentive_Tapped(object sender, EventArgs e)
        {
            // Tapping the label flips the checkbox; the three handlers below do the same for their
            // own checkboxes.
            CheckBoxCulturalIccentive.IsChecked = !CheckBoxCulturalIccentive.IsChecked;
        }

        private void TapGestureRecognizerISSRequirement_Tapped(object sender, EventArgs e)
        {
            CheckBoxISSRequirement.IsChecked = !CheckBoxISSRequirement.IsChecked;
        }

        private void TapGestureRecognizerISSWithheld_Tapped(object sender, EventArgs e)
        {
            CheckBoxISSWithheld.IsChecked = !CheckBoxISSWithheld.IsChecked;
        }

        private void TapGestureRecognizerTaxIncentive_Tapped(object sender, EventArgs e)
        {
            CheckBoxTaxIncentive.IsChecked = !CheckBoxTaxIncentive.IsChecked;
        }

        private async void TapGestureRecognizerSelectTaxSpecialRegime_Tapped(object sender, EventArgs e)
        {
            var dialog = new PopUpSelectTaxRegime(_entity.TaxSpecialRegime);
            dialog.CallbackEventHandlerSelectedTaxRegime += CallbackEventHandlerSelectedTaxRegimeSpecial;
            await PopupNavigation.Instance.PushAsync(dialog);
        }

        private void CallbackEventHandlerSelectedTaxRegimeSpecial(object sender, Model.Global.TaxRegimeView e)
        {
            LabelSelectTaxSpecialRegime.Text = e.TaxRegimeDescription;
            LabelSelectTaxSpecialRegime.TextColor = ColorsApp.LabelDefault;
            _entity.TaxSpecialRegime = e.TaxRegime;
        }

        private async void TapGestureRecognizerSelectTypeTribute_Tapped(object sender, EventArgs e)
        {
            // The picker opens with the current tribute type selected, and its callback writes the
            // choice back to _entity.
            var dialog = new PopUpSelectTypeTribute(_entity.TypeTribute);
            dialog.CallbackEventHandlerSelectedTypeTribute += CallbackEventHandlerSelectedTypeTribute;
            await PopupNavigation.Instance.PushAsync(dialog);
        }

        private void CallbackEventHandlerSelectedTypeTribute(object sender, Model.Global.TypeTributeView e)
        {
            LabelSelectTypeTribute.Text = e.TypeTributeDescription;
            LabelSelectTypeTribute.TextColor = ColorsApp.LabelDefault;
            _entity.TypeTribute = e.TypeTribute;
        }

        private async void TapGestureRecognizerSelectNatureTax_Tapped(object sender, EventArgs e)
        {
            // The picker opens with the current nature of tax selected, and its callback writes
            // the choice back to _entity.
            var dialog = new PopUpSelectNatureTax(_entity.NatureTax);
            dialog.CallbackEventHandlerSelectedNatureTax += CallbackEventHandlerSelectedNatureTax;
            await PopupNavigation.Instance.PushAsync(dialog);
        }

        private void CallbackEventHandlerSelectedNatureTax(object sender, Model.Global.NatureTaxView e)
        {
            LabelSelectNatureTax.Text = e.NatureTaxDescription;
            LabelSelectNatureTax.TextColor = ColorsApp.LabelDefault;
            _entity.NatureTax = e.NatureTax;
        }
    }
}
