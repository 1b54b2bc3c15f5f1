/*
 * Builds the product selection page in code rather than markup. It lays out a title row with a
 * close icon, a row of tappable filter, sort and search icons, a hidden search bar, an empty-state
 * block, the product list and a totals footer bound by property name.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;
using Xamarin.Essentials;
using _belleno.CustomRenderers;
using FFImageLoading.Forms;

namespace _belleno.View.Commercial
{
    public partial class SaleFlowProduct : ViewBase
    {
        Label LabelTitle;
        Grid StackLayoutHeader;
        Label LabelSelectProdutcs;
        Label ImageSeach;
        Label ImageShowProductInList;
        Label ImageShowTypeProduct;
        Label ImagemOrderBy;
        Label ImagemFilterBrand;
        Label ImageFilterCategory;
        /// <summary>
        /// Starts hidden and shares grid column 7 with the category filter icon.
        /// </summary>
        CachedImage ImageLoadingLastSale;
        Label ImageLastSale;
        StackLayout StackLayoutSearch;
        EntrySystem EntrySearch;
        StackLayout StackLayoutLabelSearchLWEmpty;
        Label LabelLWEmpty;
        CollectionView LW;
        StackLayout StackLayoutResumoRodape;

        /// <summary>
        /// Builds the screen in code; LW and the footer labels bind by property name to the page's
        /// binding context, so renaming those properties breaks the totals.
        /// </summary>
        private void InitializeComponent()
        {
            Label CreateIcon(string fontFamily, double fontSize, string glyph, string colorKey, EventHandler tapped)
            {
                var label = new Label { FontFamily = fontFamily, FontSize = fontSize, Text = glyph };
                label.SetDynamicResource(Label.TextColorProperty, colorKey);
                if (tapped != null)
                {
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += tapped;
                    label.GestureRecognizers.Add(tap);
                }
                return label;
            }

            Label CreateCaption(string text)
            {
                var label = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = text,
                    VerticalTextAlignment = TextAlignment.End
                };
                label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                return label;
            }

            Label CreateValue(string path)
            {
                var label = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 20,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.Start
                };
                label.SetBinding(Label.TextProperty, new Binding(path));
                label.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                return label;
            }

            BoxView CreateSeparator(Thickness margin)
            {
                return new BoxView
                {
                    Margin = margin,
                    BackgroundColor = Color.FromRgba(211, 211, 211, 91),
                    HeightRequest = 1,
                    Opacity = 0.75
                };
            }

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");

            var headerTitle = new StackLayout { Orientation = StackOrientation.Horizontal };
            CompressedLayout.SetIsHeadless(headerTitle, true);
            LabelTitle = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap
            };
            LabelTitle.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            headerTitle.Children.Add(LabelTitle);
            headerTitle.Children.Add(CreateIcon("MaterialIconsRegular", 30, "\uE5CD", "LabelTextColorDefault", Back_Clicked));

            StackLayoutHeader = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = 100 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 25 }
                }
            };
            StackLayoutHeader.Children.Add(CreateIcon("MaterialIconsRegular", 22, "\uE317", "LabelGray", TapGestureRecognizerFilteredProducts_Tapped), 0, 0);

            LabelSelectProdutcs = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Itens"
            };
            LabelSelectProdutcs.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            StackLayoutHeader.Children.Add(LabelSelectProdutcs, 1, 0);

            ImageSeach = CreateIcon("MaterialIconsRegular", 22, "\uE8B6", "LabelHeaderFlow", TapGestureRecognizerSearch_Tapped);
            StackLayoutHeader.Children.Add(ImageSeach, 2, 0);

            ImageShowProductInList = CreateIcon("MaterialIconsRegular", 22, "\uE152", "LabelHeaderFlow", TapGestureRecognizerShowProductInList_Tapped);
            StackLayoutHeader.Children.Add(ImageShowProductInList, 3, 0);

            ImageShowTypeProduct = CreateIcon("MaterialIconsRegular", 22, "\uE241", "LabelHeaderFlow", ImageShowTypeProduct_Tapped);
            StackLayoutHeader.Children.Add(ImageShowTypeProduct, 4, 0);

            ImagemOrderBy = CreateIcon("MaterialIconsRegular", 22, "\uE053", "LabelHeaderFlow", TapGestureRecognizerShowOrderBy_Tapped);
            StackLayoutHeader.Children.Add(ImagemOrderBy, 5, 0);

            ImagemFilterBrand = CreateIcon("MaterialIconsOutlinedRegular", 22, "\uE1BD", "LabelHeaderFlow", ImagemFilterBrand_Tapped);
            StackLayoutHeader.Children.Add(ImagemFilterBrand, 6, 0);

            ImageFilterCategory = CreateIcon("MaterialIconsOutlinedRegular", 22, "\uE574", "LabelHeaderFlow", ImageFilterCategory_Tapped);
            StackLayoutHeader.Children.Add(ImageFilterCategory, 7, 0);

            ImageLoadingLastSale = new CachedImage
            {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 12,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
                Source = "loading",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 12
            };
            StackLayoutHeader.Children.Add(ImageLoadingLastSale, 7, 0);

            ImageLastSale = CreateIcon("MaterialIconsRegular", 22, "\uE873", "LabelHeaderFlow", TapGestureRecognizerLastSale_Tapped);
            StackLayoutHeader.Children.Add(ImageLastSale, 8, 0);

            StackLayoutSearch = new StackLayout
            {
                HeightRequest = 50,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };
            var backSearch = CreateIcon("MaterialIconsRegular", 22, "\uE317", "LabelGray", TapGestureRecognizerBackSearch_Tapped);
            backSearch.VerticalOptions = LayoutOptions.Center;
            StackLayoutSearch.Children.Add(backSearch);

            EntrySearch = new EntrySystem
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Filtrar"
            };
            EntrySearch.SetDynamicResource(Entry.PlaceholderColorProperty, "LabelPlaceHolder");
            EntrySearch.TextChanged += Entrysearchr_TextChanged;
            EntrySearch.SetDynamicResource(Entry.TextColorProperty, "LabelTextColorDefault");
            StackLayoutSearch.Children.Add(EntrySearch);

            StackLayoutLabelSearchLWEmpty = new StackLayout
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            CompressedLayout.SetIsHeadless(StackLayoutLabelSearchLWEmpty, true);
            var emptyIcon = CreateIcon("MaterialIconsRegular", 50, "\uE85A", "LabelGray", null);
            emptyIcon.HorizontalOptions = LayoutOptions.Center;
            StackLayoutLabelSearchLWEmpty.Children.Add(emptyIcon);

            LabelLWEmpty = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            LabelLWEmpty.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            StackLayoutLabelSearchLWEmpty.Children.Add(LabelLWEmpty);

            LW = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 5 }
            };
            LW.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
            var productTemplate = new ProductCardTemplate { root = this };
            LW.ItemTemplate = new DataTemplate(productTemplate.LoadDataTemplate);

            StackLayoutResumoRodape = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            StackLayoutResumoRodape.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResume");

            var footerLine = new BoxView { HeightRequest = 1, Opacity = 0.75 };
            footerLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResume");
            StackLayoutResumoRodape.Children.Add(footerLine);

            var summary = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 1.5 },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = 1.5 },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = 1.5 },
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            summary.Children.Add(CreateSeparator(new Thickness(0)), 0, 1, 0, 2);
            summary.Children.Add(CreateCaption("Produtos"), 1, 0);
            summary.Children.Add(CreateValue("QuantityProductAdd"), 1, 1);
            summary.Children.Add(CreateSeparator(new Thickness(0, 15, 0, 0)), 2, 3, 0, 2);
            summary.Children.Add(CreateCaption("Itens"), 3, 0);
            summary.Children.Add(CreateValue("QuantityItensAdd"), 3, 1);
            summary.Children.Add(CreateSeparator(new Thickness(0, 15, 0, 0)), 4, 5, 0, 2);
            summary.Children.Add(CreateCaption("Total R$"), 5, 0);
            summary.Children.Add(CreateValue("ValueFinalProductAddDetail"), 5, 1);

            var nextFlow = CreateIcon("MaterialIconsRegular", 45, "\uEAAA", "LabelHeaderFlow", TapGestureRecognizerNextFlow_Tapped);
            nextFlow.HorizontalOptions = LayoutOptions.End;
            nextFlow.VerticalOptions = LayoutOptions.Center;
            summary.Children.Add(nextFlow, 6, 7, 0, 2);

            StackLayoutResumoRodape.Children.Add(summary);

            Content = new StackLayout
            {
                Margin = new Thickness(10),
                Children =
                {
                    headerTitle,
                    StackLayoutHeader,
                    StackLayoutSearch,
                    StackLayoutLabelSearchLWEmpty,
                    LW,
                    StackLayoutResumoRodape
                }
            };
        }
    }
}
