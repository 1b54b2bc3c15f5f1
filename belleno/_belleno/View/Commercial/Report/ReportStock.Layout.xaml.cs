/*
 * Builds in code the layout of a stock report page: a header with a title, close and sort
 * controls, a hidden empty-state message, a hidden pull-to-refresh product list, a bound totals
 * footer and a round floating options button. The options button follows the list's IsVisible, and
 * the footer binds IsVisible to its own binding context. List rows come from CreateItemTemplate,
 * which builds each captioned column with CreateItemColumn and CreateItemValue.
 */
using System.Collections.Generic;
using _belleno.Common;
using _belleno.Converters;
using _belleno.Model;
using _belleno.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportStock : ViewBase
	{
        /// <summary>
        /// These four views are assigned only in InitializeComponent and stay null until it has
        /// run.
        /// </summary>
        private StackLayout LabelSearchLWEmpty;
        private ListView LW;
        private StackLayout StackLayoutFooter;
        private Frame ImageOptions;

        /// <summary>
        /// The root RelativeLayout holds contentView, sized to the full parent, and the options
        /// button, pinned 55 units from the right and bottom edges; on a 360-wide layout X is 305,
        /// so the 40-wide button ends at 345, 15 short of the edge.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "invertBoolConverter", new InvertBoolConverter() }
            };
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");

            var separatorColor = Color.FromRgba(211, 211, 211, 91);

            // Header: title and back button
            var titleLabel = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Estoque atual"
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var backLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            backLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += Back_Clicked;
            backLabel.GestureRecognizers.Add(backTap);

            var titleRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            titleRow.Children.Add(titleLabel);
            titleRow.Children.Add(backLabel);

            // Sort button
            var orderIconLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uEF4F"
            };
            orderIconLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var orderIconTap = new TapGestureRecognizer();
            orderIconTap.Tapped += TapGestureRecognizerOrderStock_Tapped;
            orderIconLabel.GestureRecognizers.Add(orderIconTap);

            var orderTextLabel = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                Text = "Ordenar",
                VerticalOptions = LayoutOptions.Center
            };
            orderTextLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var orderContent = new StackLayout { Orientation = StackOrientation.Horizontal };
            orderContent.Children.Add(orderIconLabel);
            orderContent.Children.Add(orderTextLabel);

            var orderFrame = new Frame
            {
                Padding = new Thickness(5, 0, 15, 0),
                CornerRadius = 30,
                Content = orderContent
            };
            orderFrame.SetDynamicResource(BackgroundColorProperty, "BackgroundColorResumeDash");
            var orderFrameTap = new TapGestureRecognizer();
            orderFrameTap.Tapped += TapGestureRecognizerOrderStock_Tapped;
            orderFrame.GestureRecognizers.Add(orderFrameTap);

            var orderRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal
            };
            orderRow.Children.Add(orderFrame);

            var header = new StackLayout();
            header.Children.Add(titleRow);
            header.Children.Add(orderRow);

            // Empty list message
            LabelSearchLWEmpty = new StackLayout
            {
                StyleId = "LabelSearchLWEmpty",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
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

            // Stock list
            LW = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                StyleId = "LW",
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                IsVisible = false
            };
            LW.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");
            LW.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");
            LW.ItemTapped += LW_ItemTapped;
            LW.ItemTemplate = new DataTemplate(CreateItemTemplate);

            // Footer with totals
            StackLayoutFooter = new StackLayout
            {
                StyleId = "StackLayoutFooter",
                HeightRequest = 80,
                VerticalOptions = LayoutOptions.End
            };
            StackLayoutFooter.SetDynamicResource(BackgroundColorProperty, "BackgroundColorResume");
            StackLayoutFooter.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            StackLayoutFooter.Children.Add(new BoxView
            {
                BackgroundColor = separatorColor,
                HeightRequest = 1,
                Opacity = 0.75
            });

            var totalsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            totalsGrid.Children.Add(new BoxView
            {
                BackgroundColor = separatorColor,
                HeightRequest = 1,
                Opacity = 0.75
            });

            var quantityStack = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(quantityStack, 1);
            var quantityCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "Em estoque",
                VerticalTextAlignment = TextAlignment.Center
            };
            quantityCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            quantityStack.Children.Add(quantityCaption);
            var quantityValue = new Label { FontFamily = "Oswald-Regular", FontSize = 14 };
            quantityValue.SetBinding(Label.TextProperty, "QuantityProduct");
            quantityValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            quantityStack.Children.Add(quantityValue);
            totalsGrid.Children.Add(quantityStack);

            var secondSeparator = new BoxView
            {
                BackgroundColor = separatorColor,
                HeightRequest = 1,
                Opacity = 0.75
            };
            Grid.SetColumn(secondSeparator, 2);
            totalsGrid.Children.Add(secondSeparator);

            var stockValueStack = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(stockValueStack, 3);
            var stockValueCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Valor estoque"
            };
            stockValueCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stockValueStack.Children.Add(stockValueCaption);
            var stockValueLabel = new Label { FontFamily = "Oswald-Regular", FontSize = 14 };
            stockValueLabel.SetBinding(Label.TextProperty, "TotalPrice");
            stockValueLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            stockValueStack.Children.Add(stockValueLabel);
            totalsGrid.Children.Add(stockValueStack);

            var thirdSeparator = new BoxView
            {
                BackgroundColor = separatorColor,
                HeightRequest = 1,
                Opacity = 0.75
            };
            Grid.SetColumn(thirdSeparator, 4);
            totalsGrid.Children.Add(thirdSeparator);

            var salesValueStack = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(salesValueStack, 5);
            var salesValueCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Valor venda estimado",
                VerticalTextAlignment = TextAlignment.Center
            };
            salesValueCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            salesValueStack.Children.Add(salesValueCaption);
            var salesValueLabel = new Label { FontFamily = "Oswald-Regular", FontSize = 14 };
            salesValueLabel.SetBinding(Label.TextProperty, "FinalPrice");
            salesValueLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            salesValueStack.Children.Add(salesValueLabel);
            totalsGrid.Children.Add(salesValueStack);

            StackLayoutFooter.Children.Add(totalsGrid);

            var mainStack = new StackLayout();
            mainStack.Children.Add(header);
            mainStack.Children.Add(LabelSearchLWEmpty);
            mainStack.Children.Add(LW);
            mainStack.Children.Add(StackLayoutFooter);

            var contentView = new ContentView { Content = mainStack };
            RelativeLayout.SetHeightConstraint(contentView, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(contentView, Constraint.RelativeToParent(parent => parent.Width));

            // Floating options button
            ImageOptions = new Frame
            {
                StyleId = "ImageOptions",
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                WidthRequest = 40
            };
            ImageOptions.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");
            ImageOptions.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: LW));
            RelativeLayout.SetXConstraint(ImageOptions, Constraint.RelativeToParent(parent => parent.Width - 55));
            RelativeLayout.SetYConstraint(ImageOptions, Constraint.RelativeToParent(parent => parent.Height - 55));
            var optionsTap = new TapGestureRecognizer();
            optionsTap.Tapped += TapGestureRecognizerOptionsReport_Tapped;
            ImageOptions.GestureRecognizers.Add(optionsTap);
            ImageOptions.Clip = new EllipseGeometry
            {
                Center = new Point(20, 20),
                RadiusX = 20,
                RadiusY = 20
            };
            ImageOptions.Content = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 28,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE5D3",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };

            var root = new RelativeLayout { Margin = new Thickness(10) };
            ((ICollection<Xamarin.Forms.View>)root.Children).Add(contentView);
            ((ICollection<Xamarin.Forms.View>)root.Children).Add(ImageOptions);

            Content = root;
        }

        /// <summary>
        /// One product per row: name (and "Venda fracionada" when sold by fraction) over three
        /// columns: stock quantity, stock value and estimated sale value.
        /// </summary>
        private object CreateItemTemplate()
        {
            // The list's DataTemplate calls this factory for each cell it creates, and bindings
            // resolve against that row's item.
            var nameLabel = new Label { FontFamily = "Oxygen-Regular", FontSize = 14, LineBreakMode = LineBreakMode.WordWrap };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var fractionedLabel = new Label { FontFamily = "Oxygen-Regular", FontSize = 10, LineBreakMode = LineBreakMode.WordWrap, Text = "Venda fracionada" };
            fractionedLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFractioned");
            fractionedLabel.SetDynamicResource(Label.TextColorProperty, "LabelPlaceHolder");

            var quantityLabel = new Label { FontFamily = "Oswald-Regular", FontSize = 10, LineBreakMode = LineBreakMode.TailTruncation };
            quantityLabel.SetBinding(Label.TextProperty, "QuantityCheckIsFractioned");
            // Text and icon bind the same ColorStockNegative path, so both change colour together.
            quantityLabel.SetBinding(Label.TextColorProperty, "ColorStockNegative");
            var quantityIcon = new Label { FontFamily = "MaterialIconsRegular", FontSize = 18 };
            quantityIcon.SetBinding(Label.TextProperty, "IconStockNegative");
            quantityIcon.SetBinding(Label.TextColorProperty, "ColorStockNegative");

            var grid = new Grid { Margin = new Thickness(0, 10, 0, 10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var nameStack = new StackLayout { Spacing = 0, Children = { nameLabel, fractionedLabel } };
            // Name and fraction note span all three columns of row 0, and the value columns sit in
            // row 1.
            Grid.SetColumnSpan(nameStack, 3);
            grid.Children.Add(nameStack);
            // The Add overload takes left column then top row, so this lands in column 0, row 1.
            grid.Children.Add(CreateItemColumn("Em estoque", new StackLayout { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 0, Children = { quantityLabel, quantityIcon } }), 0, 1);
            grid.Children.Add(CreateItemColumn("Valor estoque", CreateItemValue("ValueInStockDetail")), 1, 1);
            grid.Children.Add(CreateItemColumn("Valor venda estimado", CreateItemValue("ValueToSaleDetail")), 2, 1);

            return new ViewCell { View = grid };
        }

        private static StackLayout CreateItemColumn(string caption, Xamarin.Forms.View value)
        {
            var captionLabel = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, FontFamily = "Oswald-Regular", FontSize = 10, LineBreakMode = LineBreakMode.TailTruncation, Text = caption };
            captionLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            // Caption sits directly above the value with no spacing.
            return new StackLayout { Spacing = 0, Children = { captionLabel, value } };
        }

        private static Label CreateItemValue(string path)
        {
            var valueLabel = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, FontFamily = "Oswald-Regular", FontSize = 10, LineBreakMode = LineBreakMode.TailTruncation };
            // The path names a property on the row item, such as ValueInStockDetail.
            valueLabel.SetBinding(Label.TextProperty, path);
            valueLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            return valueLabel;
        }
	}
}
