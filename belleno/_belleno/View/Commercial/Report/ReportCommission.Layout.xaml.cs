/*
 * Builds the commission report page in code: a header with a close icon, a start and end date row
 * with an Ok button, a hidden empty-state message, a list, a footer of totals bound to the page's
 * binding context, and a floating circular options button.
 */
using System;
using System.Collections.Generic;
using _belleno.Common;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using CustomRenderers = _belleno.CustomRenderers;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportCommission : ViewBase
    {
        /// <summary>
        /// Assigned only in InitializeComponent, so these stay null until it runs.
        /// </summary>
        private CustomRenderers.DatePickerSystem DatePickerStart;
        private CustomRenderers.DatePickerSystem DatePickerEnd;
        private StackLayout LabelSearchLWEmpty;
        private ListView LW;
        private StackLayout StackLayoutFooter;
        private Frame ImageOptions;

        #region layout
        /// <summary>
        /// The options button follows the list's IsVisible and sits 55 units in from the parent's
        /// right and bottom edges; footer columns 0, 2, 4 and 6 hold 1.5-wide separators.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            this.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");

            var rootLayout = new RelativeLayout { Margin = new Thickness(10) };

            var contentView = new ContentView();
            RelativeLayout.SetHeightConstraint(contentView, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(contentView, Constraint.RelativeToParent(parent => parent.Width));

            var mainLayout = new StackLayout();

            // Header
            var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var labelTitle = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Comissão"
            };
            labelTitle.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            headerLayout.Children.Add(labelTitle);

            var labelClose = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            labelClose.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var tapClose = new TapGestureRecognizer();
            tapClose.Tapped += Back_Clicked;
            labelClose.GestureRecognizers.Add(tapClose);
            headerLayout.Children.Add(labelClose);

            mainLayout.Children.Add(headerLayout);

            // Period selection
            var periodLayout = new StackLayout();

            var labelPeriod = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Text = "Selecione período"
            };
            labelPeriod.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            periodLayout.Children.Add(labelPeriod);

            var periodRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            var startLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var labelStartIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                Text = "\uE8DF",
                VerticalOptions = LayoutOptions.Center
            };
            labelStartIcon.SetDynamicResource(Label.TextColorProperty, "LabelColorSystem");
            startLayout.Children.Add(labelStartIcon);

            DatePickerStart = new CustomRenderers.DatePickerSystem
            {
                StyleId = "DatePickerStart",
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Format = "dd/MM/yyyy",
                MaximumDate = new DateTime(2100, 1, 1),
                MinimumDate = new DateTime(2019, 1, 1),
                WidthRequest = 100
            };
            DatePickerStart.DateSelected += DatePickerStart_DateSelected;
            DatePickerStart.SetDynamicResource(DatePicker.TextColorProperty, "LabelTextColorDefault");
            startLayout.Children.Add(DatePickerStart);

            periodRow.Children.Add(startLayout);

            var endLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var labelTo = new Label
            {
                Margin = new Thickness(0, 10),
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Text = " à "
            };
            labelTo.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            endLayout.Children.Add(labelTo);

            var labelEndIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                Text = "\uE8DF",
                VerticalOptions = LayoutOptions.Center
            };
            labelEndIcon.SetDynamicResource(Label.TextColorProperty, "LabelColorSystem");
            endLayout.Children.Add(labelEndIcon);

            DatePickerEnd = new CustomRenderers.DatePickerSystem
            {
                StyleId = "DatePickerEnd",
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Format = "dd/MM/yyyy",
                MaximumDate = new DateTime(2100, 1, 1),
                MinimumDate = new DateTime(2019, 1, 1),
                WidthRequest = 100
            };
            DatePickerEnd.DateSelected += DatePickerEnd_DateSelected;
            DatePickerEnd.SetDynamicResource(DatePicker.TextColorProperty, "LabelTextColorDefault");
            endLayout.Children.Add(DatePickerEnd);

            periodRow.Children.Add(endLayout);

            var frameOk = new Frame
            {
                Padding = new Thickness(8),
                CornerRadius = 15,
                HasShadow = false,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            frameOk.SetDynamicResource(BackgroundColorProperty, "LabelCurvedBackgroundColor");
            var tapOk = new TapGestureRecognizer();
            tapOk.Tapped += TapGestureRecognizer_Tapped;
            frameOk.GestureRecognizers.Add(tapOk);

            var labelOk = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Ok",
                VerticalOptions = LayoutOptions.Center
            };
            labelOk.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            frameOk.Content = labelOk;
            periodRow.Children.Add(frameOk);

            periodLayout.Children.Add(periodRow);
            mainLayout.Children.Add(periodLayout);

            // Empty list message
            LabelSearchLWEmpty = new StackLayout
            {
                StyleId = "LabelSearchLWEmpty",
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var labelEmptyIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            labelEmptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelSearchLWEmpty.Children.Add(labelEmptyIcon);

            var labelEmpty = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            labelEmpty.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelSearchLWEmpty.Children.Add(labelEmpty);

            mainLayout.Children.Add(LabelSearchLWEmpty);

            // List
            LW = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                StyleId = "LW",
                HasUnevenRows = true
            };
            LW.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");
            LW.ItemTapped += LW1_ItemTapped;
            LW.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");
            LW.ItemTemplate = new DataTemplate(LoadItemTemplate);
            mainLayout.Children.Add(LW);

            // Footer with totals
            StackLayoutFooter = new StackLayout
            {
                StyleId = "StackLayoutFooter",
                HeightRequest = 80,
                VerticalOptions = LayoutOptions.End
            };
            StackLayoutFooter.SetDynamicResource(BackgroundColorProperty, "BackgroundColorResume");
            StackLayoutFooter.SetBinding(IsVisibleProperty, new Binding("ISVisible"));

            StackLayoutFooter.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#5BD3D3D3"),
                HeightRequest = 1,
                Opacity = 0.75
            });

            var footerRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            var footerGrid = new Grid { VerticalOptions = LayoutOptions.Start };
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            footerGrid.Children.Add(CreateFooterSeparator(0));
            footerGrid.Children.Add(CreateFooterColumn(1, "Vendedores", "QuantitySales"));
            footerGrid.Children.Add(CreateFooterSeparator(2));
            footerGrid.Children.Add(CreateFooterColumn(3, "Vendas", "QuantitySalesTotal"));
            footerGrid.Children.Add(CreateFooterSeparator(4));
            footerGrid.Children.Add(CreateFooterColumn(5, "Faturado", "ValueSales"));
            footerGrid.Children.Add(CreateFooterSeparator(6));
            footerGrid.Children.Add(CreateFooterColumn(7, "Comissão", "ValueCommission"));

            footerRow.Children.Add(footerGrid);
            StackLayoutFooter.Children.Add(footerRow);
            mainLayout.Children.Add(StackLayoutFooter);

            contentView.Content = mainLayout;
            ((ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(contentView);

            // Options button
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
            ImageOptions.SetBinding(IsVisibleProperty, new Binding("IsVisible", source: LW));
            RelativeLayout.SetXConstraint(ImageOptions, Constraint.RelativeToParent(parent => parent.Width - 55));
            RelativeLayout.SetYConstraint(ImageOptions, Constraint.RelativeToParent(parent => parent.Height - 55));
            var tapOptions = new TapGestureRecognizer();
            tapOptions.Tapped += TapGestureRecognizerOptionsReport_Tapped;
            ImageOptions.GestureRecognizers.Add(tapOptions);
            ImageOptions.Clip = new Xamarin.Forms.Shapes.EllipseGeometry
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
            ((ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(ImageOptions);

            Content = rootLayout;
        }

        private static BoxView CreateFooterSeparator(int column)
        {
            var separator = new BoxView
            {
                Margin = new Thickness(0, 5, 0, 5),
                BackgroundColor = Color.FromHex("#5BD3D3D3"),
                HeightRequest = 1,
                Opacity = 0.75
            };
            // The caller passes the even column indexes here.
            Grid.SetColumn(separator, column);
            return separator;
        }

        private static StackLayout CreateFooterColumn(int column, string caption, string valuePath)
        {
            var layout = new StackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(layout, column);

            var labelCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                Text = caption,
                VerticalTextAlignment = TextAlignment.Center
            };
            labelCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            layout.Children.Add(labelCaption);

            var labelValue = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 14
            };
            // The path resolves against the binding context inherited from the page.
            labelValue.SetBinding(Label.TextProperty, new Binding(valuePath));
            labelValue.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            layout.Children.Add(labelValue);

            return layout;
        }
        #endregion
    }
}
