/*
 * Builds one sale-item row in code and returns it. The row is a rounded frame around a grid, with
 * a circular product photo on the left. The right column holds the name, brand and category, and
 * unit and stock, and a sale-detail line runs under both columns. Every displayed value comes from
 * a binding against the row's binding context. Taps go to three handlers of this partial class:
 * edit for the whole frame, photo for the image, and delete for the icon label, which shows only
 * when ChangePermitted is true.
 */
using System;
using _belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    public partial class SaleFlowResume : ViewBase
    {
        /// <summary>
        /// Each call creates a new Frame and new gesture recognizers and caches nothing, so every
        /// row that is built gets its own controls.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var root = new Frame
            {
                CornerRadius = 10,
                HasShadow = false,
            };
            root.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDashLight");
            root.Padding = 5;
            // This recognizer sits on the frame itself, so a tap on any part of the row can raise
            // the edit handler. The photo and delete recognizers are attached to child elements
            // further down.
            var editTap = new TapGestureRecognizer();
            editTap.Tapped += TapGestureRecognizerItemEdit_Tapped;
            root.GestureRecognizers.Add(editTap);
            var StackLayoutItemTemplate = new StackLayout()
            {
                Spacing = 0,
            };
            var stackOption = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
            };
            // A headless layout is left out of the native view hierarchy, so visual properties
            // such as a background color or gesture recognizers must not be set on stackOption.
            CompressedLayout.SetIsHeadless(stackOption, true);
            var gridMenu = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
            };
            // The first column is 52 units wide, enough for the 50-unit photo. The second column
            // takes the rest of the width. Row 0 is sized to the name, and rows 1 to 3 are fixed
            // at 25 units each.
            gridMenu.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(52) });
            gridMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Absolute) });
            gridMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Absolute) });
            gridMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Absolute) });

            var imgProduct = new Image
            {
                Margin = new Thickness(0, 10, 0, 0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Clip = new EllipseGeometry
                {
                    Center = new Point(25, 25),
                    RadiusX = 25,
                    RadiusY = 25,
                }
            };
            // Spanning rows 0 and 1 keeps the photo beside both the name row and the brand row.
            Grid.SetRowSpan(imgProduct, 2);
            imgProduct.SetBinding(Element.AutomationIdProperty, new Binding("ProductId"));
            imgProduct.SetBinding(Image.SourceProperty, new Binding("PhotoThumbnail1"));
            var recognizer = new TapGestureRecognizer();
            recognizer.Tapped += TapGestureRecognizerPhoto_Tapped;
            imgProduct.GestureRecognizers.Add(recognizer);
            gridMenu.Children.Add(imgProduct);
            var stackName = new StackLayout
            {
                Margin = new Thickness(5, 10, 5, 0),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(stackName, 1);
            var labelFontActive = new Label { FontSize = 14, HorizontalOptions = LayoutOptions.StartAndExpand };
            // The font family and text color are bound to item properties, so the name's look can
            // change per item. The color comes from ImageActiveInSale.
            labelFontActive.SetBinding(Label.FontFamilyProperty, new Binding("FontActiveInSale"));
            labelFontActive.SetBinding(Label.TextProperty, new Binding("Name"));
            labelFontActive.SetBinding(Label.TextColorProperty, new Binding("ImageActiveInSale"));
            stackName.Children.Add(labelFontActive);

            var labelDelete = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = "\uE872",
            };
            // IsVisible follows ChangePermitted, which hides both the icon and its delete tap when
            // the item may not be changed.
            labelDelete.SetBinding(VisualElement.IsVisibleProperty, new Binding("ChangePermitted"));
            labelDelete.SetDynamicResource(Label.TextColorProperty, "LabelRed");
            var deleteTap = new TapGestureRecognizer();
            deleteTap.Tapped += TapGestureRecognizerItemDelete_Tapped;
            // The name label uses StartAndExpand and takes the spare width, which pushes this
            // label to the right end of the stack.
            labelDelete.GestureRecognizers.Add(deleteTap); stackName.Children.Add(labelDelete);
            gridMenu.Children.Add(stackName);


            var labelBrand = new Label
            {
                Margin = new Thickness(5, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(labelBrand, 1);
            Grid.SetColumn(labelBrand, 1);

            var txtBrand = new Span();
            txtBrand.SetBinding(Span.TextProperty, new Binding("Brand"));
            txtBrand.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            // Label.FormattedText is null by default, so it must be assigned before any spans are
            // added to it.
            labelBrand.FormattedText = new FormattedString();
            labelBrand.FormattedText.Spans.Add(txtBrand);

            // This literal separator yields text such as "Brand | Category" once the two bound
            // spans are filled.
            var txt2 = new Span { Text = " | " };
            txt2.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            labelBrand.FormattedText.Spans.Add(txt2);

            var txtCategory = new Span();
            txtCategory.SetBinding(Span.TextProperty, new Binding("Category"));
            txtCategory.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            labelBrand.FormattedText.Spans.Add(txtCategory);
            gridMenu.Children.Add(labelBrand);

            var labelTypeOption = new Label
            {
                Margin = new Thickness(5, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(labelTypeOption, 2);
            Grid.SetColumn(labelTypeOption, 1);

            var txtTypeOption = new Span();
            txtTypeOption.SetBinding(Span.TextProperty, new Binding("TypeUnit"));
            txtTypeOption.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            labelTypeOption.FormattedText = new FormattedString();
            labelTypeOption.FormattedText.Spans.Add(txtTypeOption);
            // As on the brand line, the unit and the stock detail are joined as "TypeUnit |
            // DetailStock".
            var txtSeparator2 = new Span { Text = " | " };
            txtSeparator2.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            labelTypeOption.FormattedText.Spans.Add(txtSeparator2);
            var txtDetailStock = new Span();
            txtDetailStock.SetBinding(Span.TextProperty, new Binding("DetailStock"));
            txtDetailStock.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            labelTypeOption.FormattedText.Spans.Add(txtDetailStock);
            gridMenu.Children.Add(labelTypeOption);

            var labelPurchase = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 11,
                HorizontalOptions = LayoutOptions.Start,
            };
            Grid.SetRow(labelPurchase, 3);
            // Spanning both columns in row 3 starts the detail line at the left edge, under the
            // photo.
            Grid.SetColumnSpan(labelPurchase, 2);
            labelPurchase.SetBinding(Label.TextProperty, new Binding("ItemSaleDetail"));

            labelPurchase.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            labelPurchase.VerticalOptions = LayoutOptions.FillAndExpand;
            gridMenu.Children.Add(labelPurchase);
            // The nesting is fixed here: the grid goes inside the headless horizontal stack, that
            // stack inside the vertical stack, and the vertical stack is the frame's content.
            stackOption.Children.Add(gridMenu);
            StackLayoutItemTemplate.Children.Add(stackOption);
            root.Content = StackLayoutItemTemplate;
            return root;
        }

    }
}
