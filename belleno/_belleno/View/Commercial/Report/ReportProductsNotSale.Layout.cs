/*
 * Builds the unsold-products report page in code: a header, month and year pickers, an empty-state
 * message, the list, a total footer, and a floating options button.
 */
using System.Collections.Generic;
using _belleno.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace _belleno.View.Commercial.Report
{
	public partial class ReportProductsNotSale : _belleno.Common.ViewBase
	{
		private Label LabelTopProducts;
		private Label LabelSelectMonth;
		private Label LabelSelectYear;
		private StackLayout LabelSearchLWEmpty;
		/// <summary>
		/// Starts hidden. The options button's visibility is bound to this list's IsVisible.
		/// </summary>
		private ListView LW;
		private StackLayout StackLayoutFooter;
		private Frame ImageOptions;

		/// <summary>
		/// Builds the page in code; dynamic resources follow theme changes.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			Resources = resources;
			resources.Add("invertBoolConverter", new InvertBoolConverter());
			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");

			var rootLayout = new RelativeLayout();
			rootLayout.Margin = new Thickness(10d);

			var contentHolder = new ContentView();
			RelativeLayout.SetHeightConstraint(contentHolder, Constraint.RelativeToParent(parent => parent.Height));
			RelativeLayout.SetWidthConstraint(contentHolder, Constraint.RelativeToParent(parent => parent.Width));

			var mainStack = new StackLayout();

			// Header with title and back button
			var headerStack = new StackLayout();
			headerStack.Orientation = StackOrientation.Horizontal;

			LabelTopProducts = new Label();
			LabelTopProducts.FontFamily = "Oxygen-Bold";
			LabelTopProducts.FontSize = 22d;
			LabelTopProducts.HorizontalOptions = LayoutOptions.StartAndExpand;
			LabelTopProducts.LineBreakMode = LineBreakMode.TailTruncation;
			LabelTopProducts.Text = "Produtos sem venda";
			LabelTopProducts.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			headerStack.Children.Add(LabelTopProducts);

			var backLabel = new Label();
			backLabel.FontFamily = "MaterialIconsRegular";
			backLabel.FontSize = 30d;
			backLabel.Text = "\uE5CD";
			backLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			var backTap = new TapGestureRecognizer();
			backTap.Tapped += Back_Clicked;
			backLabel.GestureRecognizers.Add(backTap);
			headerStack.Children.Add(backLabel);
			mainStack.Children.Add(headerStack);

			var hintLabel = new Label();
			hintLabel.FontFamily = "Oxygen-Regular";
			hintLabel.FontSize = 14d;
			hintLabel.Text = "Selecione o mês e o ano";
			hintLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
			mainStack.Children.Add(hintLabel);

			// Month and year selectors
			var filterStack = new StackLayout();
			filterStack.Orientation = StackOrientation.Horizontal;

			var monthStack = new StackLayout();
			monthStack.Margin = new Thickness(0d, 0d, 10d, 0d);
			monthStack.Orientation = StackOrientation.Vertical;

			var monthCaption = new Label();
			monthCaption.FontFamily = "Oxygen-Bold";
			monthCaption.FontSize = 10d;
			monthCaption.Text = "Mês";
			monthCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			monthStack.Children.Add(monthCaption);

			var monthSelector = new StackLayout();
			monthSelector.Orientation = StackOrientation.Horizontal;
			monthSelector.WidthRequest = 150d;
			var monthTap = new TapGestureRecognizer();
			monthTap.Tapped += TapGestureRecognizerSelectMonth_Tapped;
			monthSelector.GestureRecognizers.Add(monthTap);

			LabelSelectMonth = new Label();
			LabelSelectMonth.FontFamily = "Oxygen-Bold";
			LabelSelectMonth.FontSize = 14d;
			LabelSelectMonth.HorizontalOptions = LayoutOptions.StartAndExpand;
			LabelSelectMonth.Text = "Selecione";
			LabelSelectMonth.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			monthSelector.Children.Add(LabelSelectMonth);

			var monthArrow = new Label();
			monthArrow.FontFamily = "MaterialIconsRegular";
			monthArrow.FontSize = 22d;
			monthArrow.Text = "\uE5C5";
			monthArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			monthSelector.Children.Add(monthArrow);
			monthStack.Children.Add(monthSelector);

			var monthLine = new BoxView();
			monthLine.HeightRequest = 1.2;
			monthLine.WidthRequest = 1.2;
			monthLine.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");
			monthStack.Children.Add(monthLine);
			filterStack.Children.Add(monthStack);

			var yearStack = new StackLayout();
			yearStack.Orientation = StackOrientation.Vertical;
			yearStack.WidthRequest = 150d;
			var yearTap = new TapGestureRecognizer();
			yearTap.Tapped += TapGestureRecognizerSelectYear_Tapped;
			yearStack.GestureRecognizers.Add(yearTap);

			var yearCaption = new Label();
			yearCaption.FontFamily = "Oxygen-Bold";
			yearCaption.FontSize = 10d;
			yearCaption.Text = "Ano";
			yearCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			yearStack.Children.Add(yearCaption);

			var yearSelector = new StackLayout();
			yearSelector.Orientation = StackOrientation.Horizontal;

			LabelSelectYear = new Label();
			LabelSelectYear.FontFamily = "Oxygen-Bold";
			LabelSelectYear.FontSize = 14d;
			LabelSelectYear.HorizontalOptions = LayoutOptions.StartAndExpand;
			LabelSelectYear.Text = "Selecione";
			LabelSelectYear.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			yearSelector.Children.Add(LabelSelectYear);

			var yearArrow = new Label();
			yearArrow.FontFamily = "MaterialIconsRegular";
			yearArrow.FontSize = 22d;
			yearArrow.Text = "\uE5C5";
			yearArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			yearSelector.Children.Add(yearArrow);
			yearStack.Children.Add(yearSelector);

			var yearLine = new BoxView();
			yearLine.HeightRequest = 1.2;
			yearLine.WidthRequest = 1.2;
			yearLine.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");
			yearStack.Children.Add(yearLine);
			filterStack.Children.Add(yearStack);
			mainStack.Children.Add(filterStack);

			// Empty-state message
			LabelSearchLWEmpty = new StackLayout();
			LabelSearchLWEmpty.IsVisible = false;
			LabelSearchLWEmpty.VerticalOptions = LayoutOptions.CenterAndExpand;

			var emptyIcon = new Label();
			emptyIcon.FontFamily = "MaterialIconsRegular";
			emptyIcon.FontSize = 50d;
			emptyIcon.HorizontalOptions = LayoutOptions.Center;
			emptyIcon.Text = "\uE85A";
			emptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			LabelSearchLWEmpty.Children.Add(emptyIcon);

			var emptyText = new Label();
			emptyText.FontFamily = "Oxygen-Regular";
			emptyText.FontSize = 16d;
			emptyText.HorizontalTextAlignment = TextAlignment.Center;
			emptyText.LineBreakMode = LineBreakMode.NoWrap;
			emptyText.Text = "Sem dados para exibir";
			emptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			LabelSearchLWEmpty.Children.Add(emptyText);
			mainStack.Children.Add(LabelSearchLWEmpty);

			// Product list
			LW = new ListView(ListViewCachingStrategy.RecycleElement);
			LW.Margin = new Thickness(10d, 0d, 10d, 0d);
			LW.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
			LW.HasUnevenRows = true;
			LW.IsPullToRefreshEnabled = true;
			LW.IsVisible = false;
			LW.ItemTapped += LW_ItemTapped;
			LW.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");

			var itemTemplate = new DataTemplate();
			((IDataTemplate)itemTemplate).LoadTemplate = LoadDataTemplate;
			LW.ItemTemplate = itemTemplate;
			mainStack.Children.Add(LW);

			// Footer with the total
			StackLayoutFooter = new StackLayout();
			StackLayoutFooter.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResume");
			StackLayoutFooter.HeightRequest = 80d;
			StackLayoutFooter.SetBinding(VisualElement.IsVisibleProperty, "showFooter");
			StackLayoutFooter.VerticalOptions = LayoutOptions.End;

			var footerLine = new BoxView();
			footerLine.BackgroundColor = Color.FromHex("#5BD3D3D3");
			footerLine.HeightRequest = 1d;
			footerLine.Opacity = 0.75;
			StackLayoutFooter.Children.Add(footerLine);

			var footerRow = new StackLayout();
			footerRow.Orientation = StackOrientation.Horizontal;

			var footerGrid = new Grid();
			footerGrid.HorizontalOptions = LayoutOptions.StartAndExpand;
			footerGrid.VerticalOptions = LayoutOptions.Start;
			footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
			footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var footerMarker = new BoxView();
			footerMarker.BackgroundColor = Color.FromHex("#5BD3D3D3");
			footerMarker.HeightRequest = 1d;
			footerMarker.Opacity = 0.75;
			footerGrid.Children.Add(footerMarker);

			var totalStack = new StackLayout();
			Grid.SetColumn(totalStack, 1);
			totalStack.VerticalOptions = LayoutOptions.Center;

			var totalCaption = new Label();
			totalCaption.FontFamily = "Oxygen-Regular";
			totalCaption.FontSize = 10d;
			totalCaption.Text = "Total de produtos sem venda";
			totalCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			totalCaption.VerticalTextAlignment = TextAlignment.Center;
			totalStack.Children.Add(totalCaption);

			var totalValue = new Label();
			totalValue.FontFamily = "Oswald-Regular";
			totalValue.FontSize = 14d;
			totalValue.SetBinding(Label.TextProperty, "total");
			totalValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			totalStack.Children.Add(totalValue);

			footerGrid.Children.Add(totalStack);
			footerRow.Children.Add(footerGrid);
			StackLayoutFooter.Children.Add(footerRow);
			mainStack.Children.Add(StackLayoutFooter);

			contentHolder.Content = mainStack;
			((ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(contentHolder);

			// Round options button in the lower right corner
			ImageOptions = new Frame();
			ImageOptions.Padding = new Thickness(2d);
			ImageOptions.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelHeaderFlow");
			ImageOptions.CornerRadius = 40f;
			ImageOptions.HasShadow = false;
			ImageOptions.HeightRequest = 35d;
			ImageOptions.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: LW));
			RelativeLayout.SetXConstraint(ImageOptions, Constraint.RelativeToParent(parent => parent.Width - 55d));
			RelativeLayout.SetYConstraint(ImageOptions, Constraint.RelativeToParent(parent => parent.Height - 55d));
			ImageOptions.WidthRequest = 35d;
			var optionsTap = new TapGestureRecognizer();
			optionsTap.Tapped += TapGestureRecognizerOptionsReport_Tapped;
			ImageOptions.GestureRecognizers.Add(optionsTap);

			var optionsIcon = new Label();
			optionsIcon.FontFamily = "MaterialIconsRegular";
			optionsIcon.FontSize = 28d;
			optionsIcon.HorizontalOptions = LayoutOptions.Center;
			optionsIcon.Text = "\uE5D3";
			optionsIcon.TextColor = Color.White;
			optionsIcon.VerticalOptions = LayoutOptions.Center;
			ImageOptions.Content = optionsIcon;
			((ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(ImageOptions);

			Content = rootLayout;
		}
	}
}
