/*
 * Builds one row of the client list in code: a rounded frame holding a three-column grid with the
 * client's initials, name, details and a pendency icon, all bound to the row's item.
 * LoadDataTemplate creates a fresh cell each time it is called and wires taps back to handlers on
 * the owning page held in root. Colours come from dynamic resources, and the pendency icon and the
 * loading image share one grid cell, with IsVisibleLoading choosing which one shows.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using _belleno.Common;
using _belleno.Custom;
using _belleno.Service;

namespace _belleno.View.Commercial {
	public partial class ListClient : ViewBase {
		private sealed partial class ItemTemplateLoader {
			internal object[] parentValues;
			/// <summary>
			/// Owning page; its tap handlers are attached to every cell built here, and its
			/// resources are searched first for the converter.
			/// </summary>
			internal ListClient root;

			/// <summary>
			/// Builds a new cell and a new view tree on each call, so no controls are shared
			/// between rows; the cell inherits the item as its binding context, so binding paths
			/// below are properties of that item.
			/// </summary>
			internal object LoadDataTemplate() {
				var cell = new ViewCell();
				INameScope nameScope = new NameScope();
				// Each cell gets its own name scope, so registering the pendency label's name
				// below does not clash between rows.
				NameScope.SetNameScope(cell, nameScope);

				var frame = new Frame {
					Margin = new Thickness(0d, 5d, 0d, 5d),
					Padding = new Thickness(5d),
					CornerRadius = 10f,
					HasShadow = false
				};
				// A dynamic resource rather than a fixed colour, so the background follows changes
				// to that resource while the cell is alive.
				frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");
				var itemTap = new TapGestureRecognizer();
				// Tapping anywhere on the frame goes to the page's item handler; the sender is
				// this frame.
				itemTap.Tapped += root.LW_ItemTapped;
				frame.GestureRecognizers.Add(itemTap);

				var grid = new Grid {
					Margin = new Thickness(0d, 10d, 0d, 10d),
					RowSpacing = 0d
				};
				// Fixed 50-unit column for the initials, a star column for the text, and a fixed
				// 60-unit column for the financial label and pendency icon.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
				// Only row 0 is declared; children placed in row 1 rely on the Grid adding that
				// row itself.
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var initials = new InitialsView {
					HeightRequest = 40d,
					WidthRequest = 40d
				};
				initials.SetBinding(InitialsView.NameProperty, "Name");
				// Spanning two rows centres the initials beside both the name line and the details
				// block.
				Grid.SetRowSpan(initials, 2);
				grid.Children.Add(initials);

				var nameLabel = new Label {
					FontFamily = "Oxygen-Regular",
					FontSize = 14,
					LineBreakMode = LineBreakMode.CharacterWrap
				};
				Grid.SetColumn(nameLabel, 1);
				var nameText = new FormattedString();
				var statusSpan = new Span { Text = "• " };
				// The dot's colour binds straight to ImageActive with no converter, so that
				// property has to supply a colour value.
				statusSpan.SetBinding(Span.TextColorProperty, "ImageActive");
				nameText.Spans.Add(statusSpan);
				var nameSpan = new Span();
				nameSpan.SetBinding(Span.TextProperty, "Name");
				nameSpan.SetDynamicResource(Span.TextColorProperty, "LabelTextColorDefault");
				nameText.Spans.Add(nameSpan);
				nameLabel.FormattedText = nameText;
				grid.Children.Add(nameLabel);

				var financialLabel = new Label {
					FontFamily = "Oxygen-Bold",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					Text = "Finan."
				};
				Grid.SetColumn(financialLabel, 2);
				financialLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
				grid.Children.Add(financialLabel);

				var details = new StackLayout {
					Margin = new Thickness(0d, 5d, 0d, 0d)
				};
				Grid.SetRow(details, 1);
				Grid.SetColumn(details, 1);

				var fantasyLabel = new Label {
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					LineBreakMode = LineBreakMode.TailTruncation
				};
				// The trade-name line shows only when IsLegalEntity is true, so other rows show
				// just the document and street line.
				fantasyLabel.SetBinding(VisualElement.IsVisibleProperty, "IsLegalEntity");
				fantasyLabel.SetBinding(Label.TextProperty, "NameFantasy");
				fantasyLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
				details.Children.Add(fantasyLabel);

				var addressLabel = new Label {
					LineBreakMode = LineBreakMode.TailTruncation
				};
				var addressText = new FormattedString();
				var documentSpan = new Span {
					FontFamily = "Oxygen-Regular",
					FontSize = 10
				};
				documentSpan.SetBinding(Span.TextProperty, "DocumentFormatted");
				documentSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
				addressText.Spans.Add(documentSpan);
				var separatorSpan = new Span {
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					Text = " | "
				};
				separatorSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
				addressText.Spans.Add(separatorSpan);
				var streetSpan = new Span {
					FontFamily = "Oxygen-Regular",
					FontSize = 10
				};
				streetSpan.SetBinding(Span.TextProperty, "StreetComplet");
				streetSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
				addressText.Spans.Add(streetSpan);
				addressLabel.FormattedText = addressText;
				details.Children.Add(addressLabel);
				grid.Children.Add(details);

				var imagePendency = new Label {
					FontFamily = "MaterialIconsRegular",
					FontSize = 22,
					HorizontalOptions = LayoutOptions.Center
				};
				// Registered in this cell's own scope, so the label can be found by name within
				// its row.
				nameScope.RegisterName("ImagePendency", imagePendency);
				if (imagePendency.StyleId == null)
					imagePendency.StyleId = "ImagePendency";
				Grid.SetRow(imagePendency, 1);
				Grid.SetColumn(imagePendency, 2);
				imagePendency.SetBinding(VisualElement.IsEnabledProperty, "ImagePendencyEnabled");
				object invertBoolConverter;
				// Looks up the converter in the page's resources first, then in the application's;
				// if neither has it, the cast gives null and the binding passes the value through
				// unconverted.
				if (!root.Resources.TryGetValue("invertBoolConverter", out invertBoolConverter))
					Application.Current.Resources.TryGetValue("invertBoolConverter", out invertBoolConverter);
				// Inverted, so the icon hides while IsVisibleLoading is true, and the loading
				// image in the same cell shows instead.
				imagePendency.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleLoading", converter: (IValueConverter)invertBoolConverter));
				imagePendency.Text = "\uE263";
				imagePendency.SetBinding(Label.TextColorProperty, "ImagePendencyColor");
				var pendencyTap = new TapGestureRecognizer();
				// The icon's own tap recognizer sends pendency taps to a separate page handler.
				pendencyTap.Tapped += root.TapGestureRecognizerPendency_Tapped;
				imagePendency.GestureRecognizers.Add(pendencyTap);
				grid.Children.Add(imagePendency);

				var loadingImage = new CachedImage {
					HeightRequest = 12d,
					WidthRequest = 12d,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetRow(loadingImage, 1);
				Grid.SetColumn(loadingImage, 2);
				loadingImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleLoading");
				// The image source is built from the string "loading" by the image library's own
				// converter.
				loadingImage.SetValue(CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("loading"));
				grid.Children.Add(loadingImage);

				frame.Content = grid;
				cell.View = frame;
				return cell;
			}
		}
	}
}
