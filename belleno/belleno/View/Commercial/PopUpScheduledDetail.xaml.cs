/*
 * Handlers for a scheduling popup cover choosing a weekday, choosing a salesman and deleting a
 * scheduled item. The weekday and salesman pickers each open a child popup and receive the choice
 * through a callback event, which writes it into the shared _entity and updates a label. Deletion
 * stores the tapped item in _sl so the confirmation callback and Delete can use it later. A
 * successful delete reloads the list and sets the dashboard to refresh.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Global;
using _belleno.Service;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    public partial class PopUpScheduledDetail : ViewBasePopUp
    {
        #region "Load Day"
        private async void TapGestureRecognizerDayWeek_Tapped(object sender, EventArgs e) {
            await _animation.AnimateAsync(sender);
            // The current ScheduledDayFix is passed in, likely so the picker can show the existing
            // choice.
            var p = new PopUpSelectDayWeek(_entity.ScheduledDayFix);
            p.CallbackEventHandlerSelectedDay += CallbackEventHandlerSelectedDay;
            await PopupNavigation.Instance.PushAsync(p, true);
        }

        void CallbackEventHandlerSelectedDay(object sender, DayModel e) {
            SetDay(e);
        }

        /// <summary>
        /// Stores the day's number on the entity and shows its name, whether the day came from the
        /// picker or from another caller.
        /// </summary>
        void SetDay(DayModel e) {
            _entity.ScheduledDayFix = e.Number;
            LabelSelectDayWeek.Text = e.Name;
            LabelSelectDayWeek.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
            // The prompt reuses the label text lowercased, so picking a day named "Segunda" shows
            // "Iniciar em qual segunda".
            LabelDarHourWeek.Text = $"Iniciar em qual {LabelSelectDayWeek.Text.ToLower()}";
        }
        #endregion

        #region "Select Salesman"
        private async void TapGestureRecognizerSelectSalesman_Tapped(object sender, EventArgs e) {
            var p = new PopUpSelectSalesman(false, false);
            p.CallbackEventSalesmanSelected += CallbackEventSalesmanSelected;
            await PopupNavigation.Instance.PushAsync(p, true);
        }

        void CallbackEventSalesmanSelected(object sender, Salesman e) {
            _entity.ApplicationUserId = e.ApplicationUserId;
            LabelSelectSalesman.Text = e.SalesmanName;
            LabelSelectSalesman.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
        }
        #endregion

        #region "Delete Scheduled"
        private async void TapGestureRecognizerDelete_Tapped(object sender, EventArgs e) {
            await _animation.AnimateAsync(sender);
            // The tapped label's binding context is kept in _sl because Delete runs later,
            // possibly after the confirmation popup closes.
            _sl = (sender as Label).BindingContext as ScheduledView;
            _sl.IsVisibleLoadingAllowScheduledLoading = true;
            _sl.IsVisibleLoadingAllowScheduledDelete = false;
            // Only a recurring item needs confirmation; a single item is deleted at once without
            // the series flag.
            if (_sl.HasMoreScheduled) {
                var p = new PopUpConfirm("Confirma exclusão desse e de todos os agendamento futuros?", true, "Aviso: Essa operação não poderá ser desfeita.");
                p.CallbackEventHandlerConfirm += CallbackEventHandlerConfirm;
                await PopupNavigation.Instance.PushAsync(p, true);
                return;
            }
            await Delete();
        }

        private async void CallbackEventHandlerConfirm(object sender, bool e) {
            // The confirmation result becomes the series flag, so true deletes this and all future
            // items and false deletes only this one.
            await Delete(e);
        }

        private async Task Delete(bool allSerires = false) {
            var rest = await _serviceScheduledApi.DeleteScheduled(_sl.ScheduledId, allSerires);
            if (rest.Errors.Any()) {
                // All API errors are shown as one comma-joined message, and the list is left
                // unchanged.
                await _messages.Show(string.Join(",", rest.Errors.ToArray()) ?? "", true, ETypeAlert.Error, 1, false, false);
            } else {
                // Reloads whichever list the popup was opened from, client-specific or general.
                if (_originClient) {
                    await LoadSClient();
                } else {
                    await LoadS();
                }
                StackLayoutNewScheduledButton.IsVisible = true;
                StackLayoutNewScheduled.IsVisible = false;
                StackLayoutScheduled.IsVisible = true;
                StackLayoutSave.IsVisible = false;
            }
            // The loading flags are restored after both success and error so the delete control
            // shows again.
            _sl.IsVisibleLoadingAllowScheduledDelete = true;
            _sl.IsVisibleLoadingAllowScheduledLoading = false;
            Session.Dashboard.UpdateDashboard = true;
        }
        #endregion

    }
}
