/*
 * Builds the freight report page's salesman filter, its data load and its list cells.
 * SetSalesmanDefaulFilter fills the two salesman list views from _viewModelLW, and ChargeData asks
 * remoteData for freight rows for the selected salesman and date range. ChargeData then derives
 * the product and client rankings from those rows. On failure it clears the view model lists. The
 * cell factories build phone and tablet card cells in code, binding each card to Client or Product
 * according to RegisterParams.ReportLabel. The salesman filter must run after
 * _viewModelLW.ListSalesmansFilter is filled, because it looks up an entry in that list.
 */
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.View.DataBook;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.ViewModel.Commercial.Report;
using _belleno.Model.Commercial.PersonalizedReport;
using _belleno.Model.Commercial.Resume;
using System.Threading.Tasks;
using _belleno.Interface;
using FFImageLoading.Forms;
using _belleno.Converters;
using _belleno.Remote;
using _belleno.Background;
using System.Net.Http.Headers;
using System.Net.Http;
using _belleno.Model.AttendanceControl;
using RestSharp;
using Com.OneSignal.Abstractions;
using _belleno.Model;
using _belleno.Model.Sales;
using SkiaSharp;
using Newtonsoft.Json;

using _belleno.Model.Evaluation;
using _belleno.CustomRenderers.Markers;
using _belleno.Fonts;
using _belleno.ViewModel.Component;
using System.Windows.Input;
using FFImageLoading;

using Rg.Plugins.Popup.Extensions;
using _belleno.ViewModel.OfflineMode;
using _belleno.Effects;
using Xamarin.Essentials;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportFreight : ViewBase
    {
        #region Actions
        void SetSalesmanDefaulFilter()
        // Set default Filter
        {
            
            // When the stored selection equals RegisterParams.SalesmanDefaultFilter, the logged-in
            // user's name is shown instead. For example, if the default is selected and UserName
            // is "Ana", LabelBy shows "Ana"; otherwise it shows the selected salesman's name.
            LabelBy.Text = RegisterParams.SelectedSalesmanNameFilter == RegisterParams.SalesmanDefaultFilter ? RegisterParams.UserName : RegisterParams.SelectedSalesmanNameFilter;
            LabelByHeader.Text = RegisterParams.UserName;

            // Precondition: ListSalesmansFilter must already contain an entry whose Name equals
            // LabelBy.Text. That entry is tinted orange in place, so the highlight shows in both
            // list views built from this list.
            _viewModelLW.ListSalesmansFilter.Where(x => x.Name == LabelBy.Text).FirstOrDefault().TintColor = "#fe8b00";

            // Where is deferred, so LW's source is a query over ListSalesmansFilter that is re-run
            // whenever it is enumerated. It yields every entry with the matching name, not just
            // the first.
            LW.ItemsSource = _viewModelLW.ListSalesmansFilter.Where(e => e.Name == LabelBy.Text);
            // The picker list gets the full salesman list, including the tinted entry.
            LWSalesman.ItemsSource = _viewModelLW.ListSalesmansFilter;


        }

        /// <summary>
        /// Returns true only when the service answered with a non-null result whose Status is true.
        /// Both failure paths null the view model lists, so callers must check the return value
        /// before using them.
        /// </summary>
        async Task<bool> ChargeData()
        // Charge Data
        {
            // The default-filter sentinel is sent as an empty string. Any other selection is sent
            // as stored, together with the two picker dates.
            var result = await remoteData.GetReportFreight(RegisterParams.SelectedSalesmanFilter == RegisterParams.SalesmanDefaultFilter ? string.Empty : RegisterParams.SelectedSalesmanFilter, DatePickerStart.Date, DatePickerEnd.Date);
            if (result != null)
            {
                if (result.Status)
                {
                    // The raw rows are kept as-is; the two rankings below are built from them.
                    _viewModelLW.ListTopFreights = result.ListTopFreight;

                    var listAux = new List<TopFreight>();
                    // Keeps one representative row per product: the first row in ListTopFreights
                    // carrying that product. Grouping already makes the keys distinct, so the
                    // listAux check never rejects one. For example, rows (A, 10), (B, 30), (A, 50)
                    // give representatives (A, 10) and (B, 30).
                    foreach (var pr in _viewModelLW.ListTopFreights.GroupBy(x => x.Product).Select(y => new { Product = y.Key, Count = y.Count() }))
                        if (listAux.Where(ew => ew.Product == pr.Product).FirstOrDefault() == null)
                            listAux.Add(_viewModelLW.ListTopFreights.Where(x => x.Product == pr.Product).FirstOrDefault());

                    // The ranking sorts on the representative row's TotalAmmountSolds, not on a
                    // per-product sum. In the example above, B (30) ranks before A (10).
                    _viewModelLW.ListProductsFilter = listAux.OrderByDescending(x => x.TotalAmmountSolds).ToList();


                    // A new list is needed here so that the client ranking does not inherit the
                    // product representatives.
                    listAux = new List<TopFreight>();
                    // Same first-row-per-key selection as for products, keyed by Client.
                    foreach (var pr in _viewModelLW.ListTopFreights.GroupBy(x => x.Client).Select(y => new { Client = y.Key, Count = y.Count() }))
                        if (listAux.Where(ew => ew.Client == pr.Client).FirstOrDefault() == null)
                            listAux.Add(_viewModelLW.ListTopFreights.Where(x => x.Client == pr.Client).FirstOrDefault());

                    // Clients are ranked descending by their first row's TotalAmmountSolds.
                    _viewModelLW.ListClientsFilter = listAux.OrderByDescending(x => x.TotalAmmountSolds).ToList();

                    return true;

                }
                else
                {
                    // Status false: every list, including the salesman filter and the commercial
                    // resumes, is cleared. After that the friendly message is shown and the method
                    // returns false.
                    _viewModelLW.ListCommercialResumes = null;
                    _viewModelLW.ListSalesmansFilter = null;
                    _viewModelLW.ListTopFreights = null;
                    _viewModelLW.ListProductsFilter = null;
                    _viewModelLW.ListClientsFilter = null;

                    // The alert is awaited, so false is returned only after the user dismisses it.
                    await DisplayAlert("", RegisterParams.DisplayFriendlyMenssage, AppResources.Ok);
                    return false;
                }

            }
            else
            {
                // With no result at all, the lists are cleared the same way, but no alert is
                // shown. Instead the page switches to its empty state: the empty label appears,
                // and the list, footer and options image are hidden.
                _viewModelLW.ListCommercialResumes = null;
                _viewModelLW.ListSalesmansFilter = null;
                _viewModelLW.ListTopFreights = null;
                _viewModelLW.ListProductsFilter = null;
                _viewModelLW.ListClientsFilter = null;

                LabelSearchLWEmpty.IsVisible = true;
                LW.IsVisible = false;
                StackLayoutFooter.IsVisible = false;
                ImageOptions.IsVisible = false;
                return false;
            }
        }

        #endregion

        #region Componentes
        /// <summary>
        /// Builds a single-label cell bound to the item's SalesmanName. The text colour follows the
        /// LabelTextColorDefault resource.
        /// </summary>
        object ViewCellSalesmanRenderer()
        {
            // TailTruncation keeps long names on one line, ending them with an ellipsis.
            var labelSalesmanName = new Label
            {
                Margin = new Thickness(5, 5, 0, 5),
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            labelSalesmanName.SetBinding(Label.TextProperty, new Binding("SalesmanName"));
            labelSalesmanName.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var TextCell = new ViewCell
            {
                View = labelSalesmanName
            };

            return TextCell;
        }

        /// <summary>
        /// Builds the phone card cell. A shadowed Frame holds a horizontal row: the flag image, a
        /// vertical stack and the plus image. The vertical stack holds the name row above the
        /// amount and volume row.
        /// </summary>
        object ViewCellButtonRenderer()
        {

            Image imgFlag;
            Image imgPlusMinus;

            imgPlusMinus = new Image
            {
                WidthRequest = 15,
                HeightRequest = 15,

                Source = "arrowPlus.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };

            imgFlag = new Image
            {
                WidthRequest = 20,
                HeightRequest = 20,
                Source = "arrowDownSales.png",
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
            };


            #region StackLayout 1

            var StackLayoutButton = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Horizontal
            };

            var labelTextSalesman = new Label
            {
                Margin = new Thickness(5, 5, 0, 5),
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,

            };


            // The binding path is chosen when the cell is built: Client when ReportLabel equals
            // ClientLabel, otherwise Product. Cells already created keep the path they were given.
            labelTextSalesman.SetBinding(Label.TextProperty, new Binding(RegisterParams.ReportLabel == RegisterParams.ClientLabel ? "Client" : "Product"));
            labelTextSalesman.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            StackLayoutButton.Children.Add(labelTextSalesman);

            #endregion

            #region StackLayout 2

            var StackLayoutButton2 = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var labelTextSalesmanCant = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontFamily = "Oxygen-Bold",
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
            };


            // Shows the item's TotalAmmountSoldsFormated in bold. It is followed by a fixed
            // AppResources.Volumen caption in the same colour.
            labelTextSalesmanCant.SetBinding(Label.TextProperty, new Binding("TotalAmmountSoldsFormated"));
            labelTextSalesmanCant.SetDynamicResource(Label.TextColorProperty, "GridViewSubTitleResumenFinanciero");

            var labelTextSalesmanBs = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                Text = AppResources.Volumen
            };

            labelTextSalesmanBs.SetDynamicResource(Label.TextColorProperty, "GridViewSubTitleResumenFinanciero");

            StackLayoutButton2.Children.Add(labelTextSalesmanCant);
            StackLayoutButton2.Children.Add(labelTextSalesmanBs);

            #endregion

            #region FirstLayout

            var StackLayoutFirs = new StackLayout
            {
                Spacing = 5,
                Orientation = StackOrientation.Vertical
            };

            StackLayoutFirs.Children.Add(StackLayoutButton);
            StackLayoutFirs.Children.Add(StackLayoutButton2);

            #endregion

            #region SecondsLayout

            // The background colour is read from the application resources once, with a cast.
            // Unlike SetDynamicResource, it does not follow later resource changes. The Frame
            // below uses the same key, so the inner row and the card match.
            var StackLayoutSeconds = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = (Color)Application.Current.Resources["BackgroundColorCardView"],
                Orientation = StackOrientation.Horizontal
            };

            StackLayoutSeconds.Children.Add(imgFlag);
            StackLayoutSeconds.Children.Add(StackLayoutFirs);
            // Child order fixes the layout left to right: flag, text stack, then the plus image at
            // the end.
            StackLayoutSeconds.Children.Add(imgPlusMinus);

            #endregion

            #region ThirdLayout

            // The Frame adds the shadow and the 10/5/10/10 outer margin that spaces the cards
            // apart in the list.
            var StackLayoutContainer = new Frame
            {
                Margin = new Thickness(10, 5, 10, 10),
                HasShadow = true,

                CornerRadius = 0,
                Padding = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["BackgroundColorCardView"],
                Content = StackLayoutSeconds
            };

            #endregion

            #region Listviewcell

            var TextCell = new ViewCell
            {
                View = StackLayoutContainer
            };

            #endregion
            return TextCell;
        }

        /// <summary>
        /// Tablet version of ViewCellButtonRenderer, with the same structure and bindings. Only
        /// sizes differ: flag 25 instead of 20 with a 20/10 side margin, name font 16 instead of
        /// 14, and amount font 14 instead of 12. Changes to the card layout or its bindings need to
        /// be made in both methods.
        /// </summary>
        object ViewCellButtonRendererTablet()
        {

            Image imgFlag;
            Image imgPlusMinus;

            imgFlag = new Image
            {
                WidthRequest = 25,
                HeightRequest = 25,
                Source = "arrowDownSales.png",
                Margin = new Thickness(20, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
            };

            imgPlusMinus = new Image
            {
                WidthRequest = 15,
                HeightRequest = 15,

                Source = "arrowPlus.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };

            #region StackLayout 1

            var StackLayoutButton = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Horizontal
            };

            var labelTextSalesman = new Label
            {
                Margin = new Thickness(5, 5, 0, 5),
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };


            // Same Client or Product path choice as the phone cell, read when this cell is built.
            labelTextSalesman.SetBinding(Label.TextProperty, new Binding(RegisterParams.ReportLabel == RegisterParams.ClientLabel ? "Client" : "Product"));
            labelTextSalesman.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            StackLayoutButton.Children.Add(labelTextSalesman);

            #endregion

            #region StackLayout 2

            var StackLayoutButton2 = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var labelTextSalesmanCant = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontFamily = "Oxygen-Bold",
                FontSize = 14,

                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
            };


            labelTextSalesmanCant.SetBinding(Label.TextProperty, new Binding("TotalAmmountSoldsFormated"));
            labelTextSalesmanCant.SetDynamicResource(Label.TextColorProperty, "GridViewSubTitleResumenFinanciero");

            var labelTextSalesmanBs = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                Text = AppResources.Volumen
            };


            labelTextSalesmanBs.SetDynamicResource(Label.TextColorProperty, "GridViewSubTitleResumenFinanciero");

            StackLayoutButton2.Children.Add(labelTextSalesmanCant);
            StackLayoutButton2.Children.Add(labelTextSalesmanBs);

            #endregion

            #region FirstLayout

            var StackLayoutFirs = new StackLayout
            {
                Spacing = 5,
                Orientation = StackOrientation.Vertical
            };

            StackLayoutFirs.Children.Add(StackLayoutButton);
            StackLayoutFirs.Children.Add(StackLayoutButton2);

            #endregion

            #region SecondsLayout

            var StackLayoutSeconds = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = (Color)Application.Current.Resources["BackgroundColorCardView"],
                Orientation = StackOrientation.Horizontal
            };

            StackLayoutSeconds.Children.Add(imgFlag);
            StackLayoutSeconds.Children.Add(StackLayoutFirs);
            StackLayoutSeconds.Children.Add(imgPlusMinus);

            #endregion

            #region ThirdLayout

            var StackLayoutContainer = new Frame
            {
                Margin = new Thickness(10, 5, 10, 10),
                HasShadow = true,

                CornerRadius = 0,
                Padding = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["BackgroundColorCardView"],
                Content = StackLayoutSeconds
            };

            #endregion

            #region Listviewcell

            var TextCell = new ViewCell
            {
                View = StackLayoutContainer
            };

            #endregion
            return TextCell;
        }

        #endregion
    }
}
