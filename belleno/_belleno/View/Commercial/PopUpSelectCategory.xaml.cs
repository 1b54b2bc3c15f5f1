/*
 * Shows the categories from the repository, sorted by name, with an optional "all" entry at the
 * end, and reports the user's choice through CallbackEventSelectCategory before closing. IsOrdened
 * marks the preselected row: the one matching categoryId, or else the "all" entry. Cancelling
 * raises the event with null. The new-category action opens a detail popup, whose callback reloads
 * the list and passes the created category on.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Repository;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectCategory : ViewBasePopUp
    {

        public event EventHandler<Category> CallbackEventSelectCategory;
        private Repository<Category> repository = new Repository<Category>();
        public PopUpSelectCategory(bool includeAll = true, Guid? categoryId = null)
        {
            InitializeComponent();

            var ListCategory = repository.GetAll("Name", false).ToObservableCollection();
            if (includeAll)
            {
                // The "all" entry is appended after the name-ordered rows, so it shows last;
                // ShowAll lets the caller tell it apart, and its IsOrdened starts true but is
                // reset below when categoryId matches a row.
                ListCategory.Add(new Category { Name = "TODAS CATEGORIAS", ShowAll = true, IsOrdened = true });
                // The new-category frame is visible only when the list has no "all" entry.
                FrameNew.IsVisible = false;
            }

            if (categoryId != null)
            {
                var selected = ListCategory.FirstOrDefault(ew => ew.CategoryId == categoryId);
                if (selected != null)
                {
                    // Clearing "all" first leaves only the matched row marked. If categoryId
                    // matches no row, "all" keeps the mark from its initializer.
                    var all = ListCategory.FirstOrDefault(ew => ew.ShowAll);
                    if (all != null)
                        all.IsOrdened = false;
                    selected.IsOrdened = true;
                }
            }
            else if (includeAll)
            {
                // This branch runs only when the "all" entry was just added, so FirstOrDefault
                // finds it.
                ListCategory.FirstOrDefault(ew => ew.ShowAll).IsOrdened = true;
            }

            LW.ItemsSource = ListCategory;


        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The selected row is cleared so tapping the same row again raises ItemTapped again.
            var item = e.Item as Category;

            (sender as ListView).SelectedItem = null;

            // Subscribers receive the tapped category, including the "all" entry, before the popup
            // is removed.
            CallbackEventSelectCategory?.Invoke(this, item);

            await PopupNavigation.Instance.PopAsync(true);
        }


        private async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // A null argument tells subscribers that the popup was cancelled rather than a
            // category chosen.
            CallbackEventSelectCategory?.Invoke(this, null);
            await PopupNavigation.Instance.PopAsync(true);
        }


        private async void TapGestureRecognizerNewCategory_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var popup = new PopUpDetailCategory(new Category { New = true }, true);
            popup.CallbackEventHandlerCategory += CallbackEventHandlerCategory;

            await PopupNavigation.Instance.PushAsync(popup, true);
        }

        private void CallbackEventHandlerCategory(object sender, Category e)
        {
            // The reloaded list has no "all" entry and no IsOrdened marks, and this popup stays
            // open.
            LW.ItemsSource = repository.GetAll("Name", false);
            CallbackEventSelectCategory?.Invoke(this, e);
        }

    }
}
