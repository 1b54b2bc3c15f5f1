/*
 * Builds the row template for a product list in code, one cell per bound product item. Each row is
 * a rounded frame holding a three-column grid: a circular photo on the left, the name and a detail
 * line in the middle, and the currency and price on the right. Text and state come from bindings
 * to the item's properties, and colours mostly come from dynamic resources. Tapping the frame and
 * tapping the photo go to two separate handlers on this page.
 */
using _belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace _belleno.View.Commercial
{
	public partial class ListProduct : ViewBase
	{
		#region item template
		DataTemplate CreateProductItemTemplate ()
		{
			// The factory lambda runs once for each cell the list creates, so every row gets its
			// own views and gesture recognizers; a view can only have one parent, so they cannot
			// be shared between rows.
			return new DataTemplate (() => {
				// row container
				var tapItem = new TapGestureRecognizer ();
				tapItem.Tapped += LW_ItemTapped;

				var frame = new Frame {
					Margin = new Thickness (0, 5, 0, 5),
					Padding = new Thickness (5),
					CornerRadius = 10,
					HasShadow = false
				};
				// A dynamic resource, unlike a fixed colour, updates the row when the resource
				// dictionary entry changes at runtime.
				frame.SetDynamicResource (VisualElement.BackgroundColorProperty, "BackgroundColorResumeDashLight");
				frame.GestureRecognizers.Add (tapItem);

				var stack = new StackLayout { Spacing = 0 };

				var grid = new Grid { RowSpacing = 0 };
				// Column widths are 50 for the photo (matching its clip diameter), the remaining
				// space for the text, and 60 for currency and price.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (50) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (60) });
				grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
				// The second row is fixed at 25, so the detail and price lines do not grow the
				// cell.
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (25) });

				// round photo
				var tapPhoto = new TapGestureRecognizer ();
				tapPhoto.Tapped += TapGestureRecognizerPhoto_Tapped;

				// The ellipse clip is centred at (25, 25) with radius 25, giving a 50x50 circle
				// that matches HeightRequest 50 and the 50-wide column; changing one without the
				// others gives an oval or cropped photo.
				var photo = new Image {
					Aspect = Aspect.AspectFill,
					HeightRequest = 50,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Clip = new EllipseGeometry {
						Center = new Point (25, 25),
						RadiusX = 25,
						RadiusY = 25
					}
				};
				// No column is set, so the photo stays in column 0 and covers both rows.
				Grid.SetRowSpan (photo, 2);
				// The photo's AutomationId carries the bound item's ProductId.
				photo.SetBinding (Element.AutomationIdProperty, "ProductId");
				photo.SetBinding (VisualElement.OpacityProperty, "PhotoThumbnail1Opacity");
				photo.SetBinding (Image.SourceProperty, "PhotoThumbnail1");
				photo.GestureRecognizers.Add (tapPhoto);
				grid.Children.Add (photo);

				// name with status dot
				var dotSpan = new Span { Text = "• " };
				// The dot's colour is bound to ImageActive, so that property has to supply a Color
				// for the dot to show the status.
				dotSpan.SetBinding (Span.TextColorProperty, "ImageActive");
				var nameSpan = new Span ();
				nameSpan.SetBinding (Span.TextProperty, "Name");
				nameSpan.SetDynamicResource (Span.TextColorProperty, "LabelTextColorDefault");

				var lbName = new Label {
					FontFamily = "Oxygen-Regular",
					FontSize = 14,
					FormattedText = new FormattedString { Spans = { dotSpan, nameSpan } }
				};
				Grid.SetColumn (lbName, 1);
				grid.Children.Add (lbName);

				// currency
				var lbCurrency = new Label {
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					Text = "R$"
				};
				lbCurrency.SetDynamicResource (Label.TextColorProperty, "LabelGray");
				// Row defaults to 0, putting the currency sign above the price in column 2.
				Grid.SetColumn (lbCurrency, 2);
				grid.Children.Add (lbCurrency);

				// unit | brand | category | stock
				var unitSpan = new Span ();
				unitSpan.SetBinding (Span.TextProperty, "TypeUnit");
				unitSpan.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				var separator1 = new Span { Text = " | " };
				separator1.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				var brandSpan = new Span ();
				brandSpan.SetBinding (Span.TextProperty, "Brand");
				brandSpan.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				var separator2 = new Span { Text = " | " };
				separator2.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				var categorySpan = new Span ();
				categorySpan.SetBinding (Span.TextProperty, "Category");
				categorySpan.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				var separator3 = new Span { Text = " | " };
				separator3.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				var stockSpan = new Span ();
				stockSpan.SetBinding (Span.TextProperty, "QuantityStock");
				// Only the stock span takes its colour from the item, through ColorStockNegative,
				// instead of the gray resource.
				stockSpan.SetBinding (Span.TextColorProperty, "ColorStockNegative");

				var lbDetail = new Label {
					Margin = new Thickness (0, 5, 0, 0),
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					LineBreakMode = LineBreakMode.TailTruncation,
					FormattedText = new FormattedString {
						Spans = { unitSpan, separator1, brandSpan, separator2, categorySpan, separator3, stockSpan }
					}
				};
				Grid.SetRow (lbDetail, 1);
				Grid.SetColumn (lbDetail, 1);
				grid.Children.Add (lbDetail);

				// price
				var lbPrice = new Label {
					FontFamily = "Oswald-Regular",
					FontSize = 14,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.TailTruncation
				};
				lbPrice.SetBinding (Label.TextProperty, "PriceDetail");
				lbPrice.SetDynamicResource (Label.TextColorProperty, "LabelHeaderFlow");
				Grid.SetRow (lbPrice, 1);
				Grid.SetColumn (lbPrice, 2);
				grid.Children.Add (lbPrice);

				stack.Children.Add (grid);
				frame.Content = stack;

				// The frame is wrapped in a ViewCell because a list's item template has to produce
				// a cell, not a bare view.
				return new ViewCell { View = frame };
			});
		}
		#endregion
	}
}
