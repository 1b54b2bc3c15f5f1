/*
 * Builds the report page in code: a header with a close tap, month and year selectors that send
 * taps to their handlers, a hidden empty-state panel, a hidden list of client rows, and a footer
 * whose visibility and total bind to ShowFooter and Quantity on the binding context.
 */
#pragma warning disable 1591

namespace _belleno.View.Commercial.Report {
    using Xamarin.Forms;
    using _belleno.Converters;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("View\\Commercial\\Report\\ReportClientsNotSale.xaml")]
    public partial class ReportClientsNotSale : global::_belleno.Common.ViewBase {
        
        /// <summary>
        /// Starts as "Selecione"; shares that placeholder text with LabelSelectYear until a pick is
        /// made.
        /// </summary>
        private global::Xamarin.Forms.Label LabelSelectMonth;
        
        /// <summary>
        /// The whole year column takes the tap, including its caption, while for the month only the
        /// selector row does.
        /// </summary>
        private global::Xamarin.Forms.Label LabelSelectYear;
        
        private global::Xamarin.Forms.StackLayout LabelSearchLWEmpty;
        
        /// <summary>
        /// Starts hidden, as does LabelSearchLWEmpty; the options button binds its visibility to
        /// this list's IsVisible.
        /// </summary>
        private global::Xamarin.Forms.ListView LW;
        
        /// <summary>
        /// Fixed at 80 units high.
        /// </summary>
        private global::Xamarin.Forms.StackLayout StackLayoutFooter;
        
        /// <summary>
        /// Clipped to a 20-radius ellipse centred at (20,20), which fills its 40x40 size to make a
        /// circle, placed 55 from the right and bottom edges.
        /// </summary>
        private global::Xamarin.Forms.Frame ImageOptions;
        
        /// <summary>
        /// LW is created before ImageOptions binds its IsVisible to it, because that binding takes
        /// LW itself as the source.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            Resources = new ResourceDictionary();
            Resources.Add("invertBoolConverter", new InvertBoolConverter());
            SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");

            var relativeLayout = new RelativeLayout { Margin = new Thickness(10) };
            var contentView = new ContentView();
            var mainStack = new StackLayout();

            var headerStack = new StackLayout();
            var titleStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var titleLabel = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Clientes sem venda"
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            titleStack.Children.Add(titleLabel);
            var closeLabel = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            closeLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += Back_Clicked;
            closeLabel.GestureRecognizers.Add(closeTap);
            titleStack.Children.Add(closeLabel);
            headerStack.Children.Add(titleStack);
            mainStack.Children.Add(headerStack);

            var hintLabel = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Text = "Selecione o mês e o ano"
            };
            hintLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            mainStack.Children.Add(hintLabel);

            var filterStack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var monthStack = new StackLayout {
                Margin = new Thickness(0, 0, 10, 0),
                Orientation = StackOrientation.Vertical
            };
            var monthCaption = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 10,
                Text = "Mês"
            };
            monthCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            monthStack.Children.Add(monthCaption);
            var monthSelector = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                WidthRequest = 150
            };
            var monthTap = new TapGestureRecognizer();
            monthTap.Tapped += TapGestureRecognizerSelectMonth_Tapped;
            monthSelector.GestureRecognizers.Add(monthTap);
            LabelSelectMonth = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Selecione",
                StyleId = "LabelSelectMonth"
            };
            LabelSelectMonth.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            monthSelector.Children.Add(LabelSelectMonth);
            var monthArrow = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = "\uE5C5"
            };
            monthArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            monthSelector.Children.Add(monthArrow);
            monthStack.Children.Add(monthSelector);
            var monthLine = new BoxView { HeightRequest = 1.2, WidthRequest = 1.2 };
            monthLine.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");
            monthStack.Children.Add(monthLine);
            filterStack.Children.Add(monthStack);

            var yearStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                WidthRequest = 150
            };
            var yearTap = new TapGestureRecognizer();
            yearTap.Tapped += TapGestureRecognizerSelectYear_Tapped;
            yearStack.GestureRecognizers.Add(yearTap);
            var yearCaption = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 10,
                Text = "Ano"
            };
            yearCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            yearStack.Children.Add(yearCaption);
            var yearSelector = new StackLayout { Orientation = StackOrientation.Horizontal };
            LabelSelectYear = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Selecione",
                StyleId = "LabelSelectYear"
            };
            LabelSelectYear.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            yearSelector.Children.Add(LabelSelectYear);
            var yearArrow = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = "\uE5C5"
            };
            yearArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            yearSelector.Children.Add(yearArrow);
            yearStack.Children.Add(yearSelector);
            var yearLine = new BoxView { HeightRequest = 1.2, WidthRequest = 1.2 };
            yearLine.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");
            yearStack.Children.Add(yearLine);
            filterStack.Children.Add(yearStack);
            mainStack.Children.Add(filterStack);

            LabelSearchLWEmpty = new StackLayout {
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                StyleId = "LabelSearchLWEmpty"
            };
            var emptyIcon = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            emptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelSearchLWEmpty.Children.Add(emptyIcon);
            var emptyLabel = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            emptyLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelSearchLWEmpty.Children.Add(emptyLabel);
            mainStack.Children.Add(LabelSearchLWEmpty);

            LW = new ListView(ListViewCachingStrategy.RecycleElement) {
                HasUnevenRows = true,
                IsVisible = false,
                StyleId = "LW"
            };
            LW.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");
            LW.ItemTapped += LW_ItemTapped;
            LW.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");
            var itemTemplateLoader = new ClientRowTemplate();
            itemTemplateLoader.root = this;
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] {
                itemTemplate,
                LW,
                mainStack,
                contentView,
                relativeLayout,
                this};
            LW.ItemTemplate = itemTemplate;
            mainStack.Children.Add(LW);

            StackLayoutFooter = new StackLayout {
                HeightRequest = 80,
                VerticalOptions = LayoutOptions.End,
                StyleId = "StackLayoutFooter"
            };
            StackLayoutFooter.SetDynamicResource(BackgroundColorProperty, "BackgroundColorResume");
            StackLayoutFooter.SetBinding(IsVisibleProperty, "ShowFooter");
            var footerLine = new BoxView {
                BackgroundColor = new Color(0.82745099067688, 0.82745099067688, 0.82745099067688, 0.356862753629684),
                HeightRequest = 1,
                Opacity = 0.75
            };
            StackLayoutFooter.Children.Add(footerLine);
            var footerRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            var footerGrid = new Grid {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var gridLine = new BoxView {
                BackgroundColor = new Color(0.82745099067688, 0.82745099067688, 0.82745099067688, 0.356862753629684),
                HeightRequest = 1,
                Opacity = 0.75
            };
            footerGrid.Children.Add(gridLine);
            var totalStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(totalStack, 1);
            var totalCaption = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                Text = "Total clientes sem venda"
            };
            totalCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            totalCaption.VerticalTextAlignment = TextAlignment.Center;
            totalStack.Children.Add(totalCaption);
            var totalValue = new Label {
                FontFamily = "Oswald-Regular",
                FontSize = 14
            };
            totalValue.SetBinding(Label.TextProperty, "Quantity");
            totalValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            totalStack.Children.Add(totalValue);
            footerGrid.Children.Add(totalStack);
            footerRow.Children.Add(footerGrid);
            StackLayoutFooter.Children.Add(footerRow);
            mainStack.Children.Add(StackLayoutFooter);

            contentView.Content = mainStack;
            relativeLayout.Children.Add(contentView,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            ImageOptions = new Frame {
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                WidthRequest = 40,
                StyleId = "ImageOptions"
            };
            ImageOptions.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");
            ImageOptions.SetBinding(IsVisibleProperty, new Binding("IsVisible", source: LW));
            var optionsTap = new TapGestureRecognizer();
            optionsTap.Tapped += TapGestureRecognizerOptionsReport_Tapped;
            ImageOptions.GestureRecognizers.Add(optionsTap);
            ImageOptions.Clip = new global::Xamarin.Forms.Shapes.EllipseGeometry {
                Center = new Point(20, 20),
                RadiusX = 20,
                RadiusY = 20
            };
            ImageOptions.Content = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 28,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE5D3",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            relativeLayout.Children.Add(ImageOptions,
                Constraint.RelativeToParent(parent => parent.Width - 55),
                Constraint.RelativeToParent(parent => parent.Height - 55));

            Content = relativeLayout;
        }
    }
}
#pragma warning restore 1591
