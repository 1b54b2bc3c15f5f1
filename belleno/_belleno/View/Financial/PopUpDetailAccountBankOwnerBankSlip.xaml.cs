/*
 * Edits, in a popup, one bank account that receives bank slip payments, including its PIX key. The
 * constructor binds the passed record and calls SetTypeKey, so only the entry that matches the key
 * type is shown and prefilled. Picking a bank or a key type opens a child popup whose callback
 * writes back into the same record. On save, the visible entry's text becomes the key and the
 * record is validated. It is then sent to the API when mobile data is on, and handed to the caller
 * through the callback after this popup closes.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Financial;
using _belleno.Model.Global;
using _belleno.Service;
using _belleno.View.Global;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailAccountBankOwnerBankSlip : ViewBasePopUp
    {
        /// <summary>
        /// The record under edit. Child popup callbacks change it in place, and a successful online
        /// save replaces it with the object the API returns.
        /// </summary>
        protected AccountBankOwnerBankSlip _entity;
        /// <summary>
        /// Raised with the saved record after Back() closes this popup. It is not raised when
        /// validation or the API call fails.
        /// </summary>
        public EventHandler<AccountBankOwnerBankSlip> CallbackEventHandlerAccountBankOwnerBankSlip;

        public PopUpDetailAccountBankOwnerBankSlip(AccountBankOwnerBankSlip AccountBankOwnerBankSlip)
        {
            InitializeComponent();

            _entity = AccountBankOwnerBankSlip;

            // Must run after _entity is set, because it reads TypeKeyPIX and KeyPix to choose and
            // fill the entry.
            SetTypeKey();

            BindingContext = _entity;
            // Leaves a margin of 20 on each side, so a screen width of 400 gives a popup width of
            // 360.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 40;
        }

        async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The loading image works as a busy flag, so taps during a save are ignored until it
            // is hidden again.
            if (ImageLoading.IsVisible)
                return;
            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            //verifica qual é o tpo da key pix
            switch (_entity.TypeKeyPIX)
            {
                // KeyPix is taken from an entry only here, so text typed in an entry is lost
                // unless it is saved before the type changes.
                case ETypeKeyPIX.LegalEntity:
                   _entity.KeyPix = EntrySystemCNPJ.Text;
                    break;
                case ETypeKeyPIX.NaturalPerson:
                    _entity.KeyPix = EntrySystemCFP.Text;
                    break;
                case ETypeKeyPIX.Phone:
                    _entity.KeyPix = EntrySystemPhone.Text;
                    break;
                case ETypeKeyPIX.Mail:
                    _entity.KeyPix = EntrySystemEmail.Text;
                    break;
                case ETypeKeyPIX.Random:
                    _entity.KeyPix = EntrySystemRandom.Text; 
                    break;
                // Without stores an empty key. A type with no case here leaves KeyPix as it was
                // loaded.
                case ETypeKeyPIX.Without:
                    _entity.KeyPix = string.Empty; 
                    break;
            }
            
            //valida os campos
            AccountBankOwnerBankSlipFluentValidation entityFluentValidation = new AccountBankOwnerBankSlipFluentValidation();
            var validate = entityFluentValidation.Validate(_entity);

            if (validate.IsValid)
            {
                //Verifica se esta online
                if (Session.Dashboard.MobileDataOn)
                {
                    // With mobile data off, the API call is skipped and the record returns to the
                    // caller with its Sync and New flags unchanged.
                    ServiceAccountBankOwnerBankSlipkApi serviceAccountBankOwnerBankSlipkApi = new ServiceAccountBankOwnerBankSlipkApi();

                    // From here on _entity is the API's result, so the error check and every later
                    // step use that object.
                    _entity = await serviceAccountBankOwnerBankSlipkApi.PostPutAccountBankOwnerBankSlip(_entity);
                    if (_entity.Errors.Any())
                    {
                        await _messages.Show("Ocorreu um erro ao cadastrar / atualizar conta para recebimento. Tente novamente", true, ETypeAlert.Error);

                        LabelSave.IsVisible = true;
                        ImageLoading.IsVisible = false;
                        // Returns with the popup still open so the user can try again.
                        return;
                    }
                    else
                    {
                        // Clearing Sync and New marks the record as already stored on the server.
                        _entity.Sync = false;
                        _entity.New = false;
                    }
                }
                // For example, Name "Payments" and Bank "Central" give "Payments - Central".
                _entity.NameDetail = _entity.Name+" - "+_entity.Bank;
                // Closes this popup first, so the caller gets the record after the popup is gone.
                Back();
                CallbackEventHandlerAccountBankOwnerBankSlip?.Invoke(this, _entity);
            }
            else
            {
                // All validation messages are shown together and the popup stays open.
                await _messages.Show(validate.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error);
            }
            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        async void TapGestureRecognizerSelectBank_Tapped(object sender, EventArgs e)
        {
            // The picker receives the current BankId, and its callback writes the selection back
            // into this record.
            PopUpSelectBank popUpSelectBank = new PopUpSelectBank(_entity.BankId);
            popUpSelectBank.CallbackEventHandlerBankSelected += CallbackEventHandlerBankSelected;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUpSelectBank, true);
        }

        void CallbackEventHandlerBankSelected(object sender, Bank e)
        {
            // A null selection leaves the current bank and label unchanged.
            if (e == null)
                return;

            this._entity.BankId = e.BankId;
            this._entity.Bank = e.Name;
            LabelSeletecBank.Text = e.Name;
            LabelSeletecBank.TextColor = ColorsApp.LabelDefault;
        }

        async void TapGestureRecognizerTypeKeyPIX_Tapped(object sender, EventArgs e)
        {
            PopUpSelectTypeKeyPIX popUpSelectTypeKeyPIX = new PopUpSelectTypeKeyPIX(_entity.TypeKeyPIX);
            popUpSelectTypeKeyPIX.CallbackEventHandlerSelectedTypeKeyPIX += CallbackEventHandlerSelectedTypeKeyPIX;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUpSelectTypeKeyPIX, true);
        }

        void CallbackEventHandlerSelectedTypeKeyPIX(object sender, TypeKeyPIXView e)
        {
            if (e == null)
                return;

            this._entity.TypeKeyPIX = e.TypeKeyPIX;

            // Rebuilds the entries for the new type. All entries are cleared and the visible one
            // is refilled from the stored KeyPix, which discards text that was not saved.
            SetTypeKey();
            
            LabelSeletecTypeKeyPIX.Text = e.TypeKeyPIXDetail;
            LabelSeletecTypeKeyPIX.TextColor = ColorsApp.LabelDefault;
        }

        void SetTypeKey()
        {
            // Clearing first means that for Without, which has no case below, every entry ends
            // empty and keeps the visibility it already had.
            EntrySystemCNPJ.Text = string.Empty;
            EntrySystemCFP.Text = string.Empty;
            EntrySystemEmail.Text = string.Empty;
            EntrySystemPhone.Text = string.Empty;
            EntrySystemRandom.Text = string.Empty;

            //verifca se tem o tipo de chave pix e o apresenta na tela
            switch (_entity.TypeKeyPIX)
            {
                case ETypeKeyPIX.LegalEntity:
                    EntrySystemCNPJ.IsVisible = true;
                    EntrySystemCNPJ.Text = _entity.KeyPix;
                    EntrySystemCFP.IsVisible = false;
                    EntrySystemEmail.IsVisible = false;
                    EntrySystemPhone.IsVisible = false;
                    EntrySystemRandom.IsVisible = false;
                    break;
                case ETypeKeyPIX.NaturalPerson:
                    EntrySystemCNPJ.IsVisible = false;
                    EntrySystemCFP.IsVisible = true;
                    EntrySystemCFP.Text = _entity.KeyPix;
                    EntrySystemEmail.IsVisible = false;
                    EntrySystemPhone.IsVisible = false;
                    EntrySystemRandom.IsVisible = false;
                    break;
                case ETypeKeyPIX.Phone:
                    EntrySystemCNPJ.IsVisible = false;
                    EntrySystemCFP.IsVisible = false;
                    EntrySystemEmail.IsVisible = false;
                    EntrySystemPhone.IsVisible = true;
                    EntrySystemPhone.Text = _entity.KeyPix;
                    EntrySystemRandom.IsVisible = false;
                    break;
                case ETypeKeyPIX.Mail:
                    EntrySystemCNPJ.IsVisible = false;
                    EntrySystemCFP.IsVisible = false;
                    EntrySystemEmail.IsVisible = true;
                    EntrySystemEmail.Text = _entity.KeyPix;
                    EntrySystemPhone.IsVisible = false;
                    EntrySystemRandom.IsVisible = false;
                    break;
                case ETypeKeyPIX.Random:
                    EntrySystemCNPJ.IsVisible = false;
                    EntrySystemCFP.IsVisible = false;
                    EntrySystemEmail.IsVisible = false;
                    EntrySystemPhone.IsVisible = false;
                    EntrySystemRandom.IsVisible = true;
                    EntrySystemRandom.Text = _entity.KeyPix;
                    break;
            }
        }

    }


}
