/*
 * Builds the page in code: a header with filter and close taps, a hidden total, empty panel and
 * list, a visible loading image, and a floating new-sale button.
 */
using System;
using _belleno.Common;
using FFImageLoading.Forms;
using FFImageLoading.Cache;
using Rg.Plugins.Popup.Services;
using System.Linq;
using Xamarin.Forms;

namespace _belleno.View.Commercial
{
    public partial class ListHistoryCommercial : ViewBase
    {
        private Label LabelTotal;
        private StackLayout LabelEmpty;
        private CachedImage ImageLoading;
        /// <summary>
        /// Rows come from OrderRowTemplate, and each appearing item raises LW_ItemAppearing.
        /// </summary>
        private ListView LW;
        private Frame ImageNew;

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");

            var titleLabel = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Histórico comercial",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var filterLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE8B6"
            };
            filterLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var filterTap = new TapGestureRecognizer();
            filterTap.Tapped += TapGestureRecognizerFilter_Tapped;
            filterLabel.GestureRecognizers.Add(filterTap);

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

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            CompressedLayout.SetIsHeadless(header, true);
            header.Children.Add(titleLabel);
            header.Children.Add(filterLabel);
            header.Children.Add(closeLabel);

            LabelTotal = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                IsVisible = false
            };
            LabelTotal.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            var emptyIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            emptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            var emptyText = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            emptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            LabelEmpty = new StackLayout
            {
                IsVisible = false,
                Spacing = 25,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            LabelEmpty.Children.Add(emptyIcon);
            LabelEmpty.Children.Add(emptyText);

            ImageLoading = new CachedImage
            {
                CacheType = CacheType.All,
                HeightRequest = 12,
                Source = "loading",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 12
            };

            LW = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None
            };
            LW.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
            LW.ItemAppearing += LW_ItemAppearing;
            var itemTemplateLoader = new OrderRowTemplate { root = this };
            LW.ItemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);

            var body = new StackLayout();
            body.Children.Add(header);
            body.Children.Add(LabelTotal);
            body.Children.Add(LabelEmpty);
            body.Children.Add(ImageLoading);
            body.Children.Add(LW);

            var container = new ContentView
            {
                Content = body
            };

            var newSaleLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 28,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE145",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };

            ImageNew = new Frame
            {
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                WidthRequest = 40,
                Clip = new Xamarin.Forms.Shapes.EllipseGeometry
                {
                    Center = new Point(20, 20),
                    RadiusX = 20,
                    RadiusY = 20
                },
                Content = newSaleLabel
            };
            ImageNew.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelHeaderFlow");
            var newSaleTap = new TapGestureRecognizer();
            newSaleTap.Tapped += TapGestureRecognizernewSale_Tapped;
            ImageNew.GestureRecognizers.Add(newSaleTap);

            var layout = new RelativeLayout
            {
                Margin = new Thickness(10)
            };
            layout.Children.Add(container,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));
            layout.Children.Add(ImageNew,
                xConstraint: Constraint.RelativeToParent(parent => parent.Width - 55),
                yConstraint: Constraint.RelativeToParent(parent => parent.Height - 55));

            Content = layout;
        }
    }
}
