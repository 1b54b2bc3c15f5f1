/*
 * Builds the invoice report page in code: date-range pickers, a list and empty-state message that
 * both start hidden, a bound totals footer and a round options button.
 */
using System;
using System.Collections.Generic;
using _belleno.Common;
using _belleno.CustomRenderers;
using Xamarin.Forms;

namespace _belleno.View.Fiscal.Report {
	
	public partial class ReportFiscalInvoice : ViewBase {

		private DatePickerSystem DatePickerStart;
		private DatePickerSystem DatePickerEnd;
		private StackLayout LabelSearchLWEmpty;
		private ListView LW;
		private StackLayout StackLayoutFooter;
		/// <summary>
		/// Shown only while the list is visible, placed 55 units in from the bottom-right corner.
		/// </summary>
		private Frame ImageOptions;
		
		private void InitializeComponent() {
			this.SetValue (global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			this.SetDynamicResource (VisualElement.BackgroundColorProperty, "BackgroundColorDefault");

			var layoutRoot = new RelativeLayout { Margin = new Thickness (10.0) };

			var contentView = new ContentView ();
			contentView.SetValue (RelativeLayout.HeightConstraintProperty, Constraint.RelativeToParent (parent => parent.Height));
			contentView.SetValue (RelativeLayout.WidthConstraintProperty, Constraint.RelativeToParent (parent => parent.Width));

			var mainStack = new StackLayout ();

			var headerStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			var headerLabel = new Label { FontFamily = "Oxygen-Bold", FontSize = 22, HorizontalOptions = LayoutOptions.StartAndExpand, LineBreakMode = LineBreakMode.NoWrap, Text = "NF-e" };
			headerLabel.SetDynamicResource (Label.TextColorProperty, "LabelTextColorDefault");
			headerStack.Children.Add (headerLabel);
			var closeLabel = new Label { FontFamily = "MaterialIconsRegular", FontSize = 30, Text = "\uE5CD" };
			closeLabel.SetDynamicResource (Label.TextColorProperty, "LabelTextColorDefault");
			var closeTap = new TapGestureRecognizer ();
			closeTap.Tapped += this.Back_Clicked;
			closeLabel.GestureRecognizers.Add (closeTap);
			headerStack.Children.Add (closeLabel);
			mainStack.Children.Add (headerStack);

			var selectPeriodLabel = new Label { FontFamily = "Oxygen-Regular", FontSize = 14, Text = "Selecione o período" };
			selectPeriodLabel.SetDynamicResource (Label.TextColorProperty, "LabelHeaderFlow");
			mainStack.Children.Add (selectPeriodLabel);

			var datesStack = new StackLayout { Orientation = StackOrientation.Horizontal };

			var dateStartStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			var dateStartIcon = new Label { FontFamily = "MaterialIconsRegular", FontSize = 20, Text = "\uE8DF", VerticalOptions = LayoutOptions.Center };
			dateStartIcon.SetDynamicResource (Label.TextColorProperty, "LabelColorSystem");
			dateStartStack.Children.Add (dateStartIcon);
			// The pickers show the period queried (set before their events are wired).
			var datePickerStart = DatePickerStart = new DatePickerSystem { Date = _dateSelectedStart, FontFamily = "Oxygen-Regular", FontSize = 14, Format = "dd/MM/yyyy", MaximumDate = new DateTime (2100, 1, 1), MinimumDate = new DateTime (2019, 1, 1), WidthRequest = 100.0 };
			datePickerStart.DateSelected += this.DatePickerStart_DateSelected;
			datePickerStart.SetDynamicResource (DatePicker.TextColorProperty, "LabelTextColorDefault");
			dateStartStack.Children.Add (datePickerStart);
			datesStack.Children.Add (dateStartStack);

			var dateEndStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			var untilLabel = new Label { FontFamily = "Oxygen-Regular", FontSize = 14, Margin = new Thickness (0.0, 10.0), Text = " à " };
			untilLabel.SetDynamicResource (Label.TextColorProperty, "LabelTextColorDefault");
			dateEndStack.Children.Add (untilLabel);
			var dateEndIcon = new Label { FontFamily = "MaterialIconsRegular", FontSize = 20, Text = "\uE8DF", VerticalOptions = LayoutOptions.Center };
			dateEndIcon.SetDynamicResource (Label.TextColorProperty, "LabelColorSystem");
			dateEndStack.Children.Add (dateEndIcon);
			var datePickerEnd = DatePickerEnd = new DatePickerSystem { Date = _dateSelectedEnd, FontFamily = "Oxygen-Regular", FontSize = 14, Format = "dd/MM/yyyy", MaximumDate = new DateTime (2100, 1, 1), MinimumDate = new DateTime (2019, 1, 1), WidthRequest = 100.0 };
			datePickerEnd.DateSelected += this.DatePickerEnd_DateSelected;
			datePickerEnd.SetDynamicResource (DatePicker.TextColorProperty, "LabelTextColorDefault");
			dateEndStack.Children.Add (datePickerEnd);
			datesStack.Children.Add (dateEndStack);
			mainStack.Children.Add (datesStack);

			this.LabelSearchLWEmpty = new StackLayout { IsVisible = false, VerticalOptions = LayoutOptions.CenterAndExpand };
			var emptyIcon = new Label { FontFamily = "MaterialIconsRegular", FontSize = 50, HorizontalOptions = LayoutOptions.Center, Text = "\uE85A" };
			emptyIcon.SetDynamicResource (Label.TextColorProperty, "LabelGray");
			this.LabelSearchLWEmpty.Children.Add (emptyIcon);
			var emptyLabel = new Label { FontFamily = "Oxygen-Regular", FontSize = 16, HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.NoWrap, Text = "Sem dados para exibir" };
			emptyLabel.SetDynamicResource (Label.TextColorProperty, "LabelGray");
			this.LabelSearchLWEmpty.Children.Add (emptyLabel);
			mainStack.Children.Add (this.LabelSearchLWEmpty);

			this.LW = new ListView (ListViewCachingStrategy.RecycleElement) { HasUnevenRows = true, IsPullToRefreshEnabled = true, IsVisible = false, VerticalOptions = LayoutOptions.StartAndExpand };
			this.LW.SetDynamicResource (VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
			this.LW.SetDynamicResource (ListView.SeparatorColorProperty, "LabelGray");
			this.LW.ItemTapped += this.LW_ItemTapped;
			var itemTemplateLoader = new InvoiceItemTemplate { root = this };
			var itemTemplate = new DataTemplate (itemTemplateLoader.LoadDataTemplate);
			itemTemplateLoader.parentValues = new object[] { itemTemplate, this.LW, mainStack, contentView, layoutRoot, this };
			this.LW.ItemTemplate = itemTemplate;
			mainStack.Children.Add (this.LW);

			this.StackLayoutFooter = new StackLayout { HeightRequest = 100.0, VerticalOptions = LayoutOptions.End };
			this.StackLayoutFooter.SetDynamicResource (VisualElement.BackgroundColorProperty, "BackgroundColorResume");
			this.StackLayoutFooter.SetBinding (VisualElement.IsVisibleProperty, "IsVisible");
			var footerLine = new BoxView { BackgroundColor = Color.FromRgba (211, 211, 211, 91), HeightRequest = 1.0, Opacity = 0.75 };
			this.StackLayoutFooter.Children.Add (footerLine);

			var footerRow = new StackLayout { Orientation = StackOrientation.Horizontal };
			var totalsGrid = new Grid { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Start };
			totalsGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1.5) });
			totalsGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			var totalsMarker = new BoxView { Margin = new Thickness (0.0, 10.0, 0.0, 10.0), BackgroundColor = Color.FromRgba (211, 211, 211, 91), HeightRequest = 1.0, Opacity = 0.75 };
			totalsGrid.Children.Add (totalsMarker);

			var totalsStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
			Grid.SetColumn (totalsStack, 1);
			var totalsCaption = new Label { FontFamily = "Oxygen-Regular", FontSize = 10, LineBreakMode = LineBreakMode.WordWrap, Text = "Valor total NF-e  | Somente notas de venda e autorizadas", VerticalTextAlignment = TextAlignment.Center };
			totalsCaption.SetDynamicResource (Label.TextColorProperty, "LabelGray");
			totalsStack.Children.Add (totalsCaption);
			var totalsValue = new Label { FontFamily = "Oswald-Regular", FontSize = 14 };
			totalsValue.SetBinding (Label.TextProperty, "ValueTotal");
			totalsValue.SetDynamicResource (Label.TextColorProperty, "LabelTextColorDefault");
			totalsStack.Children.Add (totalsValue);
			totalsGrid.Children.Add (totalsStack);

			footerRow.Children.Add (totalsGrid);
			this.StackLayoutFooter.Children.Add (footerRow);
			mainStack.Children.Add (this.StackLayoutFooter);

			contentView.Content = mainStack;
			((ICollection<Xamarin.Forms.View>)layoutRoot.Children).Add(contentView);

			this.ImageOptions = new Frame { Padding = new Thickness (0), HasShadow = false, HeightRequest = 40.0, WidthRequest = 40.0, IsClippedToBounds = true };
			this.ImageOptions.SetDynamicResource (VisualElement.BackgroundColorProperty, "LabelHeaderFlow");
			this.ImageOptions.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsVisible", source: this.LW));
			this.ImageOptions.SetValue (RelativeLayout.XConstraintProperty, Constraint.RelativeToParent (parent => parent.Width - 55));
			this.ImageOptions.SetValue (RelativeLayout.YConstraintProperty, Constraint.RelativeToParent (parent => parent.Height - 55));
			var optionsTap = new TapGestureRecognizer ();
			optionsTap.Tapped += this.TapGestureRecognizerOptionsReport_Tapped;
			this.ImageOptions.GestureRecognizers.Add (optionsTap);
			this.ImageOptions.Clip = new global::Xamarin.Forms.Shapes.EllipseGeometry { Center = new Point (20, 20), RadiusX = 20.0, RadiusY = 20.0 };
			this.ImageOptions.Content = new Label { FontFamily = "MaterialIconsRegular", FontSize = 28, HorizontalOptions = LayoutOptions.Center, Text = "\uE5D3", TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
			((ICollection<Xamarin.Forms.View>)layoutRoot.Children).Add(this.ImageOptions);

			this.Content = layoutRoot;
		}
	}
}
