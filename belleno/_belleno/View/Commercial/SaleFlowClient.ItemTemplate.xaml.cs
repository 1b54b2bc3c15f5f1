/*
 * Builds the client list's cell template in code rather than XAML. A rounded, tappable frame wraps
 * a three-column, two-row grid. The grid holds an initials badge, the client name, a fixed
 * "Finan." caption, a details stack (fantasy name, contact, then document and street), and a
 * status cell. In the status cell, a pendency icon and a loading image sit in the same spot and
 * take turns being visible based on IsVisibleLoading. Every binding is a string path resolved at
 * runtime against the list item, and the converter for the icon comes from FindConverter.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using _belleno.Common;
using _belleno.Custom;
using Rg.Plugins.Popup.Services;


namespace _belleno.View.Commercial
{
	public partial class SaleFlowClient : ViewBase {
		/// <summary>
		/// Creates a new cell on each call. Property names in the bindings are not checked at
		/// compile time, so renaming a model property requires updating the matching string here.
		/// </summary>
		private ViewCell LoadClientItemTemplate() {
			Frame frame = new Frame {
				Margin = new Thickness(0, 3, 0, 3),
				Padding = new Thickness(5),
				CornerRadius = 10f,
				HasShadow = false
			};
			// A dynamic resource makes the background follow later changes to the resource
			// dictionary, such as a theme swap.
			frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDashLight");
			TapGestureRecognizer itemTap = new TapGestureRecognizer();
			// The tap is attached to the frame, so a touch anywhere on the card raises
			// LW_ItemTapped.
			itemTap.Tapped += LW_ItemTapped;
			frame.GestureRecognizers.Add(itemTap);

			Grid grid = new Grid { RowSpacing = 0 };
			// The fixed 50 fits the 40-wide initials badge. The star column takes what remains
			// after the 50 and 60 columns and the grid's spacing.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			InitialsView initials = new InitialsView {
				HeightRequest = 40,
				VerticalOptions = LayoutOptions.Start,
				WidthRequest = 40
			};
			initials.SetBinding(InitialsView.NameProperty, "Name");
			// No column is set, so the badge sits in column 0 and spans both text rows.
			Grid.SetRowSpan(initials, 2);
			grid.Children.Add(initials);

			Label nameLabel = new Label {
				FontFamily = "Oxygen-Regular",
				FontSize = 14,
				LineBreakMode = LineBreakMode.WordWrap
			};
			Grid.SetColumn(nameLabel, 1);
			nameLabel.SetBinding(Label.TextProperty, "Name");
			nameLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			grid.Children.Add(nameLabel);

			Label financeLabel = new Label {
				FontFamily = "Oxygen-Bold",
				FontSize = 10,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.NoWrap,
				Text = "Finan."
			};
			Grid.SetColumn(financeLabel, 2);
			financeLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			grid.Children.Add(financeLabel);

			StackLayout detailsStack = new StackLayout { Margin = new Thickness(0, 5, 0, 0) };
			Grid.SetRow(detailsStack, 1);
			Grid.SetColumn(detailsStack, 1);

			Label fantasyNameLabel = new Label {
				FontFamily = "Oxygen-Bold",
				FontSize = 10,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			// Hidden children take no space in a StackLayout, so the lines below move up when
			// IsLegalEntity is false.
			fantasyNameLabel.SetBinding(VisualElement.IsVisibleProperty, "IsLegalEntity");
			fantasyNameLabel.SetBinding(Label.TextProperty, "NameFantasy");
			fantasyNameLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			detailsStack.Children.Add(fantasyNameLabel);

			Label contactLabel = new Label {
				FontFamily = "Oxygen-Bold",
				FontSize = 10,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			contactLabel.SetBinding(VisualElement.IsVisibleProperty, "IsContactDetail");
			contactLabel.SetBinding(Label.TextProperty, "ContactDetail");
			contactLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			detailsStack.Children.Add(contactLabel);

			Span documentSpan = new Span { FontFamily = "Oxygen-Regular", FontSize = 10 };
			documentSpan.SetBinding(Span.TextProperty, "DocumentFormatted");
			documentSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
			// The separator is constant text, so " | " still shows when the document or street
			// values are empty.
			Span separatorSpan = new Span { FontFamily = "Oxygen-Regular", FontSize = 10, Text = " | " };
			separatorSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
			Span streetSpan = new Span { FontFamily = "Oxygen-Regular", FontSize = 10 };
			streetSpan.SetBinding(Span.TextProperty, "StreetComplet");
			streetSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");

			Label addressLabel = new Label {
				LineBreakMode = LineBreakMode.WordWrap,
				FormattedText = new FormattedString { Spans = { documentSpan, separatorSpan, streetSpan } }
			};
			detailsStack.Children.Add(addressLabel);
			grid.Children.Add(detailsStack);

			Label pendencyLabel = new Label {
				FontFamily = "MaterialIconsRegular",
				FontSize = 22,
				HorizontalOptions = LayoutOptions.Center,
				Text = "\uE263"
			};
			// This shares row 1, column 2 with the loading image, and the inverted
			// IsVisibleLoading binding shows only one of them at a time.
			Grid.SetRow(pendencyLabel, 1);
			Grid.SetColumn(pendencyLabel, 2);
			// When ImagePendencyEnabled is false, the icon stays visible but does not react to
			// taps.
			pendencyLabel.SetBinding(VisualElement.IsEnabledProperty, "ImagePendencyEnabled");
			// If FindConverter returns null, the binding passes the raw IsVisibleLoading value
			// without inverting it.
			pendencyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleLoading", converter: FindConverter("invertBoolConverter")));
			pendencyLabel.SetBinding(Label.TextColorProperty, "ImagePendencyColor");
			TapGestureRecognizer pendencyTap = new TapGestureRecognizer();
			pendencyTap.Tapped += TapGestureRecognizerPendency_Tapped;
			pendencyLabel.GestureRecognizers.Add(pendencyTap);
			grid.Children.Add(pendencyLabel);

			CachedImage loadingImage = new CachedImage {
				HeightRequest = 12,
				HorizontalOptions = LayoutOptions.Center,
				Source = ImageSource.FromFile("loading"),
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 12
			};
			Grid.SetRow(loadingImage, 1);
			Grid.SetColumn(loadingImage, 2);
			loadingImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleLoading");
			grid.Children.Add(loadingImage);

			frame.Content = grid;
			return new ViewCell { View = frame };
		}

		/// <summary>
		/// Looks in the page's resources first, so a page-level entry wins over an
		/// application-level one with the same key. It returns null when the key is absent from
		/// both, or when the stored value is not an IValueConverter.
		/// </summary>
		private IValueConverter FindConverter(string key) {
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			return null;
		}
	}
}
