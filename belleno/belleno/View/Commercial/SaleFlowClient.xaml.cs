/*
 * Builds the client picker page entirely in code: a main stack and a 40-unit round button share a
 * relative layout. The button's corner sits 55 units in from the right and bottom edges, and the
 * button and the empty hint raise the same tap handler.
 */
using _belleno.Common;
using Xamarin.Forms;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using _belleno.View.Financial;
using _belleno.Converters;
using _belleno.CustomRenderers;
using FFImageLoading.Forms;

namespace _belleno.View.Commercial {
	public partial class SaleFlowClient : ViewBase {
		/// <summary>
		/// These fields are assigned only in InitializeComponent, so they stay null until it has
		/// run.
		/// </summary>
		Label LabelTitle;
		StackLayout StackLayoutHeader;
		StackLayout StackLayoutSearch;
		EntrySystem EntrySearch;
		StackLayout LabelSearchLWEmpty;
		CachedImage ImageLoading;
		ListView LW;
		Frame ImageNew;

		/// <summary>
		/// Builds the page in code: every panel except the title starts hidden, so other code must
		/// toggle header, search, empty hint, list and new button; the loading image is the only
		/// initially visible content.
		/// </summary>
		private void InitializeComponent() {
			Resources = new ResourceDictionary();
			Resources.Add("invertBoolConverter", new InvertBoolConverter());
			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			this.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");

			var relativeLayout = new RelativeLayout { Margin = new Thickness(10) };

			var contentView = new ContentView();

			var stackLayoutMain = new StackLayout();

			var stackLayoutTitle = new StackLayout { Orientation = StackOrientation.Horizontal };
			CompressedLayout.SetIsHeadless(stackLayoutTitle, true);

			LabelTitle = new Label {
				FontFamily = "Oxygen-Bold",
				FontSize = 22,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				LineBreakMode = LineBreakMode.NoWrap
			};
			LabelTitle.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			stackLayoutTitle.Children.Add(LabelTitle);

			var labelBack = new Label {
				FontFamily = "MaterialIconsRegular",
				FontSize = 30,
				Text = "\uE5CD"
			};
			labelBack.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			var backTap = new TapGestureRecognizer();
			backTap.Tapped += Back_Clicked;
			labelBack.GestureRecognizers.Add(backTap);
			stackLayoutTitle.Children.Add(labelBack);
			stackLayoutMain.Children.Add(stackLayoutTitle);

			StackLayoutHeader = new StackLayout {
				IsVisible = false,
				Orientation = StackOrientation.Horizontal
			};
			var labelHeader = new Label {
				FontFamily = "Oxygen-Regular",
				FontSize = 16,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Text = "Selecione o cliente",
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			labelHeader.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
			StackLayoutHeader.Children.Add(labelHeader);

			var labelSearch = new Label {
				FontFamily = "MaterialIconsRegular",
				FontSize = 25,
				Text = "\uE8B6"
			};
			labelSearch.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			var searchTap = new TapGestureRecognizer();
			searchTap.Tapped += TapGestureRecognizerSearch_Tapped;
			labelSearch.GestureRecognizers.Add(searchTap);
			StackLayoutHeader.Children.Add(labelSearch);
			stackLayoutMain.Children.Add(StackLayoutHeader);

			StackLayoutSearch = new StackLayout {
				HeightRequest = 50,
				IsVisible = false,
				Orientation = StackOrientation.Horizontal
			};
			var labelBackSearch = new Label {
				FontFamily = "MaterialIconsRegular",
				FontSize = 20,
				Text = "\uE317",
				VerticalOptions = LayoutOptions.Center
			};
			labelBackSearch.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			var backSearchTap = new TapGestureRecognizer();
			backSearchTap.Tapped += TapGestureRecognizerBackSearch_Tapped;
			labelBackSearch.GestureRecognizers.Add(backSearchTap);
			StackLayoutSearch.Children.Add(labelBackSearch);

			EntrySearch = new EntrySystem {
				FontFamily = "Oxygen-Regular",
				FontSize = 16,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Placeholder = "Filtrar"
			};
			EntrySearch.SetDynamicResource(Entry.PlaceholderColorProperty, "LabelPlaceHolder");
			EntrySearch.TextChanged += Entrysearchr_TextChanged;
			EntrySearch.SetDynamicResource(Entry.TextColorProperty, "LabelTextColorDefault");
			StackLayoutSearch.Children.Add(EntrySearch);
			stackLayoutMain.Children.Add(StackLayoutSearch);

			LabelSearchLWEmpty = new StackLayout {
				IsVisible = false,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			var emptyTap = new TapGestureRecognizer();
			emptyTap.Tapped += TapGestureRecognizerNewClient_TappedAsync;
			LabelSearchLWEmpty.GestureRecognizers.Add(emptyTap);

			var labelEmptyIcon = new Label {
				FontFamily = "MaterialIconsRegular",
				FontSize = 50,
				HorizontalOptions = LayoutOptions.Center,
				Text = "\uE85A"
			};
			labelEmptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			LabelSearchLWEmpty.Children.Add(labelEmptyIcon);

			var labelEmptyText = new Label {
				Margin = new Thickness(45, 0, 45, 0),
				FontFamily = "Oxygen-Regular",
				FontSize = 16,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				Text = "Sem cliente cadastrado. Toque aqui para realizar um novo cadastrar"
			};
			labelEmptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			LabelSearchLWEmpty.Children.Add(labelEmptyText);
			stackLayoutMain.Children.Add(LabelSearchLWEmpty);

			ImageLoading = new CachedImage {
				CacheType = FFImageLoading.Cache.CacheType.All,
				HeightRequest = 12,
				Source = ImageSource.FromFile("loading"),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 12
			};
			stackLayoutMain.Children.Add(ImageLoading);

			LW = new ListView(ListViewCachingStrategy.RecycleElement);
			LW.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");
			LW.HasUnevenRows = true;
			LW.IsVisible = false;
			LW.ItemAppearing += LW_ItemAppearing;
			LW.SeparatorVisibility = SeparatorVisibility.None;
			LW.ItemTemplate = new DataTemplate(LoadClientItemTemplate);
			stackLayoutMain.Children.Add(LW);

			contentView.Content = stackLayoutMain;
			relativeLayout.Children.Add(contentView,
				widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

			ImageNew = new Frame { Padding = new Thickness(0) };
			ImageNew.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");
			ImageNew.HasShadow = false;
			ImageNew.HeightRequest = 40;
			ImageNew.IsClippedToBounds = true;
			ImageNew.IsVisible = false;
			ImageNew.WidthRequest = 40;
			var newClientTap = new TapGestureRecognizer();
			newClientTap.Tapped += TapGestureRecognizerNewClient_TappedAsync;
			ImageNew.GestureRecognizers.Add(newClientTap);
			ImageNew.Clip = new Xamarin.Forms.Shapes.EllipseGeometry {
				Center = new Point(20, 20),
				RadiusX = 20,
				RadiusY = 20
			};

			var labelNew = new Label {
				FontFamily = "MaterialIconsRegular",
				FontSize = 28,
				HorizontalOptions = LayoutOptions.Center,
				Text = "\uE145",
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.Center
			};
			ImageNew.Content = labelNew;
			relativeLayout.Children.Add(ImageNew,
				xConstraint: Constraint.RelativeToParent(parent => parent.Width - 55),
				yConstraint: Constraint.RelativeToParent(parent => parent.Height - 55));

			Content = relativeLayout;
		}
	}
}
