/*
 * Builds the top-products report page in code: header, month and year pickers, empty-list notice,
 * product list, a footer bound to the total, and a floating options button.
 */
using _belleno.Common;
using _belleno.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportTopProducts : ViewBase
    {
        private Label LabelTopProducts;
        private Label LabelSelectMonth;
        private Label LabelSelectYear;
        private StackLayout LabelSearchLWEmpty;
        private ListView LW;
        private StackLayout StackLayoutFooter;
        /// <summary>
        /// Shows and hides with LW through a binding, and sits 55 units in from the bottom-right
        /// corner.
        /// </summary>
        private Frame ImageOptions;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "invertBoolConverter", new InvertBoolConverter() }
            };
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");

            // Header
            LabelTopProducts = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            LabelTopProducts.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var backTap = new TapGestureRecognizer();
            backTap.Tapped += Back_Clicked;
            var labelBack = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            labelBack.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            labelBack.GestureRecognizers.Add(backTap);

            var stackHeaderRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { LabelTopProducts, labelBack }
            };
            var stackHeader = new StackLayout
            {
                Children = { stackHeaderRow }
            };

            var labelSelectPeriod = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Text = "Selecione o mês e o ano"
            };
            labelSelectPeriod.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");

            // Month selection
            var labelMonthTitle = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 10,
                Text = "Mês"
            };
            labelMonthTitle.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            LabelSelectMonth = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Selecione"
            };
            LabelSelectMonth.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var labelMonthArrow = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = "\uE5C5"
            };
            labelMonthArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var selectMonthTap = new TapGestureRecognizer();
            selectMonthTap.Tapped += TapGestureRecognizerSelectMonth_Tapped;
            var stackSelectMonth = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                WidthRequest = 150,
                Children = { LabelSelectMonth, labelMonthArrow }
            };
            stackSelectMonth.GestureRecognizers.Add(selectMonthTap);

            var lineMonth = new BoxView
            {
                HeightRequest = 1.2,
                WidthRequest = 1.2
            };
            lineMonth.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");

            var stackMonth = new StackLayout
            {
                Margin = new Thickness(0, 0, 10, 0),
                Orientation = StackOrientation.Vertical,
                Children = { labelMonthTitle, stackSelectMonth, lineMonth }
            };

            // Year selection
            var labelYearTitle = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 10,
                Text = "Ano"
            };
            labelYearTitle.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            LabelSelectYear = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Selecione"
            };
            LabelSelectYear.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var labelYearArrow = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = "\uE5C5"
            };
            labelYearArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var stackSelectYear = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { LabelSelectYear, labelYearArrow }
            };

            var lineYear = new BoxView
            {
                HeightRequest = 1.2,
                WidthRequest = 1.2
            };
            lineYear.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");

            var selectYearTap = new TapGestureRecognizer();
            selectYearTap.Tapped += TapGestureRecognizerSelectYear_Tapped;
            var stackYear = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                WidthRequest = 150,
                Children = { labelYearTitle, stackSelectYear, lineYear }
            };
            stackYear.GestureRecognizers.Add(selectYearTap);

            var stackPeriod = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { stackMonth, stackYear }
            };

            // Empty list notice
            var labelEmptyIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            labelEmptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            var labelEmptyText = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            labelEmptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            LabelSearchLWEmpty = new StackLayout
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { labelEmptyIcon, labelEmptyText }
            };

            // Product list
            LW = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                IsVisible = false,
                ItemTemplate = new DataTemplate(new TopProductTemplate().LoadDataTemplate)
            };
            LW.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
            LW.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");
            LW.ItemTapped += LW_ItemTapped;

            // Footer
            var labelTotalTitle = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                Text = "Total de produtos vendidos",
                VerticalTextAlignment = TextAlignment.Center
            };
            labelTotalTitle.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            var labelTotalValue = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 14
            };
            labelTotalValue.SetBinding(Label.TextProperty, "C1");
            labelTotalValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var stackTotal = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { labelTotalTitle, labelTotalValue }
            };

            var gridFooter = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1.5) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridFooter.Children.Add(new BoxView
            {
                BackgroundColor = new Color(0.8274509906768799, 0.8274509906768799, 0.8274509906768799, 0.35686275362968445),
                HeightRequest = 1,
                Opacity = 0.75
            }, 0, 0);
            gridFooter.Children.Add(stackTotal, 1, 0);

            var stackFooterRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { gridFooter }
            };

            StackLayoutFooter = new StackLayout
            {
                HeightRequest = 80,
                VerticalOptions = LayoutOptions.End,
                Children =
                {
                    new BoxView
                    {
                        BackgroundColor = new Color(0.8274509906768799, 0.8274509906768799, 0.8274509906768799, 0.35686275362968445),
                        HeightRequest = 1,
                        Opacity = 0.75
                    },
                    stackFooterRow
                }
            };
            StackLayoutFooter.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResume");
            StackLayoutFooter.SetBinding(VisualElement.IsVisibleProperty, "Actived");

            var stackContent = new StackLayout
            {
                Children =
                {
                    stackHeader,
                    labelSelectPeriod,
                    stackPeriod,
                    LabelSearchLWEmpty,
                    LW,
                    StackLayoutFooter
                }
            };

            var contentView = new ContentView
            {
                Content = stackContent
            };

            // Options button
            var optionsTap = new TapGestureRecognizer();
            optionsTap.Tapped += TapGestureRecognizerOptionsReport_Tapped;
            ImageOptions = new Frame
            {
                Padding = 0,
                HasShadow = false,
                HeightRequest = 40,
                WidthRequest = 40,
                IsClippedToBounds = true,
                Clip = new EllipseGeometry
                {
                    Center = new Point(20, 20),
                    RadiusX = 20,
                    RadiusY = 20
                },
                Content = new Label
                {
                    FontFamily = "MaterialIconsRegular",
                    FontSize = 28,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "\uE5D3",
                    TextColor = Color.White
                }
            };
            ImageOptions.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelHeaderFlow");
            ImageOptions.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: LW));
            ImageOptions.GestureRecognizers.Add(optionsTap);

            var layoutRoot = new RelativeLayout
            {
                Margin = 10
            };
            layoutRoot.Children.Add(contentView,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));
            layoutRoot.Children.Add(ImageOptions,
                Constraint.RelativeToParent(parent => parent.Width - 55),
                Constraint.RelativeToParent(parent => parent.Height - 55));

            Content = layoutRoot;
        }
    }
}
