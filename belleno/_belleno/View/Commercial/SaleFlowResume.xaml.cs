/*
 * Shows the sale held in Session.SaleCurrent as a summary, lets the user change its parts, and
 * finishes it. Each time the page appears it joins the session product catalogue with the sale's
 * items into display rows, recalculates the sale and binds the page to it. Most taps open a page
 * or popup that edits the same shared sale object. Changes show when this page appears again or
 * when a popup callback reloads the rows. Saving first checks for items and a positive final
 * value, then posts the sale online or writes it and its child records to local repositories,
 * adjusts stock and dashboard figures, and opens the completion popup.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Financial;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleFlowResume : ViewBase
    {
        RepositorySale _repositorySale = new RepositorySale();
        ServiceSale _serviceSale = new ServiceSale();
        /// <summary>
        /// Read once in the constructor, so the due date visibility in OnAppearing uses the value
        /// at construction, while the item edit tap reads the sale's live flag instead.
        /// </summary>
        private bool _changePermitted;
        /// <summary>
        /// Passed on to PopUpOptionsSaleComplete after a successful save.
        /// </summary>
        private bool _fromHistory;

        /// <summary>
        /// Replaced as a whole on every LoadProduct call and used as the list's item source; it is
        /// never edited in place.
        /// </summary>
        List<Product> _listItems = new List<Product>();

        /// <summary>
        /// onlineMode goes into the inherited _onlineMode, which is later handed to the cancel
        /// popup; clone only controls whether the clone marker image is visible.
        /// </summary>
        public SaleFlowResume(bool onlineMode = false, bool fromHistory = false, bool clone = false)
        {
            InitializeComponent();

            LW.ItemTemplate = new DataTemplate(LoadDataTemplate);

            _onlineMode = onlineMode;
            _fromHistory = fromHistory;
            ImageCloneSale.IsVisible = clone;

            _changePermitted = Session.SaleCurrent.ChangePermitted;
            // DirectToComplete on the shared sale is set to the same value as ChangePermitted, so
            // a sale that cannot be changed is not flagged for direct completion.
            Session.SaleCurrent.DirectToComplete = _changePermitted;
        }

        private void LoadProduct()
        {
            // Inner join on ProductId: a sale item whose product is not in Session.Product gets no
            // row, and two sale items with the same ProductId give two rows. Price, discount and
            // quantity come from the sale item, while name, stock, unit, photo and flags come from
            // the catalogue. Each Entry field starts equal to its stored value.
            _listItems = Session.Product.Join(
                    Session.SaleCurrent.SaleItem,
                    pr => pr.ProductId,
                    pe => pe.ProductId,
                    (pr, pe) => new Product
                    {
                        Price = pe.PriceSold,
                        PriceEntry = pe.PriceSold,
                        IsPercentDiscount = pe.IsPercentDiscount,
                        PercentDiscount = pe.PercentDiscount,
                        PercentDiscountEntry = pe.PercentDiscount,
                        QuantityEntry = pe.Quantity,
                        Quantity = pe.Quantity,
                        QuantityOrigin = pe.QuantityOrigin,
                        Name = pr.Name,
                        QuantityStock = pr.QuantityStock,
                        Brand = pr.Brand,
                        Category = pr.Category,
                        InSale = true,
                        ProductId = pr.ProductId,
                        TypeUnit = pr.TypeUnit,
                        PurchasePrice = pe.PurchasePrice,
                        PercentPaymentCommission = pe.PercentPaymentCommission,
                        TypeUnitDescription = pr.TypeUnitDescription,
                        IsFractioned = pr.IsFractioned,
                        New = pr.New,
                        ChangePermitted = Session.SaleCurrent.ChangePermitted,
                        PhotoThumbnail1 = pr.PhotoThumbnail1
                    }).ToList();

            LW.ItemsSource = _listItems;
            // Fixed 130 units per row, so three items give a height of 390 and an empty sale gives
            // 0.
            LW.HeightRequest = _listItems.Count * 130;
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so edits made in pages and popups opened from here show
            // when they close. Rows are rebuilt and the sale recalculated before BindingContext is
            // set, so the bindings read updated totals.
            LoadProduct();
            Session.SaleCurrent.SetCalculate();
            BindingContext = Session.SaleCurrent;

            // The due date edit icon needs all four conditions: changes allowed, a payment
            // condition present, a payment form other than bank slip, and the user's right to edit
            // receivable releases.
            ImageDueDate.IsVisible = _changePermitted && Session.SaleCurrent.HasCondiction && !Session.SaleCurrent.FormPaymentBankSlip
                && Session.ApplicationUser.AllowEditAccountReleaseReceivable;
        }

        private async void TapGestureRecognizerItemEdit_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The press animation still plays, but no editor opens for a sale that cannot be
            // changed.
            if (!Session.SaleCurrent.ChangePermitted)
                return;

            var frm = sender as Frame;

            // The tapped frame's binding context is one of the Product rows built in LoadProduct,
            // not the sale item itself.
            var saleItem = frm.BindingContext;
            var entry = saleItem as Product;

            // The popup's callback reloads the rows, so quantity or price changes made there show
            // in the list.
            var popUpProduct = new PopUpProduct(entry, true);
            popUpProduct.CallbackEventItemInSaleProduct += CallbackEventItemInSaleProduct;

            await PopupNavigation.Instance.PushAsync(popUpProduct);
        }

        private void CallbackEventItemInSaleProduct(object sender, EventArgs e)
        {
            LoadProduct();
        }

        private async void TapGestureRecognizerItemDelete_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The spinner stays visible while the item is removed. TapGestureRecognizerSave_Tapped
            // ignores taps while it is visible.
            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            var bindingContext = (sender as Label).BindingContext;

            var saleItem = bindingContext as Product;
            // Removes every sale item with this ProductId, including duplicates. The three
            // catalogue updates below then clear the product's quantity, discount and in-sale
            // flag, so the product selection page shows it as not chosen.
            Session.SaleCurrent.SaleItem.RemoveAll(ew => ew.ProductId == saleItem.ProductId);
            Session.Product.FirstOrDefault(ew => ew.ProductId == saleItem.ProductId).QuantityEntry = 0;
            Session.Product.FirstOrDefault(ew => ew.ProductId == saleItem.ProductId).PercentDiscount = 0;
            Session.Product.FirstOrDefault(ew => ew.ProductId == saleItem.ProductId).InSale = false;

            // Totals are recalculated before the rows are rebuilt so the bound summary matches the
            // shorter item list.
            Session.SaleCurrent.SetCalculate();
            LoadProduct();

            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        private async void TapGestureRecognizerAlterTypeSale_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new SaleFlowTypeSale(true));
        }

        private async void TapGestureRecognizerAlterPaymentCondition_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new SaleFlowPaymentCondition(false));
        }

        private async void TapGestureRecognizerAlterFormPayment_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new SaleFlowFormPayment());
        }

        private async void TapGestureRecognizerAlterInputValue_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpSaleFlowInputValue());
        }

        private async void TapGestureRecognizerValueTaxDelivery_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpSaleFlowValueTaxDelivery());
        }

        private async void TapGestureRecognizerAlterDateDelivery_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpSaleFlowDateDelivery());
        }

        private async void TapGestureRecognizerDateFirstDueDate_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpSaleFlowDateFirstDueDate());
        }

        private async void TapGestureRecognizerAlterProduct_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new SaleFlowProduct(true));
        }

        /// <summary>
        /// Saves the sale. Checks run in order: another operation in progress, no items, final
        /// value of zero or less. The online or offline path is then chosen by
        /// Session.Dashboard.MobileDataOn. Any exception in either path is caught below and the
        /// save label is restored.
        /// </summary>
        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // A visible spinner means a delete or an earlier save is still running, so the
            // repeated tap is ignored.
            if (ImageLoading.IsVisible)
                return;

            if (!Session.SaleCurrent.SaleItem.Any())
            {
                await _messages.Show("Adicione um ou mais produto para seguir", true, ETypeAlert.Error, 1);
                return;
            }
            
            // A sale whose discounts bring the total to 0, or below it, is rejected before
            // anything is stored.
            if (Session.SaleCurrent.ValueFinalSaleWithDiscount <= 0)
            {
                var listMessage = new List<string>
                    {
                        $"Não é possivel concluir a(o) {Session.SaleCurrent.TypeSale.NameLowerCase}",
                        "Verifique o valor final e valor dos itens"
                    };
                await _messages.Show(listMessage, true, ETypeAlert.Error, 1);
                return;
            }

            try
            {
                var repositoryProduct = new RepositoryProduct();
                if (Session.Dashboard.MobileDataOn)
                {
                    ImageLoading.IsVisible = true;
                    LabelSave.IsVisible = false;

                    var serviceSaleApi = new ServiceSaleApi();
                    
                    // Returns false on failure, and the messages to show are then read from
                    // Session.SaleCurrent.Errors.
                    var result = await serviceSaleApi.PostPutSaleOnline();
                    if (result)
                    {
                        // A new, never-saved sale only applies its current items to stock. A sale
                        // saved before first passes its backup item list with true, then its
                        // current items with false.
                        if (Session.SaleCurrent.New && !Session.SaleCurrent.Saved)
                            repositoryProduct.UpdateStockSale(Session.SaleCurrent.SaleItem, false);
                        else
                        {
                            repositoryProduct.UpdateStockSale(Session.SaleCurrent.SaleItemBackup, true);
                            repositoryProduct.UpdateStockSale(Session.SaleCurrent.SaleItem, false);
                        }

                        // Marks the bank slip for regeneration only for an existing, not
                        // converted, bank-slip sale whose final value changed. For example, a
                        // backup of 100 and a new final value of 120 sets the flags; a new sale
                        // never does.
                        if (Session.SaleCurrent.FormPaymentBankSlip
                            && !Session.SaleCurrent.ConvertedToSale
                            && ((Session.SaleCurrent.ValueFinalSaleBackup != Session.SaleCurrent.ValueFinalSaleWithDiscount) && !Session.SaleCurrent.New))
                        {
                            Session.SaleCurrent.BankSlipGeneratedShowGenerateAgain = true;
                            Session.SaleCurrent.BankSlipGenerated = false;
                        }

                        LabelSave.IsVisible = true;
                        ImageLoading.IsVisible = false;

                        // After a successful post the sale is marked not new and not pending sync.
                        Session.SaleCurrent.Sync = false;
                        Session.SaleCurrent.New = false;

                        Vibrate.VibrateDevice();
                        Session.Dashboard.NumberLastSale = Session.SaleCurrent.Number;
                        // The last sale number is stored in the local Dashboard record as well as
                        // the session, so it persists beyond the session.
                        _repositorySale.UpdateGeneric("Dashboard", "NumberLastSale", Session.SaleCurrent.Number.ToString());
                        await PopupNavigation.Instance.PushAsync(new PopUpOptionsSaleComplete(_fromHistory));
                    }
                    else
                    {
                        await _messages.Show(Session.SaleCurrent.Errors, true, ETypeAlert.Error, 1, true);
                        LabelSave.IsVisible = true;
                        ImageLoading.IsVisible = false;
                    }
                }
                else
                {
                    RepositorySaleItem repositorySaleItem = new RepositorySaleItem();
                    RepositorySalePaymentCondition repositorySalePaymentCondition = new RepositorySalePaymentCondition();
                    RepositorySaleFormPayment repositorySaleFormPayment = new RepositorySaleFormPayment();
                    RepositoryFiscalInvoiceReferenced repositoryFiscalInvoiceReferenced = new RepositoryFiscalInvoiceReferenced();
                    RepositoryAccountsReceivableRelease repositoryAccountsReceivableRelease = new RepositoryAccountsReceivableRelease();

                    // Offline save: the sale row is added or updated first. Each child table is
                    // then cleared by SaleId and refilled from the session lists, so items,
                    // conditions or payment forms removed in this session don't remain stored.
                    _repositorySale.AddOrUpdate(Session.SaleCurrent, false);

                    repositorySaleItem.DeleteBySaleId(Session.SaleCurrent.SaleId);
                    repositorySaleItem.Add(Session.SaleCurrent.SaleItem, false);

                    repositorySalePaymentCondition.DeleteBySaleId(Session.SaleCurrent.SaleId);
                    repositorySalePaymentCondition.Add(Session.SaleCurrent.SalePaymentCondition, false);

                    repositorySaleFormPayment.DeleteBySaleId(Session.SaleCurrent.SaleId);
                    repositorySaleFormPayment.Add(Session.SaleCurrent.SaleFormPayment, false);

                    repositoryAccountsReceivableRelease.DeleteBySaleId(Session.SaleCurrent.SaleId);

                    // Receivable releases are only written back when the sale has any; their old
                    // rows were already deleted above.
                    if (Session.SaleCurrent.AccountsReceivableRelease.Any())
                        repositoryAccountsReceivableRelease.Add(Session.SaleCurrent.AccountsReceivableRelease, false);

                    // Referenced fiscal invoices for the sale are deleted and not written again on
                    // this path.
                    repositoryFiscalInvoiceReferenced.DeleteBySaleId(Session.SaleCurrent.SaleId);

                    // The stock rule is the same as online. On the invoice side, a new sale makes
                    // one UpdateInvoiceOffline(true) call, while a sale saved before makes a false
                    // call and then a true call.
                    if (Session.SaleCurrent.New && !Session.SaleCurrent.Saved)
                    {
                        repositoryProduct.UpdateStockSale(Session.SaleCurrent.SaleItem, false);
                        _serviceSale.UpdateInvoiceOffline(true);
                    }
                    else
                    {
                        repositoryProduct.UpdateStockSale(Session.SaleCurrent.SaleItemBackup, true);
                        repositoryProduct.UpdateStockSale(Session.SaleCurrent.SaleItem, false);
                        _serviceSale.UpdateInvoiceOffline(false);
                        _serviceSale.UpdateInvoiceOffline(true);
                    }
                    // Recounted from the repository after the stock updates so the dashboard
                    // matches the stored data.
                    Session.Dashboard.QuantityStock = repositoryProduct.GetCountStock();

                    // A first save adds one sale and its value. A later save swaps the old value
                    // for the new one: month 1000, backup 200 and new value 250 give 1050, with
                    // the sale count unchanged.
                    if (!Session.SaleCurrent.Saved)
                    {
                        Session.Dashboard.QuantitySales += 1;
                        Session.Dashboard.ValueInvoiceMonth += Session.SaleCurrent.ValueFinalSaleWithDiscount;
                    }
                    else
                        Session.Dashboard.ValueInvoiceMonth = (Session.Dashboard.ValueInvoiceMonth - Session.SaleCurrent.ValueFinalSaleBackup) + Session.SaleCurrent.ValueFinalSaleWithDiscount;

                    if (Session.SaleCurrent.FormPaymentBankSlip
                            && !Session.SaleCurrent.ConvertedToSale
                            && ((Session.SaleCurrent.ValueFinalSaleBackup != Session.SaleCurrent.ValueFinalSaleWithDiscount) && !Session.SaleCurrent.New))
                    {
                        Session.SaleCurrent.BankSlipGeneratedShowGenerateAgain = true;
                        Session.SaleCurrent.BankSlipGenerated = false;
                    }

                    // Same persistence of the last sale number as on the online path.
                    Session.Dashboard.NumberLastSale = Session.SaleCurrent.Number;
                    _repositorySale.UpdateGeneric("Dashboard", "NumberLastSale", Session.SaleCurrent.Number.ToString());

                    LabelSave.IsVisible = true;
                    ImageLoading.IsVisible = false;

                    FrameSave.IsEnabled = false;

                    await PopupNavigation.Instance.PushAsync(new PopUpOptionsSaleComplete(_fromHistory));
                    Vibrate.VibrateDevice();
                }
            }
            catch (Exception ex)
            {
                LabelSave.IsVisible = true;
                ImageLoading.IsVisible = false;

                // The online message is generic. The offline message includes the exception text,
                // since the failure came from the local write.
                if (Session.Dashboard.MobileDataOn)
                    await _messages.Show($"Erro ao tentar fechar o pedido. Verifique sua conexão de intenet e tente novamente",  true, ETypeAlert.Warning, 1);
                else
                    await _messages.Show($"Erro ao gravar o pedido offline. Verifique os dados e tente novamente. Erro: {ex.Message}", true, ETypeAlert.Warning, 1);
            }
        }

        private async void TapGestureRecognizerPercentDiscount_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpSaleFlowPercentDiscount());
        }

        private async void TapGestureRecognizerClose_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Replacing MainPage drops the whole navigation stack, including modal pages opened
            // from this summary.
            Application.Current.MainPage = new MainPage(EDirectTo.Main, false);
        }

        private async void TapGestureRecognizerSalesmanTapped(object sender, EventArgs e)
        {
            // The salesman is chosen from the full list, without the "served by everyone" row.
            var popUp = new PopUpSelectSalesman(includeAll: false, isSalesman: false);
            popUp.CallbackEventSalesmanSelected += CallbackEventSalesmanSelected;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        /// <summary>
        /// Copies the chosen salesman's user id and name into the shared sale.
        /// </summary>
        private void CallbackEventSalesmanSelected(object sender, Model.Commercial.Salesman e)
        {
            Session.SaleCurrent.ApplicationUserId = e.ApplicationUserId;
            Session.SaleCurrent.FirstName = e.FirstName;
            Session.SaleCurrent.LastName = e.LastName;

            // The salesman name is not notified by the sale, so the summary is bound again.
            BindingContext = null;
            BindingContext = Session.SaleCurrent;
        }

        private async void TapGestureRecognizerAlertResumeSale_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await _messages.Show("Seu cliente irá receber o resumo do pedido. O e-mail será enviado caso esteja cadastrado no cadastro do cliente", false, ETypeAlert.Warning, 1);
        }
        /// <summary>
        /// Only an already saved sale needs the delete permission; an unsaved sale can be cancelled
        /// by any user.
        /// </summary>
        protected async void TapGestureRecognizerCancelFlowSale_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (Session.SaleCurrent.Saved && !Session.ApplicationUser.AllowDeleteSale)
            {
                await _messages.Show($"Você não tem permissão para excluir {Session.SaleCurrent.TypeSale.NameLowerCase}. Contate o administrador da sua empresa", true, ETypeAlert.Error, 1);
                return;
            }

            var popUp = new PopUpCancelaSale(_onlineMode);
            popUp.CallbackEventHandlerSaleCancel += CallbackEventHandlerSaleCancel;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private async void CallbackEventHandlerSaleCancel(object sender, EventArgs e)
        {
            // Closes every open popup before replacing the main page with the sale history list.
            await PopupNavigation.Instance.PopAllAsync();
            Application.Current.MainPage = new MainPage(EDirectTo.ListaHistorySales, false);
        }

        private async void TapGestureRecognizerPhoto_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var image = sender as Image;

            // The product id is read from the image's AutomationId and parsed as a Guid, then
            // looked up in the session catalogue.
            var entry = Session.Product
                 .Where(ew => ew.ProductId == Guid.Parse(image.AutomationId)).FirstOrDefault();

            // A product without any photo opens nothing. Otherwise only the photos present are
            // shown, in the order 1, 2, 3.
            if (!entry.HasPhoto1 && !entry.HasPhoto2 && !entry.HasPhoto3)
                return;

            var pagePhotoList = new List<Model.Global.PhotoView>();

            if (entry.HasPhoto1)
                pagePhotoList.Add(new Model.Global.PhotoView { Source = entry.Photo1 });

            if (entry.HasPhoto2)
                pagePhotoList.Add(new Model.Global.PhotoView { Source = entry.Photo2 });

            if (entry.HasPhoto3)
                pagePhotoList.Add(new Model.Global.PhotoView { Source = entry.Photo3 });


            await PopupNavigation.Instance.PushAsync(new PopUpPhoto(photos: pagePhotoList));
        }

        private async void TapGestureRecognizerEditClient_Tapped(object sender, EventArgs e)
        {
            // Only the id and New = false are set on the client passed to the detail popup.
            var client = new Client
            {
                New = false,
                ClientId = Session.SaleCurrent.ClientId
            };

            var popUp = new PopUpDetailClient(client);
            popUp.CallbackEventClientSave += CallbackEventClientSave;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        /// <summary>
        /// Updates the two client labels directly from the saved client, e.g. "document - city /
        /// state", rather than by rebinding the page.
        /// </summary>
        private void CallbackEventClientSave(object sender, Client e)
        {
            LabelNameClient.Text = e.NameDetail;
            LabelCityClient.Text = $"{e.DocumentFormatted} - {e.CityName} / {e.StateInitials}";
        }

        private async void TapGestureRecognizerChangeClient_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new SaleFlowClient(backToResume: true));
        }

        private async void TapGestureRecognizerEditDueDate_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpEditDueDate());
        }

        private void TapGestureRecognizerDeleteInputValue_Tapped(object sender, EventArgs e)
        {
            // Both the stored input value and its entry field are cleared so the popup editor
            // starts empty next time.
            Session.SaleCurrent.InputValue = 0;
            Session.SaleCurrent.InputValueEntry = 0;
        }

        private void TapGestureRecognizerDeleteValueTaxDelivery_Tapped(object sender, EventArgs e)
        {
            // The fee and its entry are cleared, then the sale is recalculated so the final value
            // no longer includes the fee.
            Session.SaleCurrent.ValueTaxDelivery = 0;
            Session.SaleCurrent.ValueTaxDeliveryEntry = 0;
            Session.SaleCurrent.SetCalculate();
        }

        private void TapGestureRecognizerDeletePercentDiscount_Tapped(object sender, EventArgs e)
        {
            // Same pattern for the overall discount: value and entry cleared, then totals
            // recalculated.
            Session.SaleCurrent.PercentDiscount = 0;
            Session.SaleCurrent.PercentDiscountEntry = 0;
            Session.SaleCurrent.SetCalculate();
        }

        private async void TapGestureRecognizerAccountReceivablePendency_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The client's loading indicator is shown for at least 250 ms before the request and
            // stays 250 ms after it. It is cleared whether the request returns errors or a list.
            Session.SaleCurrent.Client.IsVisibleLoading = true;
            await Task.Delay(250);

            var serviceSaleApi = new ServiceAccountsReceivableApi();
            var result = await serviceSaleApi.GetListDetailByClientId(Session.SaleCurrent.Client.ClientId);

            // Errors are joined with spaces into one warning; with no errors the pendency popup
            // gets the list and the client's pendency flag.
            if (result.Errors.Any())
                await _messages.Show(String.Join(" ", result.Errors.Select(ew => ew).ToArray()), true, ETypeAlert.Warning, 1);
            else
                await PopupNavigation.Instance.PushAsync(new PopUpAccountsReceivableReleasePendency(result, Session.SaleCurrent.Client.HasPendency));

            await Task.Delay(250);
            Session.SaleCurrent.Client.IsVisibleLoading = false;
        }
    }
}
