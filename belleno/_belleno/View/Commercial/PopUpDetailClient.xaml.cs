/*
 * Lets the user create or edit a client and save it to the server and the local repository. The
 * constructor picks the entity to bind: a fresh one for a new client, or the repository copy for
 * an existing one. It then sets the checkboxes and section visibility from that entity and from
 * session flags. Postal-code and CNPJ lookups, plus the state, salesman and email popups, all
 * write into the shared _entity through their callbacks. Save copies the remaining UI values in,
 * validates, posts to the API when mobile data is on, stores locally, raises
 * CallbackEventClientSave and closes.
 */
using FluentValidation.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Commercial;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Financial;
using _belleno.Model.Global;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Financial;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailClient : ViewBasePopUp
    {
        /// <summary>
        /// Raised once per successful save with the entity as stored, just before the popup closes.
        /// The save handler invokes it directly, so the opener subscribes before the user can save.
        /// </summary>
        public event EventHandler<Model.Commercial.Client> CallbackEventClientSave;

        private readonly RepositoryClient _repository = new RepositoryClient();
        /// <summary>
        /// The single entity that bindings, callbacks and save all read and write. For an existing
        /// client the constructor replaces it with the repository copy, and an online save replaces
        /// it again with the API's response.
        /// </summary>
        protected Model.Commercial.Client _entity;

        private readonly ServiceClientApi _serviceClientApi = new ServiceClientApi();

        /// <summary>
        /// Copied onto the entity at save. It starts true, is loaded from the stored entity for
        /// existing clients, and is set back to true by the manual-entry tap.
        /// </summary>
        bool _manualPostalCode = true;
        
        public PopUpDetailClient(Model.Commercial.Client Client)
        {       
            InitializeComponent();

            _entity = Client;

            // New clients start with no salesman assigned and show the same label that an
            // unassigned existing client shows.
            if (_entity.New)
            {
                _entity.ApplicationUserId = null;
                _entity.SalesmanName = "Atendido por todos";
            }
            else
            {
                // Existing clients are reloaded by id, so the caller's instance is not the one
                // bound or edited here.
                _entity = _repository.GetById(Client.ClientId);
                // A null ApplicationUserId means no salesman is assigned; otherwise the label
                // comes from SalesmanNameClient.
                _entity.SalesmanName = _entity.ApplicationUserId == null ? "Atendido por todos" : _entity.SalesmanNameClient;
                _manualPostalCode = _entity.ManualPostalCode;
            }

            // The binding is set only after _entity is final, so XAML bindings see the reloaded
            // copy rather than the passed one.
            BindingContext = _entity;

            CheckBoxAllowPendency.IsChecked = _entity.AllowSaleWithPendency;
            CheckBoxAllowSendPaymentNotification.IsChecked = _entity.AllowSendPaymentNotification;
            CheckBoxTaxpayeExemptFromStateRegistration.IsChecked = _entity.TaxpayeExemptFromStateRegistration;

            // Checking CheckBoxNP goes through CheckBox_CheckedChanged to the natural-person
            // layout; for other types SetupTypeClient is called directly.
            if (_entity.ClientType == EClientType.NaturalPerson)
                CheckBoxNP.IsChecked = true;
            else
                SetupTypeClient(_entity.ClientType);

            // Keeps the popup 30 units narrower than the screen; for example, a 390-wide screen
            // gives a 360-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;

            // The payment-notification option is editable only by non-salesman users, and shown
            // only when notifications are enabled. Both settings also require the company not to
            // use LooseBankSlip.
            StackLayoutCheckBoxAllowSendPaymentNotification.IsEnabled = !Session.ApplicationUser.IsSalesman && !Session.Company.LooseBankSlip;
            StackLayoutCheckBoxAllowSendPaymentNotification.IsVisible = Session.Company.EnablePaymentNotification && !Session.Company.LooseBankSlip;
            StackLayoutSalesman.IsVisible = !Session.Company.LooseBankSlip;
        }

        /// <summary>
        /// An async void that callers do not await, so they continue at its first await. The
        /// spinner replaces the icon while the lookup runs. A valid postal code fills the address
        /// and locks the state label. An invalid one clears the address and unlocks the state so it
        /// can be picked by hand.
        /// </summary>
        async void FindPostalCode(string postalCode)
        {
            ImageLoadingPostalCode.IsVisible = true;
            ImagePostalCode.IsVisible = false;

            var resCep = await _serviceClientApi.FindPostalCode(postalCode);

            if (resCep.PostalCodeIsValid)
            {
                _entity.PostalCode      = postalCode;
                // Street and neighborhood are stored upper-cased, while city and state names are
                // kept exactly as the lookup returned them.
                _entity.Street          = resCep.Street.ToUpperCase();
                _entity.Neighborhood    = resCep.Neighborhood.ToUpperCase();
                _entity.CityName        = resCep.City;
                _entity.CityCode        = resCep.CityCode;
                _entity.StateCode       = resCep.StateCode;
                _entity.State           = resCep.State;
                _entity.StateInitials   = resCep.StateInitials;
                LabelSelectState.Text   = _entity.StateDetails;
                LabelSelectState.IsEnabled  = false;
            }
            else
            {
                // On failure the typed postal code is left in place, but Complement is cleared
                // along with the street, the neighborhood and the city name.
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

        /// <summary>
        /// Runs the three 250 ms scale animations together. Legal entity shows the PJ and contact
        /// sections; any other value is treated as a natural person. Afterward the chosen type is
        /// recorded on the entity.
        /// </summary>
        async void SetupTypeClient(EClientType clientType)
        {
            if (clientType == EClientType.LegalEntity)
            {
                await Task.WhenAll(new Task[] {
                        StackLayoutPF.ScaleTo(0.0, 250, Easing.CubicIn),
                        StackLayoutPJ.ScaleTo(1, 250, Easing.CubicOut),
                        StackLayoutContact.ScaleTo(1, 250, Easing.CubicOut)
                });

                // Visibility is switched only after the animations finish, so a section shrinks
                // fully before it leaves the layout.
                StackLayoutPF.IsVisible = false;
                StackLayoutPJ.IsVisible = true;
                StackLayoutContact.IsVisible = true;

                _entity.ClientType = EClientType.LegalEntity;
            }
            else
            {
                await Task.WhenAll(new Task[] {
                        StackLayoutPF.ScaleTo(1, 250, Easing.CubicOut),
                        StackLayoutPJ.ScaleTo(0.0, 250, Easing.CubicIn),
                        StackLayoutContact.ScaleTo(0.0, 250, Easing.CubicOut)
                });

                StackLayoutPF.IsVisible = true;
                StackLayoutPJ.IsVisible = false;
                StackLayoutContact.IsVisible = false;

                _entity.ClientType = EClientType.NaturalPerson;
            }
        }

        /// <summary>
        /// Saves the client. It copies UI-only values onto the entity, validates, sends to the API
        /// when mobile data is on, and then stores locally, notifies and closes. The loading image
        /// is restored on every path that gets past the busy check.
        /// </summary>
        async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The visible loading image doubles as a busy flag, so taps made while a save is
            // running are ignored.
            if (ImageLoading.IsVisible)
                return;

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            try
            {
                // These values are not kept on the entity by the change handlers, so they are
                // written here before validation sees the entity.
                _entity.ManualPostalCode = _manualPostalCode;
                _entity.CityName = EntryCity.Text;
                // The type is re-read from the checkbox instead of trusting the ClientType that
                // SetupTypeClient set.
                _entity.ClientType = (CheckBoxNP.IsChecked == true) ? EClientType.NaturalPerson : EClientType.LegalEntity;
                // Document takes the CPF for natural persons and the CNPJ for legal entities. An
                // empty result becomes null, so a blank CPF is stored as null rather than "".
                _entity.Document = (_entity.ClientType == EClientType.NaturalPerson) ? _entity.CPF : _entity.CNPJ;
                _entity.Document = string.IsNullOrEmpty(_entity.Document) ? null : _entity.Document;
                // An empty street number is saved as "S/N".
                _entity.Number = string.IsNullOrEmpty(_entity.Number) ? "S/N" : _entity.Number;
                // A birth date is kept only for non-legal entities with text in the field.
                // Otherwise it is set to null, which clears any earlier value.
                _entity.BirthDate = (string.IsNullOrEmpty(EntrySystemBirthDate.Text) == false && _entity.ClientType != EClientType.LegalEntity) ? EntrySystemBirthDate.Text.ToDate() : (DateTime?)null;

                var fluentValidation = new ClientFluentValidation();
                ValidationResult fluentResult = fluentValidation.Validate(_entity);

                if (fluentResult.IsValid == false)
                {
                    // All validation messages are shown together, and the popup stays open for
                    // correction.
                    await _messages.Show(fluentResult.Errors.Select(ew => { return ew.ErrorMessage; }).ToList(), true, ETypeAlert.Error, 1, false);
                }
                else
                {
                    _entity.UpdatedAt = DateTime.Now;

                    // When mobile data is on, the server copy replaces _entity, and a failure
                    // shows a message and stores nothing. When it is off, the entity is stored
                    // locally only, with Sync and New left as they were.
                    if (Session.Dashboard.MobileDataOn)
                    {
                        _entity = await _serviceClientApi.PostPutClient(_entity);
                        if (_entity.Errors.Any())
                            await _messages.Show("Ocorreu um erro ao cadastrar / atualizar o cliente. Tente novamente", true, ETypeAlert.Error, 1, true);
                        else
                        {
                            // Once the server has accepted the client, Sync and New are cleared
                            // before the local store.
                            _entity.Sync = false;
                            _entity.New = false;
                        }
                    }

                    // On the offline path this tests the Errors of the entity as edited, since no
                    // API call has replaced it.
                    if (_entity.Errors.Any() == false)
                    {
                        _repository.AddOrUpdate(_entity, false);
                        // The dashboard count is reread from the repository so that it includes a
                        // newly added client.
                        Session.Dashboard.QuantityClients = _repository.GetCount();
                        CallbackEventClientSave(this, _entity);
                        Back();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the steps above ends here. The popup stays open, and the
                // loading image is restored below.
                await _messages.Show("Erro ao tentar salva o cliente. Tente novamente", true, ETypeAlert.Error, 1, false);
            }

            ImageLoading.IsVisible = false;
            LabelSave.IsVisible = true;
        }

        void EntryPostalCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Automatic lookup runs only for new clients, once the text reaches exactly 9
            // characters; existing clients use the lookup tap instead.
            if (e.NewTextValue.Length == 9 && _entity.New)
                FindPostalCode(e.NewTextValue);
        }

        void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // A checked box means natural person, and an unchecked one means legal entity.
            SetupTypeClient(e.Value == true ? EClientType.NaturalPerson : EClientType.LegalEntity);
        }

        void CheckBoxAllowPendency_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            _entity.AllowSaleWithPendency = e.Value;
        }

        void CheckBoxTaxpayeExemptFromStateRegistration_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            _entity.TaxpayeExemptFromStateRegistration = e.Value;
        }

        protected override void OnDisappearing()
        {
            // Refreshing the count here also covers closing without saving.
            Session.Dashboard.QuantityClients = _repository.GetCount();

            base.OnDisappearing();
        }

        async void TapGestureRecognizerPostalCode_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Uses the same 9-character rule as the automatic lookup, but applies to existing
            // clients too.
            if (string.IsNullOrEmpty(EntryPostalCode.Text) == false && EntryPostalCode.Text.Length == 9)
                FindPostalCode(EntryPostalCode.Text);
            else
                await _messages.Show("Verifique o CEP e tente novamente", true, ETypeAlert.Warning, 1, false);
        }

        /// <summary>
        /// Unlocks city and state for manual entry. The flag reaches the entity only at save.
        /// </summary>
        void TapGestureRecognizerPostalCodeManual_Tapped(object sender, EventArgs e)
        {
            EntryCity.IsEnabled             = true;
            LabelSelectState.IsEnabled      = true;
            _manualPostalCode               = true;
        }

        async void TapGestureRecognizerSelectState_Tapped(object sender, EventArgs e)
        {
            PopUpSelectState popUp = new PopUpSelectState(false);

            popUp.CallbackEventState += CallbackEventState;

            await PopupNavigation.Instance.PushAsync(popUp, true);
        }

        void CallbackEventState(object sender, Model.Global.StateModel e)
        {
            // The label is set twice. The later assignment wins, giving "initials - NAME" with the
            // name upper-cased, and the color is reset from its placeholder.
            LabelSelectState.Text       = $"{e.Initials} - {e.Name}"; 
            _entity.State               = e.Name;
            _entity.StateInitials       = e.Initials;
            _entity.StateCode           = e.Code;
            LabelSelectState.Text       = $"{e.Initials} - {e.Name.ToUpperCase()}";
            LabelSelectState.TextColor  = ColorsApp.LabelDefault;
        }

        async void TapGestureRecognizerSalesmanTapped(object sender, EventArgs e)
        {
            PopUpSelectSalesman popUp = new PopUpSelectSalesman(true, Session.ApplicationUser.IsSalesman);

            popUp.CallbackEventSalesmanSelected += CallbackEventSalesmanSelected;

            await PopupNavigation.Instance.PushAsync(popUp, true);
        }

        void CallbackEventSalesmanSelected(object sender, Salesman e)
        {
            // A selection that is not a salesman clears the assignment to null, while a salesman
            // selection stores that user's id.
            _entity.ApplicationUserId    = !e.IsSalesman ? (Guid?)null : e.ApplicationUserId;
            LabelSelectSalesman.Text      = e.SalesmanName;
            LabelSelectSalesman.TextColor = ColorsApp.LabelDefault;
        }

        void TapGestureRecognizerTypeClient_Tapped(object sender, EventArgs e)
        {
            // Tapping the label only toggles the checkbox; its CheckedChanged handler does the
            // actual work.
            CheckBoxNP.IsChecked = !CheckBoxNP.IsChecked;
        }

        void TapGestureRecognizerPendency_Tapped(object sender, EventArgs e)
        {
            CheckBoxAllowPendency.IsChecked = !CheckBoxAllowPendency.IsChecked;
        }

        void TapGestureRecognizerTaxpayeExemptFromStateRegistration_Tapped(object sender, EventArgs e)
        {
            CheckBoxTaxpayeExemptFromStateRegistration.IsChecked = !CheckBoxTaxpayeExemptFromStateRegistration.IsChecked;
        }

        void TapGestureRecognizerActive_Tapped(object sender, EventArgs e)
        {
            // Toggles the entity directly, with no checkbox involved.
            _entity.Active = !_entity.Active;
        }

        /// <summary>
        /// Looks up company data by CNPJ, requiring exactly 18 characters. The spinner shows before
        /// the length check and is restored on every path. A lookup that returns an invalid client
        /// changes nothing.
        /// </summary>
        async void TapGestureRecognizerCNPJ_Tapped(object sender, EventArgs e)
        {
            ImageLoadingCNPJ.IsVisible = true;
            ImageCNPJ.IsVisible = false;

            if (string.IsNullOrEmpty(EntryCNPJ.Text) == false && EntryCNPJ.Text.Length == 18)
            {
                Model.Commercial.Client client = await _serviceClientApi.FindCNPJ(EntryCNPJ.Text);

                if (client.IsValid)
                {
                    var stateModel = new StateView();
                    List<StateModel> estados = stateModel.StateModel;

                    // The lookup's state initials are matched against the local state list to get
                    // the display name.
                    StateModel estado = estados
                        .FirstOrDefault(ew => ew.Initials == client.State);

                    _entity.Name            = client.Name;
                    _entity.NameFantasy     = client.NameFantasy;
                    _entity.StateRegistration = client.StateRegistration;
                    _entity.Street          = client.Street;
                    _entity.Number          = client.Number;
                    _entity.Neighborhood    = client.Neighborhood;
                    _entity.PostalCode      = client.PostalCode;
                    _entity.CityName        = client.CityName;
                    _entity.CityCode        = client.CityCode;
                    // State name and initials come from the local list, while the state code comes
                    // from the lookup result.
                    _entity.State           = estado.Name;
                    _entity.StateInitials   = estado.Initials;
                    _entity.StateCode       = client.StateCode;
                    // The phone is left-padded with zeros to 10 digits and the cell phone to 11,
                    // so "12345678" becomes "0012345678". Longer values are left unchanged; a phone the
                    // lookup lacks stays empty.
                    _entity.PhoneNumber     = client.PhoneNumber?.PadLeft(10, '0');
                    _entity.CellPhone        = client.CellPhone?.PadLeft(11, '0');
                    _entity.Email           = client.Email;
                    _entity.Site            = client.Site;
                    _entity.Contact         = client.Contact;
                    // The state is locked because the CNPJ lookup supplied it, as after a
                    // successful postal-code lookup.
                    LabelSelectState.IsEnabled  = false;
                    LabelSelectState.Text   = estado.Initials + " - " + estado.Name;
                }
            }
            else
                await _messages.Show("Verifique o CNPJ e tente novamente", true, ETypeAlert.Warning, 1, false);

            ImageCNPJ.IsVisible = true;
            ImageLoadingCNPJ.IsVisible = false;
        }

        async void TapGestureRecognizerEmails_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The email popup receives the live entity. Its callback copies the six email settings
            // back.
            PopUpDetailClientEmails popUp = new PopUpDetailClientEmails(_entity);

            popUp.CallbackEventClientEmails += CallbackEventClientEmails;

            await PopupNavigation.Instance.PushAsync(popUp, true);
        }

        void CallbackEventClientEmails(object sender, Model.Commercial.Client e)
        {
            _entity.SendMailBankSlip = e.SendMailBankSlip;
            _entity.EmailBankSlip = e.EmailBankSlip;
            _entity.SendMailFiscalInvoice = e.SendMailFiscalInvoice;
            _entity.EmailFiscalInvoice = e.EmailFiscalInvoice;
            _entity.SendMailSales = e.SendMailSales;
            _entity.EmailSales = e.EmailSales;
        }

        void TapGestureRecognizerCheckBoxAllowSendPaymentNotification_Tapped(object sender, EventArgs e)
        {
            CheckBoxAllowSendPaymentNotification.IsChecked = !CheckBoxAllowSendPaymentNotification.IsChecked;
        }

        void CheckBoxAllowSendPaymentNotification_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            _entity.AllowSendPaymentNotification = e.Value;
        }

        /// <summary>
        /// Fetches the client's receivables from the server and opens the pendency popup. The
        /// loading image is the busy flag, a fixed 250 ms pause comes before the call, and server
        /// errors are joined with spaces into one warning.
        /// </summary>
        async void TapGestureRecognizerAccountReceivablePendency_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (ImageLoadingPendency.IsVisible)
                return;

            ImageLoadingPendency.IsVisible = true;
            ImagePendency.IsVisible = false;

            var serviceAccountsReceivableApi = new ServiceAccountsReceivableApi();
            await Task.Delay(250);

            var res = await serviceAccountsReceivableApi.GetListDetailByClientId(_entity.ClientId);
            if (res.Errors.Any())
                await _messages.Show(string.Join(" ", res.Errors.Select(ew => { return ew; }).ToArray()), true, ETypeAlert.Warning, 1, false);
            else
            {
                // The popup also receives the client's current HasPendency value.
                await PopupNavigation.Instance.PushAsync(new PopUpAccountsReceivableReleasePendency(res, _entity.HasPendency), true);
            }

            ImageLoadingPendency.IsVisible = false;
            ImagePendency.IsVisible = true;
        }

        /// <summary>
        /// Fetches the client's scheduled items and opens their detail popup. It uses the same busy
        /// guard and error handling as the pendency tap.
        /// </summary>
        async void TapGestureRecognizersScheduled_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (ImageLoadingScheduled.IsVisible)
                return;

            ImageLoadingScheduled.IsVisible = true;
            ImageScheduled.IsVisible = false;

            var serviceScheduled = new ServiceScheduledApi();

            SyncView<List<ScheduledView>> syncViewScheduled = await serviceScheduled.GetByClientId(_entity.ClientId);

            if (syncViewScheduled.Errors.Any())
                await _messages.Show(string.Join(" ", syncViewScheduled.Errors.Select(ew => { return ew; }).ToArray()), true, ETypeAlert.Warning, 1, false);
            else
            {
                PopUpScheduledDetail popUpScheduledDetail = new PopUpScheduledDetail(syncViewScheduled.Data, _entity);
                // The detail popup reports back whether a sale should be started for this client.
                popUpScheduledDetail.CallbackPopUpScheduledDetail += CallbackPopUpScheduledDetail;

                await PopupNavigation.Instance.PushAsync(popUpScheduledDetail, true);
            }

            ImageLoadingScheduled.IsVisible = false;
            ImageScheduled.IsVisible = true;
        }

        /// <summary>
        /// On true, the main page is replaced to open a new sale for this client. On false, nothing
        /// happens and this popup stays open.
        /// </summary>
        async void CallbackPopUpScheduledDetail(object sender, bool e)
        {
            if (e)
            {
                // Session.SaleCurrent was already prepared by the scheduled popup (defaults,
                // number, type "VENDA" and this client), so it is kept as it is.

                Application.Current.MainPage = new MainPage(EDirectTo.NewSaleClientSelected);
                // Runs after the main page is replaced and closes every popup on the stack,
                // including this one.
                await PopupNavigation.Instance.PopAllAsync(true);
            }
        }
    }
}
