/*
 * Shows active products as a list that grows as the user scrolls. The constructor loads the first
 * page, and each time the last row appears another page is fetched and appended to the same
 * collection. Tapping a row only clears the selection.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Repository;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListStock : ViewBase
    {
        protected Product _entity;
        readonly RepositoryProduct _repository = new RepositoryProduct();
        readonly ObservableCollection<Product> _list  = new ObservableCollection<Product>();

        public ListStock()
        {
            InitializeComponent();

            BindingContext = Session.Dashboard;

            UpdateList();
        }

        void UpdateList()
        {
            LoadListView();

            // Visibility is decided once, from the first page; pages added later by scrolling
            // don't update it.
            _hasData = _list.Any();

            LW.IsVisible = _hasData;

            LW.ItemsSource = _list;
        }

	    async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var entity = e.Item as Product;
            (sender as ListView).SelectedItem = null;
        }

        void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (LW.ItemsSource is IList items && e.Item == items[items.Count - 1])
            {
                LoadListView();

                Task.Delay(TimeSpan.FromMilliseconds(250));
            }
        }

        public void LoadListView()
        {
            var items = _repository.GetAll(_rowCount, _offset);
            
            // Rows are sorted only within each fetched page, so names are not ordered across page
            // boundaries.
            foreach (var model in items.Where(ew => ew.Active).OrderBy(ew => ew.Name))
            {
                _list.Add(model);
            }

            // The offset advances by the full page size even when inactive rows were filtered out,
            // so the next fetch starts after all raw rows already read.
            _offset += _rowCount;
        }
    }
}
