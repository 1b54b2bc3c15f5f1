/*
 * Drives the product step of a sale: it lists the session's products and lets the user add or
 * remove units, search, filter, view photos and check the client's last sale before moving on.
 * Each add or remove changes both the current sale's item list and the matching entry in the
 * session product list, then recalculates the sale totals. The two lists are linked by ProductId,
 * and the list view is re-pointed at the full list, a filtered copy or the in-sale subset
 * depending on the mode. A resume mode, entered from the items button and left by the back button,
 * shows only products already in the sale.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Model.Global;
using _belleno.Service;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Product = _belleno.Model.Commercial.Product;
using Brand = _belleno.Model.Commercial.Brand;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using SkiaSharp;
using Sale = _belleno.Model.Commercial.Sale;
using Category = _belleno.Model.Commercial.Category;

namespace _belleno.View.Commercial
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleFlowProduct : ViewBase
	{
		/// <summary>
		/// True while the list shows only the products already in the sale; the back button uses it
		/// to return to the full list.
		/// </summary>
		private bool _resume;
		/// <summary>
		/// Set when this page was opened from the sale summary, so the next step returns there
		/// instead of going on to payment.
		/// </summary>
		private bool _backToResume;
		/// <summary>
		/// Stops repeated taps from opening a second item popup before the first reports back
		/// through its callback.
		/// </summary>
		private bool _showPopUpItem;
		/// <summary>
		/// The three filters below work the same way in FilterBy: null means that criterion does
		/// not restrict the list.
		/// </summary>
		private Guid? _categoryId;
		private Guid? _brandId;
		private ETypeProduct? _typeProduct;

		public SaleFlowProduct(bool backToResume = false)
		{
			InitializeComponent();

			LabelTitle.Text = $"{Session.SaleCurrent.TypeSale.NameCapitalize} - Produtos e Serviços";

			_backToResume = backToResume;
		}

		/// <summary>
		/// Always returns true, so the hardware back button never leaves the page; in resume mode
		/// it restores the full product list.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			if (_resume)
			{
				ImageSeach.IsVisible = true;

				LW.ItemsSource = Session.Product;
				LW.IsVisible = true;

				_resume = !_resume;
			}

			return true;
		}

		private async void TapGestureRecognizerNextFlow_Tapped(object sender, EventArgs e)
		{
			await _animation.AnimateAsync(sender);

			// A sale cannot go on without at least one item.
			if (!Session.SaleCurrent.SaleItem.Any())
			{
				await _messages.Show("Adicione produto(s) para continuar", true, ETypeAlert.Error);
				return;
			}

			if (_backToResume)
			{
				// Closes this modal before opening a new summary, so the summary is not stacked on
				// top of this page.
				await Navigation.PopModalAsync();
				await Navigation.PushModalAsync(new SaleFlowResume(false, false, false));
				return;
			}

			await Navigation.PushModalAsync(new SaleFlowFormPayment());
		}

		private async void TapGestureRecognizerItem_Tapped(object sender, EventArgs e)
		{
			// The flag is set before the animation is awaited, so a second tap during the
			// animation is already ignored.
			if (_showPopUpItem) return;
			_showPopUpItem = true;

			await _animation.AnimateAsync(sender);
			var frame = sender as Frame;

			object bind = frame.BindingContext;
			Product product = bind as Product;

			PopUpProduct popUpProduct = new PopUpProduct(product, false);
			popUpProduct.CallbackEventItemInSaleProduct += CallbackEventItemInSaleProduct;

			await PopupNavigation.Instance.PushAsync(popUpProduct, true);
		}

		private void CallbackEventItemInSaleProduct(object sender, EventArgs e)
		{
			_showPopUpItem = false;
		}

		/// <summary>
		/// Adds one unit of the tapped product; products with price 0 or less are ignored. If the
		/// product is already in the sale, its sold price and discount are kept and its quantity
		/// grows by one (for example 2 becomes 3). Otherwise a new sale item is created.
		/// </summary>
		private async void TapGestureRecognizerItemAdd_Tapped(object sender, EventArgs e)
		{
			await _animation.AnimateAsync(sender);

			object bind = (sender as Label).BindingContext;
			Product _product = bind as Product;

			if (_product.Price > 0)
			{
				_product.QuantityEntry = 1;
				_product.PriceEntry = _product.Price; // Atribui preço

				if (Session.SaleCurrent.SaleItem.Any())
				{
					var exist = Session.SaleCurrent.SaleItem.FirstOrDefault(ew => ew.ProductId == _product.ProductId); // Variável auxiliar

					if (exist != null) // Quantidade mais um e atribui preço
					{
						// These values come from the existing sale item so the product's entry
						// fields match what was already sold.
						_product.PriceEntry = exist.PriceSold;
						_product.QuantityEntry = exist.Quantity + 1;

						_product.PercentDiscountEntry = exist.PercentDiscount;
						_product.IsPercentDiscount = exist.IsPercentDiscount;

						Session.SaleCurrent.SaleItem.FirstOrDefault(ew => ew.ProductId == _product.ProductId).Quantity += 1;

						// The discounted price is copied back after the entry quantity changes, so
						// the sale item carries the product's current computed value.
						Session.SaleCurrent.SaleItem.FirstOrDefault(ew => ew.ProductId == _product.ProductId).PriceSoldWithDiscount = _product.PriceSoldWithDiscount;
					}
					else // Novo item na venda
					{
						AddNew(_product);
					}
				}
				else // Novo item na venda
				{
					AddNew(_product);
				}

				// Atribui 
				Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).PriceEntry = _product.Price;
				// The session's own product object is updated here, since _product is only the
				// instance bound to the tapped label.
				Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).PercentDiscountEntry = _product.PercentDiscount;
				Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).IsPercentDiscount = _product.IsPercentDiscount;

				Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).InSale = true;
				Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).QuantityEntry = _product.QuantityEntry;

				// Totals are recalculated only after both lists are updated.
				Session.SaleCurrent.SetCalculate();
			}
		}

		/// <summary>
		/// Builds a sale item from the product and appends it to the current sale; the discount
		/// percent starts at 0.
		/// </summary>
		private void AddNew(Product _product)
		{
			SaleItem itemNew = new SaleItem
			{
				SaleId = Session.SaleCurrent.SaleId,
				ProductId = _product.ProductId,
				PriceSold = _product.Price,
				PriceSoldWithDiscount = _product.PriceSoldWithDiscount,
				Quantity = _product.Quantity,
				IsPercentDiscount = _product.IsPercentDiscount,
				PercentDiscount = 0,
				Observation = _product.Observation,
				PurchasePrice = _product.PurchasePrice,
				QuantityOrigin = _product.Quantity,
				PercentPaymentCommission = _product.PercentPaymentCommission,
				Product =
				{
					Name = _product.Name,
					Brand = _product.Brand,
					TypeUnit = _product.TypeUnit,
					TypeUnitDescription = _product.TypeUnitDescription,
					IsFractioned = _product.IsFractioned,
					QuantityOrigin = _product.Quantity,
					TypeProduct = _product.TypeProduct
				}
			};
			Session.SaleCurrent.SaleItem.Add(itemNew);
		}

		/// <summary>
		/// Removes one unit, for example 2 becomes 1, and the sale item's quantity drops by one.
		/// Going from 1 to 0 removes the sale item and clears InSale. A product already at 0 is
		/// left unchanged.
		/// </summary>
		private async void TapGestureRecognizerItemLess_Tapped(object sender, EventArgs e)
		{
			await _animation.AnimateAsync(sender);
			Product productSender = (sender as Label).BindingContext as Product;

			if (Session.Product.FirstOrDefault(ew => ew.ProductId == productSender.ProductId).QuantityEntry == 0)
				return;

			if (Session.Product.FirstOrDefault(ew => ew.ProductId == productSender.ProductId).QuantityEntry >= 1)
			{
				Session.Product.FirstOrDefault(ew => ew.ProductId == productSender.ProductId).QuantityEntry -= 1;

				if (Session.Product.FirstOrDefault(ew => ew.ProductId == productSender.ProductId).QuantityEntry == 0)
				{					
					// RemoveAll drops every sale item with this ProductId, not just the first.
					Session.SaleCurrent.SaleItem.RemoveAll(ew => ew.ProductId == productSender.ProductId);
					Session.Product.FirstOrDefault(ew => ew.ProductId == productSender.ProductId).InSale = false;
				}
				else
				{
					Session.SaleCurrent.SaleItem.FirstOrDefault(ew => ew.ProductId == productSender.ProductId).Quantity -= 1;
					Session.SaleCurrent.SaleItem.FirstOrDefault(ew => ew.ProductId == productSender.ProductId).PriceSoldWithDiscount = productSender.PriceSoldWithDiscount;
				}
			}

			Session.SaleCurrent.SetCalculate();
		}

		private void LoadProduct()
		{
			LW.IsVisible = true;
			LW.ItemsSource = Session.Product;
		}

		/// <summary>
		/// Switches to resume mode: the list is filtered to products flagged InSale, and the
		/// search, filter and sort icons are hidden until the list is restored.
		/// </summary>
		private void TapGestureRecognizerShowProductInList_Tapped(object sender, EventArgs e)
		{
			_resume = true;
			LabelSelectProdutcs.Text = "Itens adicionados";

			var itemsSale = Session.Product.Where(ew => ew.InSale);

			LW.ItemsSource = itemsSale;
			// When nothing is in the sale, the list and footer are hidden and the empty message is
			// shown.
			LW.IsVisible = itemsSale.Any();
			ImageLastSale.IsVisible = false;
			ImageFilterCategory.IsVisible = false;
			ImagemFilterBrand.IsVisible = false;
			ImagemOrderBy.IsVisible = false;
			ImageSeach.IsVisible = false;
			ImageShowProductInList.IsVisible = false;
			ImageShowTypeProduct.IsVisible = false;

			StackLayoutLabelSearchLWEmpty.IsVisible = !itemsSale.Any();

			LabelLWEmpty.Text = "Sem itens adicionados";

			StackLayoutResumoRodape.IsVisible = itemsSale.Any();
		}

		/// <summary>
		/// Leaves search and resume mode, restoring the header, the icons and the full product
		/// list.
		/// </summary>
		private void TapGestureRecognizerBackSearch_Tapped(object sender, EventArgs e)
		{
			_resume = false;

			StackLayoutHeader.IsVisible = true;
			StackLayoutSearch.IsVisible = false;
			StackLayoutLabelSearchLWEmpty.IsVisible = false;
			LabelLWEmpty.Text = "Sem dados para exibir";

			EntrySearch.Text = string.Empty;

			StackLayoutResumoRodape.IsVisible = true;


			LabelSelectProdutcs.Text = "Itens";
			ImageLastSale.IsVisible = true;
			ImageFilterCategory.IsVisible = true;
			ImagemFilterBrand.IsVisible = true;
			ImagemOrderBy.IsVisible = true;
			ImageSeach.IsVisible = true;
			ImageShowProductInList.IsVisible = true;
			ImageShowTypeProduct.IsVisible = true;

			LoadProduct();

			LW.IsVisible = true;

			KeyboardDevice.HideKeyboard();
		}

		private async void TapGestureRecognizerSearch_Tapped(object sender, EventArgs e)
		{
			StackLayoutHeader.IsVisible = false;
			StackLayoutSearch.IsVisible = true;
			StackLayoutResumoRodape.IsVisible = false;

			// The short wait gives the search bar time to become visible before it takes focus.
			await Task.Delay(150);
			EntrySearch.Focus();
		}

		private async void Entrysearchr_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Searches start at two characters; shorter or null text leaves the current list as it
			// is.
			if (e.NewTextValue == null || e.NewTextValue.Length < 2)
				return;

			await Task.Delay(250);
			// Matches the text, ignoring case, against name, brand, category or code; for example
			// "ab" matches a product whose brand contains "AB".
			var items = Session.Product.Where(ew => ew.Name.ToLower().Contains(e.NewTextValue.ToLower())
			|| ew.Brand.ToLower().Contains(e.NewTextValue.ToLower())
			|| ew.Category.ToLower().Contains(e.NewTextValue.ToLower())
			|| ew.CodeDetail.ToLower().Contains(e.NewTextValue.ToLower())).ToList();


			_hasData = items.Any();

			LW.IsVisible = _hasData;
			LW.ItemsSource = items.ToObservableCollection();

			StackLayoutLabelSearchLWEmpty.IsVisible = !_hasData;
		}

		/// <summary>
		/// The loading image doubles as a busy flag, so taps while the request runs are ignored.
		/// The popup opens only when the result has no errors, and the icons are restored either
		/// way.
		/// </summary>
		private async void TapGestureRecognizerLastSale_Tapped(object sender, EventArgs e)
		{
			await _animation.AnimateAsync(sender);

			if (ImageLoadingLastSale.IsVisible)
				return;

			ImageLastSale.IsVisible = false;
			ImageLoadingLastSale.IsVisible = true;

			ServiceSaleHistoryApi service = new ServiceSaleHistoryApi(null);
			var sale = await service.GetLastSaleByClientId(Session.SaleCurrent.ClientId);

			if (!sale.Errors.Any())
				await PopupNavigation.Instance.PushAsync(new PopUpLastSaleDetail(sale), true);

			ImageLastSale.IsVisible = true;
			ImageLoadingLastSale.IsVisible = false;
		}

		private async void TapGestureRecognizerAddProduct_Tapped(object sender, EventArgs e)
		{
			await _animation.AnimateAsync(sender);

			// Opens a form for a new product; when the form calls back with the product, it is
			// shown in the item popup.
			PopUpDetailProduct pu = new PopUpDetailProduct(new Product { New = true }, true);
			pu.CallbackEventProduct += CallbackEventProduct;

			await PopupNavigation.Instance.PushAsync(pu, true);
		}

		/// <summary>
		/// Callback produto 
		/// </summary>
		private async void CallbackEventProduct(object sender, Product e)
		{
			await PopupNavigation.Instance.PushAsync(new PopUpProduct(e, false), true);
		}

		/// <summary>
		/// The tapped image's AutomationId holds the product id as a Guid string. Photos 1 to 3 are
		/// gathered in order, and nothing opens if the product has none.
		/// </summary>
		private async void TapGestureRecognizerPhoto_Tapped(object sender, EventArgs e)
		{
			await _animation.AnimateAsync(sender);

			var cachedImage = sender as Image;
			var itemProduct = Session.Product.Where(ew => ew.ProductId == Guid.Parse(cachedImage.AutomationId)).FirstOrDefault();

			if (!itemProduct.HasPhoto1 && !itemProduct.HasPhoto2 && !itemProduct.HasPhoto3)
				return;

			List<PhotoView> content = new List<PhotoView>();

			if (itemProduct.HasPhoto1)
				content.Add(new PhotoView { Source = itemProduct.Photo1 });

			if (itemProduct.HasPhoto2)
				content.Add(new PhotoView { Source = itemProduct.Photo2 });

			if (itemProduct.HasPhoto3)
				content.Add(new PhotoView { Source = itemProduct.Photo3 });

			await PopupNavigation.Instance.PushAsync(new PopUpPhoto(null, null, false, content), true);
		}

		/// <summary>
		/// Reapplies an active search by replaying the text-changed handler with the current text,
		/// otherwise shows the full list. The footer is bound to the recalculated sale so it shows
		/// current totals.
		/// </summary>
		protected override void OnAppearing()
		{
			if (string.IsNullOrEmpty(EntrySearch.Text))
				LoadProduct();
			else
				Entrysearchr_TextChanged(this, new TextChangedEventArgs(EntrySearch.Text, EntrySearch.Text));

			Session.SaleCurrent.SetCalculate();
			StackLayoutResumoRodape.BindingContext = Session.SaleCurrent;

			base.OnAppearing();
		}

		/// <summary>
		/// A null brand or the "show all" choice clears the brand filter and resets the icon
		/// colour; any other choice filters by its BrandId. Either way the list is rebuilt by
		/// FilterBy.
		/// </summary>
		private void CallbackEventSelectBrand(object sender, Brand e)
		{
			if (e == null || e.ShowAll)
			{
				ImagemFilterBrand.TextColor = ColorsApp.LabelHeaderFlow;
				StackLayoutLabelSearchLWEmpty.IsVisible = false;
				_brandId = null;
				FilterBy();

				return;
			}

			_brandId = e.BrandId;

			FilterBy();
		}

		/// <summary>
		/// Same as the brand callback, applied to the category filter.
		/// </summary>
		private void CallbackEventSelectCategory(object sender, Category e)
		{
			if (e == null || e.ShowAll)
			{
				ImageFilterCategory.TextColor = ColorsApp.LabelHeaderFlow;
				StackLayoutLabelSearchLWEmpty.IsVisible = false;
				_categoryId = null;
				FilterBy();

				return;
			}

			_categoryId = e.CategoryId;

			FilterBy();
		}

		/// <summary>
		/// Combines the type, category and brand filters with AND, skipping any that are null. For
		/// example, with a brand set and no category or type, only that brand's products are shown.
		/// Any exception while filtering shows an error alert instead of being rethrown.
		/// </summary>
		private async void FilterBy()
		{
			try
			{
				var products = Session.Product.Where(ew => (ew.TypeProduct == _typeProduct || !_typeProduct.HasValue)
					&& (ew.CategoryId == _categoryId || !_categoryId.HasValue)
					&& (ew.BrandId == _brandId || !_brandId.HasValue)).ToList();

				_hasData = products.Any();

				LW.IsVisible = _hasData;

				LW.ItemsSource = products.ToObservableCollection();

				StackLayoutLabelSearchLWEmpty.IsVisible = !_hasData;
			}
			catch
			{
				await _messages.Show("Ocorreu um erro ao tentar filtrar. Feche o aplicativo, abra e tente novamente", true, ETypeAlert.Error);
			}
		}

		private async void TapGestureRecognizerShowOrderBy_Tapped(object sender, EventArgs e)
		{
			// Opens the sort options for products in a sale and subscribes to the popup's choice.
			PopUpOrderBy pu = new PopUpOrderBy(ETypeFilter.ProductToSale);
			pu.CallbackEventArgsOrderBy += CallbackEventArgsOrderBy;
			await PopupNavigation.Instance.PushAsync(pu, true);
		}
	}
}
