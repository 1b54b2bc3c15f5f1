/*
 * Builds in code the card view for one product in a sale-flow list: a rounded frame around a
 * five-row, three-column grid that shows the photo, name, brand and category, unit and stock, a
 * sale detail and a hint, with a column of quantity controls on the right. Data values come from
 * bindings resolved against whatever BindingContext the card receives, while most colors come from
 * dynamic resources, so later resource changes reach cards already built. Taps go to handlers on
 * the owning SaleFlowProduct page through the root field, which must be set before
 * LoadDataTemplate runs.
 */
using _belleno.Common;
using System;
using Xamarin.Forms;

namespace _belleno.View.Commercial
{
	public partial class SaleFlowProduct : ViewBase
	{
        private sealed partial class ProductCardTemplate
        {
            /// <summary>
            /// Owning page whose tap handlers the card subscribes to; LoadDataTemplate dereferences
            /// it four times, so a null root throws while the template loads.
            /// </summary>
            internal SaleFlowProduct root;

            /// <summary>
            /// Creates a new, unshared view tree on every call and returns it typed as object;
            /// nothing is cached, so each card gets its own recognizers, bindings and spans.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    Padding = new Thickness(5),
                    CornerRadius = 10f,
                    HasShadow = false
                };
                // A dynamic resource lookup rather than a fixed color keeps the card background
                // tied to whatever the resource key currently holds.
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDashLight");
                // A tap on the card as a whole goes to the page's item handler; the photo, add and
                // less labels attach separate recognizers of their own.
                var itemTap = new TapGestureRecognizer();
                itemTap.Tapped += root.TapGestureRecognizerItem_Tapped;
                frame.GestureRecognizers.Add(itemTap);

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0d
                };
                // Columns are 52 wide for the 50-unit photo, the remaining width for text, and 45
                // for the quantity stack.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(52) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });
                // Rows 0 and 3 size to their content (name and sale detail), while rows 1, 2 and 4
                // are fixed at 25, so longer wrapped brand, stock or hint text does not make those
                // rows taller.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });

                // Product photo
                var image = new Image
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 50d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Clip = new Xamarin.Forms.Shapes.EllipseGeometry
                    {
                        Center = new Point(25, 25),
                        RadiusX = 25d,
                        RadiusY = 25d
                    }
                };
                // Spanning rows 0 and 1 in column 0 puts the photo beside the name and brand
                // lines; the clip ellipse, centered at (25, 25) with radius 25, matches the 50
                // HeightRequest and trims the photo to a 50 by 50 circle.
                Grid.SetRowSpan(image, 2);
                // AutomationId, opacity and source all come from the bound item, so each photo
                // element carries its product's id.
                image.SetBinding(Element.AutomationIdProperty, "ProductId");
                image.SetBinding(VisualElement.OpacityProperty, "PhotoThumbnail1Opacity");
                image.SetBinding(Image.SourceProperty, "PhotoThumbnail1");
                // The photo gets its own recognizer and handler, separate from the frame's item
                // tap.
                var photoTap = new TapGestureRecognizer();
                photoTap.Tapped += root.TapGestureRecognizerPhoto_Tapped;
                image.GestureRecognizers.Add(photoTap);
                grid.Children.Add(image);

                // Product name
                var nameLabel = new Label
                {
                    Margin = new Thickness(5, 10, 0, 0),
                    FontSize = 14d,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // Name sits in row 0, column 1; besides the text, its font family and text color
                // are bound, so the item decides how the name is styled.
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.FontFamilyProperty, "FontActiveInSale");
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetBinding(Label.TextColorProperty, "ImageActiveInSale");
                grid.Children.Add(nameLabel);

                // Brand | Category
                var brandLabel = new Label
                {
                    Margin = new Thickness(5, 0),
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12d,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(brandLabel, 1);
                Grid.SetColumn(brandLabel, 1);
                // Three spans let the bound brand and category sit on either side of a literal
                // separator inside one label; each span takes the LabelGray resource color.
                var brandText = new FormattedString();
                var brandSpan = new Span();
                brandSpan.SetBinding(Span.TextProperty, "Brand");
                brandSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                brandText.Spans.Add(brandSpan);
                var brandSeparatorSpan = new Span { Text = " | " };
                brandSeparatorSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                brandText.Spans.Add(brandSeparatorSpan);
                var categorySpan = new Span();
                categorySpan.SetBinding(Span.TextProperty, "Category");
                categorySpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                brandText.Spans.Add(categorySpan);
                brandLabel.FormattedText = brandText;
                grid.Children.Add(brandLabel);

                // Unit | Stock
                var stockLabel = new Label
                {
                    Margin = new Thickness(5, 0),
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12d,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(stockLabel, 2);
                Grid.SetColumn(stockLabel, 1);
                // Same span pattern for unit and stock, except the stock quantity span binds its
                // color to ColorStockNegative instead of the shared gray, so the item can color
                // that number on its own.
                var stockText = new FormattedString();
                var unitSpan = new Span();
                unitSpan.SetBinding(Span.TextProperty, "TypeUnit");
                unitSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                stockText.Spans.Add(unitSpan);
                var stockCaptionSpan = new Span { Text = " | Saldo " };
                stockCaptionSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                stockText.Spans.Add(stockCaptionSpan);
                var quantityStockSpan = new Span();
                quantityStockSpan.SetBinding(Span.TextProperty, "QuantityStock");
                quantityStockSpan.SetBinding(Span.TextColorProperty, "ColorStockNegative");
                stockText.Spans.Add(quantityStockSpan);
                stockLabel.FormattedText = stockText;
                grid.Children.Add(stockLabel);

                // Sale detail
                var detailLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    FontFamily = "Oxygen-Regular",
                    FontSize = 11d,
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Row 3 spans columns 0 and 1, so the detail text also uses the width below the
                // photo; being an Auto row, it grows with wrapped text.
                Grid.SetRow(detailLabel, 3);
                Grid.SetColumnSpan(detailLabel, 2);
                detailLabel.SetBinding(Label.TextProperty, "ItemSaleDetail");
                detailLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                grid.Children.Add(detailLabel);

                // Options hint
                var hintLayout = new StackLayout
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                // Row 4 also spans the first two columns; the bullet's color binds to the same
                // ImageActiveInSale property as the name, while the hint text stays on the gray
                // resource.
                Grid.SetRow(hintLayout, 4);
                Grid.SetColumnSpan(hintLayout, 2);
                var bulletLabel = new Label
                {
                    FontSize = 20d,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = "•",
                    VerticalTextAlignment = TextAlignment.Center
                };
                bulletLabel.SetBinding(Label.TextColorProperty, "ImageActiveInSale");
                hintLayout.Children.Add(bulletLabel);
                var hintLabel = new Label
                {
                    Margin = new Thickness(5, 4, 0, 0),
                    FontFamily = "Oxygen-Regular",
                    FontSize = 9d,
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = "Toque para mais opções",
                    VerticalTextAlignment = TextAlignment.Center
                };
                hintLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                hintLayout.Children.Add(hintLabel);
                grid.Children.Add(hintLayout);

                // Quantity controls
                var quantityLayout = new StackLayout();
                // Spanning all five rows in column 2, the stack holds the add label, the bound
                // QuantityEntry text and the less label from top to bottom.
                Grid.SetRowSpan(quantityLayout, 5);
                Grid.SetColumn(quantityLayout, 2);

                // The Text is a single character code drawn with the MaterialIconsRegular font
                // family, so changing either the font or the code changes the icon shown.
                var addLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    FontFamily = "MaterialIconsRegular",
                    FontSize = 25d,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "\uE147"
                };
                addLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                // The add label has no IsEnabled binding, unlike the less label below, so its
                // enabled state is not driven by the item.
                var addTap = new TapGestureRecognizer();
                addTap.Tapped += root.TapGestureRecognizerItemAdd_Tapped;
                addLabel.GestureRecognizers.Add(addTap);
                quantityLayout.Children.Add(addLabel);

                var quantityLabel = new Label
                {
                    FontFamily = "Oxygen-Bold",
                    FontSize = 14d,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                quantityLabel.SetBinding(Label.TextProperty, "QuantityEntry");
                quantityLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                quantityLayout.Children.Add(quantityLabel);

                var lessLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    FontFamily = "MaterialIconsRegular",
                    FontSize = 25d,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "\uE15C",
                    VerticalOptions = LayoutOptions.Start
                };
                // Enabled state follows the item's InSale value, while opacity binds separately to
                // ImageActiveOpacity, so how dimmed the label looks depends on that property
                // rather than on IsEnabled.
                lessLabel.SetBinding(VisualElement.IsEnabledProperty, "InSale");
                lessLabel.SetBinding(VisualElement.OpacityProperty, "ImageActiveOpacity");
                lessLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                var lessTap = new TapGestureRecognizer();
                lessTap.Tapped += root.TapGestureRecognizerItemLess_Tapped;
                lessLabel.GestureRecognizers.Add(lessTap);
                quantityLayout.Children.Add(lessLabel);

                grid.Children.Add(quantityLayout);

                // The frame is the root handed back to the caller; the grid and every child added
                // above come with it.
                frame.Content = grid;
                return frame;
            }
        }
    }
}
