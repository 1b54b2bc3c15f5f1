/*
 * Shows payment conditions in a list view, reading them from a local repository and first asking a
 * remote service for them when mobile data is on. Load hides the list, shows a loading image, then
 * either goes online or reads the repository directly. Tapping a row or the new-item image opens a
 * detail popup whose callback refreshes the list the same way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.Model.Financial;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPaymentCondition : ViewBase
    {
        private readonly Repository<PaymentCondition> _repository = new Repository<PaymentCondition>();
        private readonly ObservableCollection<PaymentCondition> _list = new ObservableCollection<PaymentCondition>();

        public ListPaymentCondition()
        {
            InitializeComponent();
            Load();
        }

        /// <summary>
        /// Runs from the constructor and from the popup callback; as async void, its callers do not
        /// wait for it. The new-item image reappears only after the refresh, and only when the
        /// dashboard reports access.
        /// </summary>
        private async void Load()
        {
            LW.IsVisible = false;
            ImageNew.IsVisible = false;
            ImageLoading.IsVisible = true;

            _list.Clear();
            _offset = 0;

            if (Session.Dashboard.MobileDataOn)
            {
                await LoadOnline();
            }
            else
            {
                ImageLoading.IsVisible = false;
                await UpdateList();
            }
            ImageNew.IsVisible = Session.Dashboard.HasAccess;

        }

        private async Task LoadOnline()
        {
            // Waits one second before calling the service, then rebuilds the list from the
            // repository.
            await Task.Delay(1000);

            var _service = new ServicePaymentConditionAPI(null);
            await _service.GetPaymentCondition();

            ImageLoading.IsVisible = false;
            UpdateList();
        }

        private async Task UpdateList()
        {
            var result = _repository.GetAll("Name", false);

            // An empty result shows the empty-search label in place of the list.
            LabelSearchLWEmpty.IsVisible = !result.Any();
            LW.IsVisible = result.Any();

            LW.ItemsSource = result.ToList();
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var detail = e.Item as PaymentCondition;
            var listView = sender as ListView;
            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;
            var pageAux = new PopUpDetailPaymentCondition(detail);
            pageAux.CallbackEventHandlerPaymentCondiction += CallbackEventHandlerPaymentCondiction;
            await PopupNavigation.Instance.PushAsync(pageAux);
        }

        private void CallbackEventHandlerPaymentCondiction(object sender, EventArgs e)
        {
            if (Session.Dashboard.MobileDataOn)
            {
                // Online, the full load with its loading image runs again.
                Load();
            }
            else
            {
                // Offline, only the local list is rebuilt, with no loading image.
                _offset = 0;
                _list.Clear();
                UpdateList();
            }
        }
        private async void TapGestureRecognizerNewPaymentCondition_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // A new condition starts marked New and Active and uses the same refresh callback as
            // an edited one.
            var pageAux = new PopUpDetailPaymentCondition(new PaymentCondition { New = true, Active = true });
            pageAux.CallbackEventHandlerPaymentCondiction += CallbackEventHandlerPaymentCondiction;
            await PopupNavigation.Instance.PushAsync(pageAux);
        }
    }
}
