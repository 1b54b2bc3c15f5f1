/*
 * Shows a popup list of salesmen fetched through the repository ordered by first name, optionally
 * narrowed to the logged-in user and followed by an "everyone" entry. Tapping a row raises the
 * selection event and then closes the popup, while cancel plays an animation before closing.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Repository;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectSalesman : ViewBasePopUp
    {
        /// <summary>
        /// Receives the tapped item; the appended "everyone" entry arrives as a Salesman with
        /// IsSalesman false.
        /// </summary>
        public event EventHandler<Salesman> CallbackEventSalesmanSelected;

        private Salesman _selected;

        public PopUpSelectSalesman(bool includeAll = true, bool isSalesman = false)
        {
            InitializeComponent();
            RepositoryApplicationUser appuser = new RepositoryApplicationUser();
            List<Salesman> coll = appuser.GetAllSalesman("FirstName", true).ToList();
            if (isSalesman)
            {
                // With isSalesman true only the session user's own record survives.
                coll.RemoveAll(ew => ew.ApplicationUserId != Session.ApplicationUser.ApplicationUserId);
            }
            // isSalesman forces the "everyone" entry even when includeAll is false.
            if (includeAll || isSalesman)
            {
                coll.Add(new Salesman { FirstName = "Atendido por todos", IsSalesman = false });
            }
            LW.ItemsSource = coll;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            _selected = e.Item as Salesman;
            ((ListView)sender).SelectedItem = null;
            CallbackEventSalesmanSelected?.Invoke(this, _selected);

            await PopupNavigation.Instance.PopAsync();
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
