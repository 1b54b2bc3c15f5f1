/*
 * Builds the top-clients report page in code, wiring taps to handlers, binding the footer to
 * DataNotNull and Total, then storing named controls in fields.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace _belleno.View.Commercial.Report {

    public partial class ReportTopClients : global::_belleno.Common.ViewBase {

        private Label LabelSelectMonth;
        private Label LabelSelectYear;
        private StackLayout LabelSearchLWEmpty;
        private ListView LW;
        private StackLayout StackLayoutFooter;
        private Frame ImageOptions;

        /// <summary>
        /// Fields stay null until this runs; the options button is visible only while the list is
        /// visible, and both start hidden.
        /// </summary>
        private void InitializeComponent() {
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("invertBoolConverter", new global::_belleno.Converters.InvertBoolConverter());
            SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");

            var mainLayout = new RelativeLayout();
            mainLayout.Margin = new Thickness(10);

            var mainPage = new ContentView();
            RelativeLayout.SetHeightConstraint(mainPage, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(mainPage, Constraint.RelativeToParent(parent => parent.Width));

            var mainContent = new StackLayout();

            // Header with title and close icon
            var headerContainer = new StackLayout();
            var header = new StackLayout { Orientation = StackOrientation.Horizontal };

            var labelTitle = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Top 30 clientes"
            };
            labelTitle.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            header.Children.Add(labelTitle);

            var labelClose = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            labelClose.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var tapClose = new TapGestureRecognizer();
            tapClose.Tapped += Back_Clicked;
            labelClose.GestureRecognizers.Add(tapClose);
            header.Children.Add(labelClose);

            headerContainer.Children.Add(header);
            mainContent.Children.Add(headerContainer);

            var labelFilterTitle = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Text = "Selecione o mês e o ano"
            };
            labelFilterTitle.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            mainContent.Children.Add(labelFilterTitle);

            // Month and year filters
            var stackMonthAndYear = new StackLayout { Orientation = StackOrientation.Horizontal };

            var stackMonthContent = new StackLayout {
                Margin = new Thickness(0, 0, 10, 10),
                Orientation = StackOrientation.Vertical
            };

            var labelMonthCaption = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 10,
                Text = "Mês"
            };
            labelMonthCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackMonthContent.Children.Add(labelMonthCaption);

            var stackSelectMonth = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                WidthRequest = 150
            };
            var tapSelectMonth = new TapGestureRecognizer();
            tapSelectMonth.Tapped += TapGestureRecognizerSelectMonth_Tapped;
            stackSelectMonth.GestureRecognizers.Add(tapSelectMonth);

            var labelSelectMonth = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Selecione"
            };
            labelSelectMonth.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            stackSelectMonth.Children.Add(labelSelectMonth);

            var labelMonthArrow = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = "\uE5C5"
            };
            labelMonthArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            stackSelectMonth.Children.Add(labelMonthArrow);

            stackMonthContent.Children.Add(stackSelectMonth);

            var boxViewMonth = new BoxView {
                HeightRequest = 1.2,
                WidthRequest = 1.2
            };
            boxViewMonth.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");
            stackMonthContent.Children.Add(boxViewMonth);

            stackMonthAndYear.Children.Add(stackMonthContent);

            var stackYearContent = new StackLayout {
                Orientation = StackOrientation.Vertical,
                WidthRequest = 150
            };
            var tapSelectYear = new TapGestureRecognizer();
            tapSelectYear.Tapped += TapGestureRecognizerSelectYear_Tapped;
            stackYearContent.GestureRecognizers.Add(tapSelectYear);

            var labelYearCaption = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 10,
                Text = "Ano"
            };
            labelYearCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackYearContent.Children.Add(labelYearCaption);

            var stackSelectYear = new StackLayout { Orientation = StackOrientation.Horizontal };

            var labelSelectYear = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Selecione"
            };
            labelSelectYear.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            stackSelectYear.Children.Add(labelSelectYear);

            var labelYearArrow = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = "\uE5C5"
            };
            labelYearArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            stackSelectYear.Children.Add(labelYearArrow);

            stackYearContent.Children.Add(stackSelectYear);

            var boxViewYear = new BoxView {
                HeightRequest = 1.2,
                WidthRequest = 1.2
            };
            boxViewYear.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");
            stackYearContent.Children.Add(boxViewYear);

            stackMonthAndYear.Children.Add(stackYearContent);
            mainContent.Children.Add(stackMonthAndYear);

            // Empty list notice
            var stackSearchEmpty = new StackLayout {
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var labelEmptyIcon = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            labelEmptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackSearchEmpty.Children.Add(labelEmptyIcon);

            var labelEmptyText = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            labelEmptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackSearchEmpty.Children.Add(labelEmptyText);

            mainContent.Children.Add(stackSearchEmpty);

            // Client list
            var listView = new ListView(ListViewCachingStrategy.RecycleElement);
            listView.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
            listView.HasUnevenRows = true;
            listView.IsPullToRefreshEnabled = true;
            listView.IsVisible = false;
            listView.ItemTapped += LW_ItemTapped;
            listView.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");

            var itemTemplate = new DataTemplate();
            var templateLoader = new TopClientCellTemplate();
            templateLoader.parentValues = new object[] { itemTemplate, listView, mainContent, mainPage, mainLayout, this };
            templateLoader.root = this;
            ((IDataTemplate)itemTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
            listView.ItemTemplate = itemTemplate;

            mainContent.Children.Add(listView);

            // Footer with the invoiced total
            var footer = new StackLayout();
            footer.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResume");
            footer.HeightRequest = 80;
            footer.SetBinding(VisualElement.IsVisibleProperty, new Binding("DataNotNull"));
            footer.VerticalOptions = LayoutOptions.End;

            var lineColor = new Color(0.8274509906768799, 0.8274509906768799, 0.8274509906768799, 0.35686275362968445);

            var footerLine = new BoxView {
                BackgroundColor = lineColor,
                HeightRequest = 1,
                Opacity = 0.75
            };
            footer.Children.Add(footerLine);

            var stackFooterValue = new StackLayout { Orientation = StackOrientation.Horizontal };

            var gridFooterValue = new Grid {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            gridFooterValue.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            gridFooterValue.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var columnLine = new BoxView {
                BackgroundColor = lineColor,
                HeightRequest = 1,
                Opacity = 0.75
            };
            gridFooterValue.Children.Add(columnLine);

            var stackLabelValue = new StackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(stackLabelValue, 1);

            var labelFooterCaption = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                Text = "Total faturado top 30 clientes",
                VerticalTextAlignment = TextAlignment.Center
            };
            labelFooterCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackLabelValue.Children.Add(labelFooterCaption);

            var labelFooterValue = new Label {
                FontFamily = "Oswald-Regular",
                FontSize = 14
            };
            labelFooterValue.SetBinding(Label.TextProperty, new Binding("Total"));
            labelFooterValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            stackLabelValue.Children.Add(labelFooterValue);

            gridFooterValue.Children.Add(stackLabelValue);
            stackFooterValue.Children.Add(gridFooterValue);
            footer.Children.Add(stackFooterValue);
            mainContent.Children.Add(footer);

            mainPage.Content = mainContent;
            ((ICollection<Xamarin.Forms.View>)mainLayout.Children).Add(mainPage);

            // Round options button
            var frameOptions = new Frame {
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                WidthRequest = 40
            };
            frameOptions.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelHeaderFlow");
            frameOptions.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: listView));
            RelativeLayout.SetXConstraint(frameOptions, Constraint.RelativeToParent(parent => parent.Width - 55));
            RelativeLayout.SetYConstraint(frameOptions, Constraint.RelativeToParent(parent => parent.Height - 55));

            var tapOptions = new TapGestureRecognizer();
            tapOptions.Tapped += TapGestureRecognizerOptionsReport_Tapped;
            frameOptions.GestureRecognizers.Add(tapOptions);

            frameOptions.Clip = new global::Xamarin.Forms.Shapes.EllipseGeometry {
                Center = new Point(20, 20),
                RadiusX = 20,
                RadiusY = 20
            };

            var labelIconOptions = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 28,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE5D3",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            frameOptions.Content = labelIconOptions;

            ((ICollection<Xamarin.Forms.View>)mainLayout.Children).Add(frameOptions);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("LabelSelectMonth", labelSelectMonth);
            if (labelSelectMonth.StyleId == null) {
                labelSelectMonth.StyleId = "LabelSelectMonth";
            }
            nameScope.RegisterName("LabelSelectYear", labelSelectYear);
            if (labelSelectYear.StyleId == null) {
                labelSelectYear.StyleId = "LabelSelectYear";
            }
            nameScope.RegisterName("LabelSearchLWEmpty", stackSearchEmpty);
            if (stackSearchEmpty.StyleId == null) {
                stackSearchEmpty.StyleId = "LabelSearchLWEmpty";
            }
            nameScope.RegisterName("LW", listView);
            if (listView.StyleId == null) {
                listView.StyleId = "LW";
            }
            nameScope.RegisterName("StackLayoutFooter", footer);
            if (footer.StyleId == null) {
                footer.StyleId = "StackLayoutFooter";
            }
            nameScope.RegisterName("ImageOptions", frameOptions);
            if (frameOptions.StyleId == null) {
                frameOptions.StyleId = "ImageOptions";
            }

            this.LabelSelectMonth = labelSelectMonth;
            this.LabelSelectYear = labelSelectYear;
            this.LabelSearchLWEmpty = stackSearchEmpty;
            this.LW = listView;
            this.StackLayoutFooter = footer;
            this.ImageOptions = frameOptions;

            Content = mainLayout;
        }
    }
}
