/*
 * Builds the product page in code: a title bar over a header, search bar, empty message, loading
 * image, list and legend, plus two floating buttons. Only the title bar and loading image start
 * visible.
 */
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Model;
using FFImageLoading;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    public partial class ListProduct : ViewBase
    {
        private StackLayout StackLayoutSearch, StackLayoutHeader, StackLayoutFooter, LabelSearchLWEmpty;
        private EntrySystem EntrySearch;
        private CheckBox CheckBoxActives;
        private FFImageLoading.Forms.CachedImage ImageLoading;
        private ListView LW;
        /// <summary>
        /// Both are 40-unit circles placed 55 units from the right edge, and the catalog button
        /// sits 50 units above the new-product button.
        /// </summary>
        private Frame ImageNew, ImageCatalog;

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");

            var rootLayout = new RelativeLayout { Margin = new Thickness(10) };

            var container = new ContentView();
            RelativeLayout.SetHeightConstraint(container, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(container, Constraint.RelativeToParent(parent => parent.Width));

            var mainLayout = new StackLayout();
            CompressedLayout.SetIsHeadless(mainLayout, true);

            // Title bar
            var titleBar = new StackLayout { Orientation = StackOrientation.Horizontal };
            var titleStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical
            };
            var titleLabel = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Produtos e Serviços"
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            titleStack.Children.Add(titleLabel);
            titleBar.Children.Add(titleStack);

            var closeLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            closeLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += Back_Clicked;
            closeLabel.GestureRecognizers.Add(closeTap);
            titleBar.Children.Add(closeLabel);
            mainLayout.Children.Add(titleBar);

            // Header
            StackLayoutHeader = new StackLayout { IsVisible = false };
            var quantityLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                LineBreakMode = LineBreakMode.NoWrap
            };
            quantityLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            var quantitySpan = new Span();
            quantitySpan.SetBinding(Span.TextProperty, "QuantityProduct");
            var quantityText = new FormattedString();
            quantityText.Spans.Add(quantitySpan);
            quantityText.Spans.Add(new Span { Text = " produtos ativos" });
            quantityLabel.FormattedText = quantityText;
            StackLayoutHeader.Children.Add(quantityLabel);

            var filterRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            CheckBoxActives = new CheckBox
            {
                Margin = new Thickness(-5, 0),
                HorizontalOptions = LayoutOptions.End,
                IsChecked = true
            };
            CheckBoxActives.CheckedChanged += CheckBox_CheckedChanged;
            CheckBoxActives.SetDynamicResource(CheckBox.ColorProperty, "LabelColorSystem");
            filterRow.Children.Add(CheckBoxActives);

            var activesLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Mostrar somente ativos"
            };
            activesLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            var activesTap = new TapGestureRecognizer();
            activesTap.Tapped += TapGestureRecognizerCheckBoxActives_Tapped;
            activesLabel.GestureRecognizers.Add(activesTap);
            filterRow.Children.Add(activesLabel);

            var searchLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 25,
                Text = "\uE8B6"
            };
            searchLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            var searchTap = new TapGestureRecognizer();
            searchTap.Tapped += TapGestureRecognizerSearch_Tapped;
            searchLabel.GestureRecognizers.Add(searchTap);
            filterRow.Children.Add(searchLabel);
            StackLayoutHeader.Children.Add(filterRow);
            mainLayout.Children.Add(StackLayoutHeader);

            // Search bar
            StackLayoutSearch = new StackLayout
            {
                HeightRequest = 50,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };
            var backSearchLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 18,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE317"
            };
            backSearchLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            var backSearchTap = new TapGestureRecognizer();
            backSearchTap.Tapped += TapGestureRecognizerBackSearch_Tapped;
            backSearchLabel.GestureRecognizers.Add(backSearchTap);
            StackLayoutSearch.Children.Add(backSearchLabel);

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
            mainLayout.Children.Add(StackLayoutSearch);

            // Empty list message
            LabelSearchLWEmpty = new StackLayout
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var emptyIconLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            emptyIconLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelSearchLWEmpty.Children.Add(emptyIconLabel);
            var emptyTextLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            emptyTextLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelSearchLWEmpty.Children.Add(emptyTextLabel);
            mainLayout.Children.Add(LabelSearchLWEmpty);

            // Loading image
            ImageLoading = new FFImageLoading.Forms.CachedImage
            {
                CacheType = FFImageLoading.Cache.CacheType.All,
                HeightRequest = 12,
                Source = "loading",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 12
            };
            mainLayout.Children.Add(ImageLoading);

            // Product list
            LW = new ListView
            {
                HasUnevenRows = true,
                IsVisible = false
            };
            LW.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");
            LW.ItemAppearing += LW_ItemAppearing;
            LW.ItemTemplate = CreateProductItemTemplate();
            mainLayout.Children.Add(LW);

            // Footer legend
            StackLayoutFooter = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End
            };
            var activeLegendLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap
            };
            var activeBullet = new Span { Text = "•" };
            activeBullet.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");
            var activeText = new Span { Text = " Ativos" };
            activeText.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            var activeLegend = new FormattedString();
            activeLegend.Spans.Add(activeBullet);
            activeLegend.Spans.Add(activeText);
            activeLegendLabel.FormattedText = activeLegend;
            StackLayoutFooter.Children.Add(activeLegendLabel);

            var inactiveLegendLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap
            };
            var inactiveBullet = new Span { Text = "•" };
            inactiveBullet.SetDynamicResource(Span.TextColorProperty, "LabelRed");
            var inactiveText = new Span { Text = " Inativos" };
            inactiveText.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            var inactiveLegend = new FormattedString();
            inactiveLegend.Spans.Add(inactiveBullet);
            inactiveLegend.Spans.Add(inactiveText);
            inactiveLegendLabel.FormattedText = inactiveLegend;
            StackLayoutFooter.Children.Add(inactiveLegendLabel);
            mainLayout.Children.Add(StackLayoutFooter);

            container.Content = mainLayout;
            ((System.Collections.Generic.ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(container);

            // Catalog button
            ImageCatalog = new Frame
            {
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                IsVisible = false,
                WidthRequest = 40,
                Clip = new Xamarin.Forms.Shapes.EllipseGeometry
                {
                    Center = new Point(20, 20),
                    RadiusX = 20,
                    RadiusY = 20
                }
            };
            ImageCatalog.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");
            RelativeLayout.SetXConstraint(ImageCatalog, Constraint.RelativeToParent(parent => parent.Width - 55));
            RelativeLayout.SetYConstraint(ImageCatalog, Constraint.RelativeToParent(parent => parent.Height - 105));
            var catalogTap = new TapGestureRecognizer();
            catalogTap.Tapped += TapGestureRecognizerCatalog_TappedAsync;
            ImageCatalog.GestureRecognizers.Add(catalogTap);
            ImageCatalog.Content = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE80D",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            ((System.Collections.Generic.ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(ImageCatalog);

            // New product button
            ImageNew = new Frame
            {
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                IsVisible = false,
                WidthRequest = 40,
                Clip = new Xamarin.Forms.Shapes.EllipseGeometry
                {
                    Center = new Point(20, 20),
                    RadiusX = 20,
                    RadiusY = 20
                }
            };
            ImageNew.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");
            RelativeLayout.SetXConstraint(ImageNew, Constraint.RelativeToParent(parent => parent.Width - 55));
            RelativeLayout.SetYConstraint(ImageNew, Constraint.RelativeToParent(parent => parent.Height - 55));
            var newTap = new TapGestureRecognizer();
            newTap.Tapped += TapGestureRecognizerNovoProduct_TappedAsync;
            ImageNew.GestureRecognizers.Add(newTap);
            ImageNew.Content = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 28,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE145",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            ((System.Collections.Generic.ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(ImageNew);

            Content = rootLayout;
        }
    }
}
