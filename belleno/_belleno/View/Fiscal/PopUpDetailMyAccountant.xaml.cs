/*
 * A popup that loads the current accountant record from the API, binds it to the view, and lets
 * the user edit and save it. Every handler reads or writes the same _entity, so they all assume
 * GetOnline has already assigned it. Saving runs the fluent validator first and sends a PUT only
 * if the record is valid. A postal code lookup fills the address and state fields, and a state
 * picker popup writes the state back through a callback.
 */
using _belleno.CustomRenderers;
using _belleno.FluentValidation;
using _belleno.Model.Global;
using _belleno.View.Global;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using _belleno.Model.Fiscal;
using _belleno.Common;
using System.Linq;
using System;
using static _belleno.Common.Enums;

namespace _belleno.View.Fiscal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailMyAccountant : ViewBasePopUp
    {
        #region Declarações

        ServiceAccountantApi _serviceAccountantApi = new ServiceAccountantApi(null);

        /// <summary>
        /// Bound as the BindingContext, so field edits land here, and this object is what save
        /// validates and sends. It stays null until GetOnline finishes.
        /// </summary>
        protected Accountant _entity;

        #endregion

        #region Construtor
        public PopUpDetailMyAccountant()
        {
            InitializeComponent();

            // GetOnline is async void, so the constructor returns before the data arrives.
            GetOnline();
        }
        #endregion

        #region Dados
        public async void GetOnline()
        {
            await Task.Delay(500);

            _entity = await _serviceAccountantApi.Get();

            BindingContext = _entity;

            // The form is shown only after the loaded entity has been bound.
            StackLayoutMain.IsVisible = true;
            ImageLoadingMain.IsVisible = false;
        }
        #endregion

        #region Actions

        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The loading image doubles as a busy flag. A tap while a save is still running
            // returns here and does not send a second PUT.
            if (ImageLoading.IsVisible) return;

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            try
            {
                var validatorEntity = new AccountantFluentValidation();

                var results = validatorEntity.Validate(_entity);

                if (results.IsValid)
                {
                    var retorno = await _serviceAccountantApi.PutAccountant(_entity);

                    // If the API returns errors, the popup stays open and shows them. An empty
                    // error list counts as success, and Back closes the popup.
                    if (retorno.Errors.Any())
                        await _messages.Show(retorno.Errors.Select(ew => ew).ToList(), true, ETypeAlert.Error);
                    else
                        Back();
                }
                else
                    await _messages.Show(results.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error);
            }
            catch (Exception)
            {
                // Any exception, whether from validation or the request, is reduced to this
                // generic message.
                await _messages.Show($"Erro ao tentar salva o cliente. Tente novamente", true, ETypeAlert.Error);
            }

            // This runs after every outcome, including after Back, so the save button is restored.
            ImageLoading.IsVisible = false;
            LabelSave.IsVisible = true;
        }

        private async void FindPostalCode(string postalCode)
        {
            ImageLoadingPostalCode.IsVisible = true;
            ImagePostalCode.IsVisible = false;

            var retornoPostalCode = await _serviceAccountantApi.FindPostalCode(postalCode);

            // The address block is revealed whether or not the lookup succeeds, so the user can
            // still type the address by hand.
            StackLayoutAddress.IsVisible = true;

            await StackLayoutAddress.ScaleTo(1, 250, Easing.CubicOut);

            // A successful lookup fills the address, upper-cases street and neighborhood, and
            // locks the state label because the state came from the lookup.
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

                LabelSelectState.Text = retornoPostalCode.StateInitials + " - " + retornoPostalCode.State.ToUpperCase();
                LabelSelectState.IsEnabled = false;
            }
            else
            {
                // If the code is not found, the address fields are cleared and the state picker is
                // unlocked. The state fields on _entity keep their previous values.
                _entity.Complement = string.Empty;
                _entity.Street = string.Empty;
                _entity.Neighborhood = string.Empty;
                _entity.CityName = null;
                LabelSelectState.IsEnabled = true;
            }

            await Task.Delay(250);

            KeyboardDevice.HideKeyboard();

            ImagePostalCode.IsVisible = true;
            ImageLoadingPostalCode.IsVisible = false;
        }

        private async void TapGestureRecognizerPostalCode_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // FindPostalCode is not awaited, so this handler returns while the lookup is still
            // running.
            if (!string.IsNullOrEmpty(EntryPostalCode.Text) && EntryPostalCode.Text.Length == 9)
                FindPostalCode(EntryPostalCode.Text);
            else
                await _messages.Show($"Verifique o CEP e tente novamente", true, ETypeAlert.Warning);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            CheckBoxShowTribute.IsChecked = !CheckBoxShowTribute.IsChecked;
        }

        private async void TapGestureRecognizerSelectState_Tapped(object sender, EventArgs e)
        {
            var pagePresentFilter = new PopUpSelectState(false);

            // Each tap creates a new picker popup with its own subscription to this callback.
            pagePresentFilter.CallbackEventState += CallbackEventState;

            await PopupNavigation.Instance.PushAsync(pagePresentFilter);
        }

        private void CallbackEventState(object sender, StateModel e)
        {
            LabelSelectState.Text = e.Initials + " - " + e.Name;
            // Name, initials and code are copied so that the save sends the picked state, just as
            // a postal code lookup would have set it.
            _entity.State = e.Name;
            _entity.StateInitials = e.Initials;
            _entity.StateCode = e.Code;

            LabelSelectState.Text = e.Initials + " - " + e.Name.ToUpperCase();
        }
        #endregion
    }
}
