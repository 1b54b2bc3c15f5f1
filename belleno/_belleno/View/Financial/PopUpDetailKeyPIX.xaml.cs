/*
 * Shows a popup for editing one PIX key in which only the text entry for the key's type is
 * visible. Saving copies that entry into the key and checks it with a validator. When mobile data
 * is on, it posts the key to the API before storing it in the local repository, and then signals
 * the caller. A second popup lets the user pick another key type, and its callback rebuilds the
 * entries through SetTypeKey.
 */
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Financial;
using _belleno.Model.Global;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Global;
using FluentValidation.Results;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailKeyPIX
    {
        /// <summary>
        /// The key being edited; it is replaced by the API's reply when the key is saved online.
        /// </summary>
        protected KeyPIX _entity;
        /// <summary>
        /// Raised with null args after a successful save so the caller can refresh.
        /// </summary>
        public EventHandler CallbackEventHandlerKeyPIX;
        private Repository<KeyPIX> _repository = new Repository<KeyPIX>();

        public PopUpDetailKeyPIX(KeyPIX KeyPIX)
        {
            InitializeComponent();

            _entity = KeyPIX;

            // SetTypeKey runs before the binding context is set, so the entries are filled from
            // the entity's current key.
            SetTypeKey();

            BindingContext = _entity;

            // Leaves a 20-unit margin on each side, e.g. a 400-wide screen gives a 360-wide popup.
            StacklayoutPopUp.WidthRequest = _belleno.Common.Session.DataDeviceAndApp.screenWidth - 40;
        }

        /// <summary>Ajusta a visualização do campo de acordo com o tipo de chave</summary>
        private void SetTypeKey()
        {
            //Limpa valores
            EntrySystemCNPJ.Text = string.Empty;
            // Clearing every entry first means only the visible one can hold text, so text from a
            // previous type does not carry over.
            EntrySystemCFP.Text = string.Empty;
            EntrySystemEmail.Text = string.Empty;
            EntrySystemPhone.Text = string.Empty;
            EntrySystemRandom.Text = string.Empty;

            //Aplica chave
            switch (_entity.TypeKeyPIX)
            {
                // Each case shows one entry and fills it from the stored key. An unknown type
                // leaves all entries cleared and their visibility unchanged.
                case ETypeKeyPIX.LegalEntity:
                    EntrySystemCNPJ.IsVisible = true;
                    EntrySystemCNPJ.Text = _entity.Key;

                    EntrySystemCFP.IsVisible = false;
                    EntrySystemEmail.IsVisible = false;
                    EntrySystemPhone.IsVisible = false;
                    EntrySystemRandom.IsVisible = false;
                    break;
                case ETypeKeyPIX.NaturalPerson:
                    EntrySystemCNPJ.IsVisible = false;

                    EntrySystemCFP.IsVisible = true;
                    EntrySystemCFP.Text = _entity.Key;

                    EntrySystemEmail.IsVisible = false;
                    EntrySystemPhone.IsVisible = false;
                    EntrySystemRandom.IsVisible = false;
                    break;
                case ETypeKeyPIX.Phone:
                    EntrySystemCNPJ.IsVisible = false;
                    EntrySystemCFP.IsVisible = false;
                    EntrySystemEmail.IsVisible = false;
                    EntrySystemPhone.IsVisible = true;
                    EntrySystemPhone.Text = _entity.Key;
                    EntrySystemRandom.IsVisible = false;
                    break;
                case ETypeKeyPIX.Mail:
                    EntrySystemCNPJ.IsVisible = false;
                    EntrySystemCFP.IsVisible = false;
                    EntrySystemEmail.IsVisible = true;
                    EntrySystemEmail.Text = _entity.Key;

                    EntrySystemPhone.IsVisible = false;
                    EntrySystemRandom.IsVisible = false;
                    break;
                case ETypeKeyPIX.Random:
                    EntrySystemCNPJ.IsVisible = false;
                    EntrySystemCFP.IsVisible = false;
                    EntrySystemEmail.IsVisible = false;
                    EntrySystemPhone.IsVisible = false;
                    EntrySystemRandom.IsVisible = true;
                    EntrySystemRandom.Text = _entity.Key;
                    break;
                default:
                    break;
            }
        }

        /// <summary>Clique do components para salvar os registro</summary>
        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            // The spinner replaces the save label while the save runs; both are restored on every
            // exit path.
            await _animation.AnimateAsync(sender);

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            // Takes the key from the entry that matches the current type; an unknown type keeps
            // the previous key.
            switch (_entity.TypeKeyPIX)
            {
                case ETypeKeyPIX.LegalEntity:
                    _entity.Key = EntrySystemCNPJ.Text;
                    break;
                case ETypeKeyPIX.NaturalPerson:
                    _entity.Key = EntrySystemCFP.Text;
                    break;
                case ETypeKeyPIX.Phone:
                    _entity.Key = EntrySystemPhone.Text;
                    break;
                case ETypeKeyPIX.Mail:
                    _entity.Key = EntrySystemEmail.Text;
                    break;
                case ETypeKeyPIX.Random:
                    _entity.Key = EntrySystemRandom.Text;
                    break;
                default:
                    break;
            }


            var fluentValidation = new KeyPIXFluentValidation();
            ValidationResult results = fluentValidation.Validate(_entity);

            if (results.IsValid)
            {
                if (_belleno.Common.Session.Dashboard.MobileDataOn)
                {
                    var serviceApi = new ServiceKeyPIXAPI();
                    // The returned object replaces _entity, so the error check below and the local
                    // save use the server's version.
                    _entity = await serviceApi.PostPutKeyPIX(_entity);

                    if (_entity.Errors.Any())
                    {
                        // On an API error the popup stays open and nothing is saved locally.
                        await _messages.Show("Ocorreu um erro ao cadastrar / atualizar chave PIX. Tente novamente", true, ETypeAlert.Error);

                        LabelSave.IsVisible = true;
                        ImageLoading.IsVisible = false;

                        return;
                    }
                    else
                    {
                        // Clears the Sync and New flags after a successful post. A save made with
                        // mobile data off keeps its flags as they were.
                        _entity.Sync = false;
                        _entity.New = false;
                    }
                }

                if (!_entity.Errors.Any())
                    _repository.AddOrUpdate(_entity, false);


                // The popup closes before the callback is raised.
                Back();

                //Passa parametro para componente de chamada seja atualizado
                CallbackEventHandlerKeyPIX?.Invoke(this, null);
            }
            else
                await _messages.Show(results.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error);

            // Reached after a successful save and after a validation failure, which shows every
            // validator message at once.
            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        /// <summary>Callback Do PopUpDetailKeyPIX chama PopUpSelectTypeKeyPIX</summary>
        private async void TapGestureRecognizerTypeKeyPIX_Tapped(object sender, EventArgs e)
        {
            // Passes the current type to the selection popup and subscribes to its result before
            // pushing it.
            var PopUpSelectTypeKeyPIX = new PopUpSelectTypeKeyPIX(_entity.TypeKeyPIX);
            PopUpSelectTypeKeyPIX.CallbackEventHandlerSelectedTypeKeyPIX += CallbackEventHandlerSelectedTypeKeyPIX;
            await PopupNavigation.Instance.PushAsync(PopUpSelectTypeKeyPIX);
        }

        /// <summary>Entrada do Popup PopUpSelectTypeKeyPIX
        /// Callback CallbackEventHandlerSelectedTypeKeyPIX</summary>
        void CallbackEventHandlerSelectedTypeKeyPIX(object sender, TypeKeyPIXView e)
        {
            // A null selection means nothing was chosen, so the type and the entries stay as they
            // are.
            if (e == null) return;

            _entity.TypeKeyPIX = e.TypeKeyPIX;

            // Switching type clears any typed text. For example, going from Phone to Mail shows
            // the key that was last saved, not the phone text just entered.
            SetTypeKey();

            LabelSeletecTypeKeyPIX.Text = e.TypeKeyPIXDetail;
            // The label colour follows the dashboard theme: light text on dark, dark text on
            // light.
            LabelSeletecTypeKeyPIX.TextColor = _belleno.Common.Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");

        }
    }
}
