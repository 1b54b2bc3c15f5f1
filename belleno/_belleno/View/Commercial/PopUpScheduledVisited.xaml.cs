/*
 * Shows a popup where the user picks the outcome of a scheduled visit and saves it. Status fills
 * the list with five status rows and preselects Visited on the shared _entity. Tapping a row
 * copies that row's status onto _entity and leaves only that row marked active. Save stamps the
 * current time and sends _entity through PutVisited. On success it closes the popup and then
 * raises CallbackEventPopUpScheduledVisited with the same _entity; on error it shows the messages
 * and stays open.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial.Resume;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpScheduledVisited : ViewBasePopUp
    {
        /// <summary>
        /// Raised only after a successful save, and it carries the edited _entity itself rather
        /// than a copy.
        /// </summary>
        public EventHandler<ScheduledView> CallbackEventPopUpScheduledVisited;
        ObservableCollection<ScheduledView> _listStatus;

        ServiceScheduledApi _serviceScheduledApi = new ServiceScheduledApi(null);

        ScheduledView _entity;

        public PopUpScheduledVisited(ScheduledView obj)
        {
            InitializeComponent();

            // Keeps a 40-unit total margin inside the screen width.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 40;

            _entity = obj;

            // Runs before BindingContext is set, so the bindings already see the preselected
            // Visited status.
            Status();

            BindingContext = _entity;
        }

        private void Status()
        {
            // Visited starts active, and _entity takes it until another row is tapped.
            _entity.StatusScheduled = EStatusScheduled.Visited;
            var list = new System.Collections.Generic.List<ScheduledView>()
            {
                new ScheduledView { StatusScheduled = EStatusScheduled.Visited, IsActive = true },
                new ScheduledView { StatusScheduled = EStatusScheduled.NoVisited },
                new ScheduledView { StatusScheduled = EStatusScheduled.NotReceived },
                new ScheduledView { StatusScheduled = EStatusScheduled.WasNot },
                new ScheduledView { StatusScheduled = EStatusScheduled.RetunrOtherDay },
            };

            _listStatus = list.ToObservableCollection();

            LW.ItemsSource = _listStatus;
        }

        async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PopAsync(true);
        }

        async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The visible spinner doubles as a busy flag, so a second tap while a request is in
            // flight returns early.
            if (ImageLoadingCreate.IsVisible)
                return;

            _entity.DateVisited = DateTime.Now;

            ImageLoadingCreate.IsVisible = true;
            LabelSave.IsVisible = false;

            var resultService = await _serviceScheduledApi.PutVisited(_entity);

            if (resultService.Errors.Any())
                await _messages.Show(resultService.Errors.Select(ew => ew).ToList(), true, ETypeAlert.Error, 1);
            else
            {
                await PopupNavigation.Instance.PopAsync(true);
                CallbackEventPopUpScheduledVisited?.Invoke(this, _entity);
            }

            // Set after both failure and success, so the dashboard refreshes either way.
            Session.Dashboard.UpdateDashboard = true;

            LabelSave.IsVisible = true;
            ImageLoadingCreate.IsVisible = false;
        }

        void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (e.Item as ScheduledView);

            _entity.StatusScheduled = item.StatusScheduled;

            _listStatus.ForEach(ew => ew.IsActive = false);

            // Each status appears once in the list, so this finds the tapped row.
            _listStatus.FirstOrDefault(ew => ew.StatusScheduled == item.StatusScheduled).IsActive = true;

            (sender as ListView).SelectedItem = null;

            // Clearing and reassigning ItemsSource rebuilds the rows from the updated IsActive
            // values.
            LW.ItemsSource = null;
            LW.ItemsSource = _listStatus;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }
    }
}
