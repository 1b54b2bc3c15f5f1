/*
 * A popup that lists scheduled visits and lets the user create or edit a schedule, start a sale
 * for a scheduled client, open map navigation, record a visit and filter by period. It switches
 * between a list mode and an edit form by toggling four stack layouts together
 * (StackLayoutScheduled, StackLayoutNewScheduledButton, StackLayoutNewScheduled, StackLayoutSave).
 * _entity is the record bound to the form and _list feeds LW. When opened with a client, saving
 * reloads through LoadSClient; otherwise it reloads through LoadS, which uses the session filters.
 * The caller learns the outcome through CallbackPopUpScheduledDetail: true when a sale has been
 * prepared, false when the popup is closed.
 */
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
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpScheduledDetail : ViewBasePopUp
    {
        /// <summary>
        /// Rows shown in LW; LoadS and LoadSClient replace this reference with a new collection, so
        /// LW.ItemsSource must be reassigned whenever it changes.
        /// </summary>
        ObservableCollection<ScheduledView> _list = new ObservableCollection<ScheduledView>();
        /// <summary>
        /// Record bound to the edit form. For a new schedule it is a fresh object; for an edit it
        /// is the tapped list row itself.
        /// </summary>
        ScheduledView _entity = new ScheduledView();
        ScheduledView _sl;
        /// <summary>
        /// True when the popup was opened for one client. This hides the header, skips the client
        /// picker and makes saving reload by client id.
        /// </summary>
        bool _originClient = false;
        Client _client;
        ServiceScheduledApi _serviceScheduledApi = new ServiceScheduledApi();
        /// <summary>
        /// Raised with true after a sale has been set up in Session.SaleCurrent, and with false
        /// when the popup is closed from list mode.
        /// </summary>
        public EventHandler<bool> CallbackPopUpScheduledDetail;
        /// <summary>
        /// The incoming list is copied into an observable collection for LW. Permissions and
        /// filters come from Session: the new-schedule button depends on AllowScheduled, and the
        /// salesman selector is enabled only for admins.
        /// </summary>
        public PopUpScheduledDetail(List<ScheduledView> obj, Client client = null)
        {

            InitializeComponent();
            LW.ItemTemplate = new DataTemplate(LoadDataTemplate);
            _originClient = client != null;
            _client = client;
            _list = obj.ToObservableCollection();
            LW.ItemsSource = _list;
            // Written as "=!", this assigns the negation, so the header shows only when no client
            // was passed.
            StackLayoutHeader.IsVisible =! _originClient;
            LabelQuantityScheduled.Text = string.Format("{0} agendamento(s)",_list.Count);
            LabelSearchLWEmpty.IsVisible =! _list.Any();
            ImageLoading.IsVisible = false;
            // The popup is sized 30 units narrower than the screen width recorded in the session.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
            StackLayoutNewScheduledButton.IsVisible = Session.ApplicationUser.AllowScheduled;
            // The period label starts from the session filter dates, so it matches whatever range
            // produced the incoming list.
            LabelPeriodScheduled.Text = $"{Session.FiltersView.StartDate.FormatDatePtBR(false, false)} à {Session.FiltersView.EndDate.FormatDatePtBR(false, false)}";

            StackLayoutSalesman.IsEnabled = Session.ApplicationUser.IsAdmin;

        }

        /// <summary>
        /// Returns to list mode without calling the save service; nothing is sent to the server.
        /// </summary>
        private async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            StackLayoutNewScheduledButton.IsVisible = true;
            StackLayoutNewScheduled.IsVisible = false;
            StackLayoutScheduled.IsVisible = true;
            StackLayoutSave.IsVisible = false;
        }

        /// <summary>
        /// While the form is open, close acts like cancel and keeps the popup up; only from list
        /// mode does it notify the caller and pop.
        /// </summary>
        private async void TapGestureRecognizerClose_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            if (StackLayoutSave.IsVisible)
            {
                StackLayoutNewScheduledButton.IsVisible = true;
                StackLayoutNewScheduled.IsVisible = false;
                StackLayoutScheduled.IsVisible = true;
                StackLayoutSave.IsVisible = false;
                return;
            }
            CallbackPopUpScheduledDetail?.Invoke(this, false);
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Builds a new sale for the row's client. Data is refreshed online first; if that fails
        /// the row spinner is cleared and nothing else changes. On success the popup stays open and
        /// the caller is told through the callback.
        /// </summary>
        private async void TapGestureRecognizerNewSale_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Each row label's BindingContext is its ScheduledView, which is how the tapped
            // schedule is found.
            var sl = (sender as Label).BindingContext;
            var id = sl as ScheduledView;
            // Row spinner; it is cleared here only on the failure path.
            id.IsVisibleLoading = true;

            var service = new ServiceApi();
            var successSync = await service.GetAllDataSaleOnline();

            if (!successSync)
            {
                await _messages.Show("Erro ao atualizar dados. Verifique sua conexão e tente novamente.", true, ETypeAlert.Warning);
                id.IsVisibleLoading = false;
                return;
            }

            Session.SaleCurrent = new Model.Commercial.Sale()
            {
                New = true,
                SaleItem = new List<SaleItem>(),
                Sync = true,
                CreatedAt = DateTime.Now,
                DateDelivery = DateTime.Now.Date
            };

            var _repositoryClient = new RepositoryClient();
            // The client is read from the local repository by the schedule's ClientId, after the
            // online refresh above.
            var client = _repositoryClient.GetById(id.ClientId);

            // Defaults are applied after SaleCurrent is replaced, so they land on the new sale;
            // client, number and type are set afterwards.
            Session.LoadDefaultValuesForSale();
            Session.SaleCurrent.ClientId = client.ClientId;
            Session.SaleCurrent.Client = client;
            // The next sale number follows the dashboard's last one, e.g. last sale 41 gives 42.
            Session.SaleCurrent.Number = Session.Dashboard.NumberLastSale + 1;
            
            // The sale type is matched by upper-casing its name and comparing it with "VENDA".
            var typeSale = Session.TypeSale.FirstOrDefault(ew => ew.Name.ToUpper() == "VENDA");
            Session.SaleCurrent.TypeSaleId = typeSale.TypeSaleId;
            Session.SaleCurrent.TypeSale = typeSale;

            CallbackPopUpScheduledDetail?.Invoke(this, true);
        }

        private async void TapGestureRecognizerNavigation_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var sl = (sender as Label).BindingContext;
            var id = sl as ScheduledView;
            try
            {
                // Opens a geo URI with the full address as the query; any exception, such as no
                // app able to handle it, is reported instead of being thrown.
                await Launcher.OpenAsync("geo://?q=" + id.AddressLong);
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível iniciar a navegação até o endereço.", true, ETypeAlert.Error);
            }
        }

        /// <summary>
        /// For a client-bound popup the form opens directly. Otherwise the client data is synced
        /// and PopUpSelectClient is shown; the chosen client comes back through
        /// CallbackEventHandlerPopUpSelectClient into NewScheduled.
        /// </summary>
        private async void TapGestureRecognizerNewScheduled_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            if (_originClient)
            {
                NewScheduled(_client);
                return;
            }
            ImageLoadingNewScheduled.IsVisible = true;
            LabelNewScheduled.IsVisible = false;
            await Task.Delay(500);

            // Both session filter dates are reset to now. LoadS uses these later, so after a save
            // the list shows the current day.
            Session.FiltersView.StartDate = DateTime.Now;
            Session.FiltersView.EndDate = DateTime.Now;
            var syncClient = await new ServiceClientApi().GetClient();
            Session.Dashboard.QuantityClients = new RepositoryClient().GetCount(true);

            LabelNewScheduled.IsVisible = true;
            ImageLoadingNewScheduled.IsVisible = false;
            var popUp = new PopUpSelectClient(true, false, "Selecione o cliente");
            popUp.CallbackEventHandlerPopUpSelectClient += CallbackEventHandlerPopUpSelectClient;
            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventHandlerPopUpSelectClient(object sender, Client e)
        {
            NewScheduled(e);
        }

        /// <summary>
        /// Switches to form mode and binds a new ScheduledView for the given client and the current
        /// user. The day label is reset to "SEGUNDA" and the end-date section is shown.
        /// </summary>
        void NewScheduled(Client e)
        {
            StackLayoutScheduled.IsVisible = false;
            StackLayoutNewScheduledButton.IsVisible = false;
            StackLayoutNewScheduled.IsVisible = true;
            StackLayoutSave.IsVisible = true;
            LabelSelectDayWeek.Text = "SEGUNDA";
            LabelSelectDayWeek.TextColor = ColorsApp.LabelDefault;
            StackLayoutDateEnd.IsVisible = true;

            _entity = new ScheduledView();
            _entity.New = true;
            _entity.ClientId = e.ClientId;
            _entity.Client = e.Name;
            _entity.AddressLong = e.AddressLong;
            _entity.ApplicationUserId = Session.ApplicationUser.ApplicationUserId;


            BindingContext = _entity;
            // The time picker takes the time of day from the DateScheduled value the new
            // ScheduledView already holds.
            TimePickerScheduled.Time = _entity.DateScheduled.TimeOfDay;
            LabelSelectSalesman.Text = Session.ApplicationUser.SalesmanName;
            LabelSelectSalesman.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
        }

        private async void TapGestureRecognizerEdit_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var sl = (sender as Label).BindingContext;
            var id = sl as ScheduledView;
            // _entity becomes the displayed row object itself, not a copy.
            _entity = id;
            EditNewScheduled();
        }

        void EditNewScheduled()
        {
            // Marks the bound record as an existing one before the form is shown.
            _entity.New = false;
            BindingContext = _entity;
            TimePickerScheduled.Time = _entity.DateScheduled.TimeOfDay;
            LabelSelectSalesman.Text = _entity.Salesman;
            LabelSelectSalesman.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
            var day = new Day().DayModel;

            // Selects the day whose Number equals ScheduledDayFix; if none matches, FirstOrDefault
            // passes null to SetDay.
            SetDay(day.FirstOrDefault(ew => ew.Number == _entity.ScheduledDayFix));
            // Only the enum value is supplied here; SetTypeScheduled uses it to set the labels and
            // which sections are visible.
            SetTypeScheduled(new TypeScheduledView() { TypeScheduled = _entity.TypeScheduled  });
            StackLayoutScheduled.IsVisible = false;
            StackLayoutNewScheduledButton.IsVisible = false;
            StackLayoutNewScheduled.IsVisible = true;
            StackLayoutSave.IsVisible = true;
        }

        private async void TapGestureRecognizerVisited_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var sl = (sender as Label).BindingContext;
            var id = sl as ScheduledView;

            // The second row spinner covers only the push of PopUpScheduledVisited; it is cleared
            // once the push completes, not when that popup closes.
            id.IsVisibleLoading2 = true;
            var popUp = new PopUpScheduledVisited(id);
            popUp.CallbackEventPopUpScheduledVisited += CallbackEventPopUpScheduledVisited;
            await PopupNavigation.Instance.PushAsync(popUp);
            id.IsVisibleLoading2 = false;
        }

        /// <summary>
        /// After a visit is recorded, the list is reloaded through LoadS with the session filters.
        /// </summary>
        private async void CallbackEventPopUpScheduledVisited(object sender, ScheduledView e)
        {
            await LoadS();
        }

        private async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var popUp = new PopUpFilter(ETypeFilter.Scheduled);
            popUp.CallbackEventArgsFilterGlobal += CallbackEventArgsFilterGlobal;
            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private async void CallbackEventArgsFilterGlobal(object sender, EventArgs e)
        {
            // ImageLoading doubles as a busy flag: if a load is already showing its spinner, the
            // callback returns without starting another.
            await _animation.AnimateAsync(sender);
            if (ImageLoading.IsVisible)
            {
                return;
            }

            ImageLoading.IsVisible = true;
            LabelSearchLWEmpty.IsVisible = false;
            Calendar.IsVisible = false;
            LabelPeriodScheduled.Text = $"{ Session.FiltersView.StartDate.FormatDatePtBR(false, false) } à { Session.FiltersView.EndDate.FormatDatePtBR(false, false)}";
            await LoadS();
        }

        /// <summary>
        /// Fetches page 1 of up to 100 schedules of every status, ordered by DateScheduled
        /// ascending, for the session date range and user. The 500 ms delay runs before the request
        /// while the spinner is visible.
        /// </summary>
        async Task LoadS()
        {
            await Task.Delay(500);
            var data = await _serviceScheduledApi.GetList(1, Session.FiltersView.StartDate, Session.FiltersView.EndDate, Session.FiltersView.ApplicationUserId, "", EStatusScheduled.All, "DateScheduled", "ASC", 100);
            if (data.Errors.Any())
            {
                await _messages.Show(string.Join(" ", data.Errors.ToArray()), true, ETypeAlert.Error);
                // On error the previous list is left as it is, while the calendar and spinner are
                // restored so a later filter callback is not blocked by the spinner check above.
                Calendar.IsVisible = true;
                ImageLoading.IsVisible = false;
                return;
            }
            // The old collection is cleared and then replaced. Setting ItemsSource to null before
            // reassigning it makes LW bind to the new instance.
            _list.Clear();
            _list = data.Data.Data.ToObservableCollection();
            LabelQuantityScheduled.Text = string.Format("{0} agendamento(s)", _list.Count);

            LW.ItemsSource = null;
            LW.ItemsSource = _list;
            LabelSearchLWEmpty.IsVisible = !_list.Any();
            Calendar.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        /// <summary>
        /// Same reload as LoadS, but by the bound client's id. It does not update the quantity
        /// label or the calendar visibility.
        /// </summary>
        async Task LoadSClient()
        {
            await Task.Delay(500);
            var data = await _serviceScheduledApi.GetByClientId(_client.ClientId);
            if (data.Errors.Any())
            {
                await _messages.Show(string.Join(" ", data.Errors.ToArray()), true, ETypeAlert.Error);
                return;
            }
            _list.Clear();
            _list = data.Data.ToObservableCollection();
   
            LW.ItemsSource = null;
            LW.ItemsSource = _list;
            LabelSearchLWEmpty.IsVisible = !_list.Any();
            ImageLoading.IsVisible = false;
        }

        /// <summary>
        /// Validates and sends _entity, then reloads the list for the popup's origin and returns to
        /// list mode. The spinner replaces the save label during the work.
        /// </summary>
        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            ImageLoadingCreate.IsVisible = true;
            LabelSave.IsVisible = false;
            await Task.Delay(500);
            // Keeps the date part of DateScheduled and takes the hour and minute from the picker,
            // with seconds set to 0, e.g. a picker at 14:30 gives 14:30:00 on the same day.
            _entity.DateScheduled = new DateTime(_entity.DateScheduled.Year, _entity.DateScheduled.Month, _entity.DateScheduled.Day, TimePickerScheduled.Time.Hours, TimePickerScheduled.Time.Minutes, 0);
            // The end date is null whenever its picker is hidden.
            _entity.DateScheduledEnd = DatePickerEnd.IsVisible == false ? null : (DateTime?)DatePickerEnd.Date;

            var v = new ScheduledFluentValidation();
            var result = v.Validate(_entity);
            if (result.IsValid)
            {
                // For recurring types the chosen date must fall on ScheduledDayFix. DayOfWeek
                // counts Sunday as 0, so with ScheduledDayFix 1 (Monday) a date falling on a
                // Tuesday (2) is rejected. One-time schedules skip this check.
                if ((int)_entity.DateScheduled.DayOfWeek != _entity.ScheduledDayFix && _entity.TypeScheduled != ETypeScheduled.One)
                {
                    await _messages.Show($"Escolha no calendário um dia que seja {_entity.ScheduledDayFix.GetNameDay().ToLower()}", true, ETypeAlert.Error);
                    LabelSave.IsVisible = true;
                    ImageLoadingCreate.IsVisible = false;
                    return;
                }

                var data = await _serviceScheduledApi.PostPutSaleOnline(_entity);
                if (data.Errors.Any())
                {
                    await _messages.Show(string.Join(" ", data.Errors.ToArray()), true, ETypeAlert.Error);
                    LabelSave.IsVisible = true;
                    ImageLoadingCreate.IsVisible = false;
                    return;
                }

                // Reloading by origin keeps the list limited to the client when the popup was
                // opened for one.
                if (_originClient)
                {
                    await LoadSClient();
                }
                else
                {
                    await LoadS();
                }

                StackLayoutNewScheduledButton.IsVisible = true;
                StackLayoutNewScheduled.IsVisible = false;
                StackLayoutScheduled.IsVisible = true;
                StackLayoutSave.IsVisible = false;
            }
            else
            {
                // Validation errors are shown all at once, and the form stays open for correction.
                await _messages.Show(result.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error);
            }

            // Reached after both a save and a validation failure, but not after the early returns
            // above. It flags the dashboard for refresh.
            Session.Dashboard.UpdateDashboard = true;
            LabelSave.IsVisible = true;
            ImageLoadingCreate.IsVisible = false;
        }


        /// <summary>
        /// The picker is opened with the current type preselected; the choice returns through
        /// CallbackEventSelectTypeScheduled.
        /// </summary>
        private async void TapGestureRecognizerTypeScheduled_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var popUp = new PopUpSelectTypeScheduled(_entity.TypeScheduled);
            popUp.CallbackEventHandlerSelectedTypeScheduled += CallbackEventSelectTypeScheduled;
            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventSelectTypeScheduled(object sender, TypeScheduledView e)
        {
            SetTypeScheduled(e);
        }

        /// <summary>
        /// Stores the type on _entity and adjusts the form. Week, Biweekly, Month and unknown
        /// values show the day-of-week and end-date sections. One shows DatePicker and hides the
        /// end date, so saving then stores a null end date.
        /// </summary>
        void SetTypeScheduled(TypeScheduledView e)
        {
            _entity.TypeScheduled = e.TypeScheduled;
            LabelSelectTypeScheduled.Text = e.TypeScheduledDescription;
            LabelSelectTypeScheduled.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
            switch (e.TypeScheduled)
            {
                case ETypeScheduled.Week:
                    // The prompt is built from the current day label, e.g. "SEGUNDA" becomes
                    // "Iniciar em qual segunda".
                    LabelDarHourWeek.Text = $"Iniciar em qual { LabelSelectDayWeek.Text.ToLower() }";
                    StackLayoutDateEnd.IsVisible = true;
                    StackLayoutDayWeek.IsVisible = true;
                    break;
                case ETypeScheduled.Biweekly:
                    LabelDarHourWeek.Text = $"Iniciar em qual { LabelSelectDayWeek.Text.ToLower() }";
                    StackLayoutDateEnd.IsVisible = true;
                    StackLayoutDayWeek.IsVisible = true;
                    break;
                case ETypeScheduled.Month:
                    LabelDarHourWeek.Text = $"Iniciar em qual { LabelSelectDayWeek.Text.ToLower()}";
                    StackLayoutDateEnd.IsVisible = true;
                    StackLayoutDayWeek.IsVisible = true;
                    break;
                case ETypeScheduled.One:
                    DatePicker.IsVisible = true;
                    StackLayoutDateEnd.IsVisible = false;
                    LabelDarHourWeek.Text = "Dia e hora";
                    StackLayoutDayWeek.IsVisible = false;
                    break;
                default:
                    LabelDarHourWeek.Text = "Iniciar em";
                    StackLayoutDateEnd.IsVisible = true;
                    StackLayoutDayWeek.IsVisible = true;
                    break;
            }
        }
    }
}
