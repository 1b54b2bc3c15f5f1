/*
 * Shows the stored alert and warning log as a list, newest first, and lets the user open an entry
 * in a detail popup or mark every entry as read. The constructor and each popup callback call
 * Load, which rebuilds the list and the controls that depend on it. Marking everything as read
 * saves the change and then closes this modal page.
 */
using _belleno.Common;
using _belleno.Model.Global;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Rg.Plugins.Popup.Services;
using System;

namespace _belleno.View.Administration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Warning : ViewBase
    {
        public Warning()
        {
            InitializeComponent();

            Session.Dashboard.UpdateDashboard = false;

            Load();
        }

        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            AlertView log = e.Item as AlertView;

            (sender as ListView).SelectedItem = null;

            PopUpAlertDetail popUp = new PopUpAlertDetail(log);

            // When the popup raises this event, the list is reloaded.
            popUp.CallbackEventHandlerAlert += CallbackEventHandlerAlert;

            await PopupNavigation.Instance.PushAsync(popUp, true);
        }

        void CallbackEventHandlerAlert(object sender, EventArgs e)
        {
            Load();
        }

        public void Load()
        {
            // Rows come back newest first because of the ordering string.
            var list = _repositoryLogApp.GetAll("DataLog DESC", false);
            LW.ItemsSource = list.ToList();

            LW.IsVisible = list.Any();

            LabelSearchLWEmpty.IsVisible = !list.Any();

            // The mark-as-read frame only appears while at least one entry is unread.
            FrameMarkAsRead.IsVisible = list.Where(ew => ew.Read == false).Any();

            LabelQuantityWarning.Text = string.Format("{0} avisos e alertas dos ultimos 7 dias", list.Count());
        }

        async void TapGestureRecognizerMarkAsRead_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            _repositoryLogApp.UpdateReadAll();

            // The list is not reloaded here because the page closes.
            await this.Navigation.PopModalAsync();
        }

    }
}
