/*
 * Builds the bank-slip report page in code: a header, a start/end date range with a filter tap, a
 * grouped list, a legend, a totals footer and a floating options button.
 */
using System.Collections.Generic;
using System;
using _belleno.Common;
using Com.OneSignal;
using _belleno.Model;
using _belleno.Converters;
using _belleno.CustomRenderers;

using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Microsoft.AppCenter.Analytics;

namespace _belleno.View.Financial.Report
{
    public partial class ReportBankSlip : ViewBase
    {
        private Label LabelTitle;
        private StackLayout StackLayoutDaily;
        private DatePickerSystem DatePickerStart;
        private DatePickerSystem DatePickerEnd;
        private StackLayout LabelSearchLWEmpty;
        /// <summary>
        /// Starts hidden, and the floating options button binds its visibility to this list's
        /// IsVisible, so the two appear and disappear together.
        /// </summary>
        private ListView LW;
        private StackLayout StackLayoutLegend;
        private StackLayout StackLayoutFooter;
        private Frame ImageOptions;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("invertBoolConverter", new InvertBoolConverter());
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");

            var rootLayout = new RelativeLayout { Margin = new Thickness(10) };

            var contentView = new ContentView();
            RelativeLayout.SetHeightConstraint(contentView, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(contentView, Constraint.RelativeToParent(parent => parent.Width));

            var mainLayout = new StackLayout();

            // Header
            var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            LabelTitle = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Relatórios de boletos"
            };
            LabelTitle.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            headerLayout.Children.Add(LabelTitle);

            var labelBack = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            labelBack.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var tapBack = new TapGestureRecognizer();
            tapBack.Tapped += Back_Clicked;
            labelBack.GestureRecognizers.Add(tapBack);
            headerLayout.Children.Add(labelBack);

            mainLayout.Children.Add(headerLayout);

            // Period selection
            StackLayoutDaily = new StackLayout { IsVisible = true };

            var labelPeriod = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Text = "Selecione o período"
            };
            labelPeriod.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            StackLayoutDaily.Children.Add(labelPeriod);

            var periodLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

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

            DatePickerStart = new DatePickerSystem
            {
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

            periodLayout.Children.Add(startLayout);

            var endLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var labelUntil = new Label
            {
                Margin = new Thickness(0, 10),
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Text = " à "
            };
            labelUntil.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            endLayout.Children.Add(labelUntil);

            var labelEndIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                Text = "\uE8DF",
                VerticalOptions = LayoutOptions.Center
            };
            labelEndIcon.SetDynamicResource(Label.TextColorProperty, "LabelColorSystem");
            endLayout.Children.Add(labelEndIcon);

            DatePickerEnd = new DatePickerSystem
            {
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

            periodLayout.Children.Add(endLayout);

            var labelFilter = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                Text = "\uE8B6",
                VerticalOptions = LayoutOptions.Center
            };
            labelFilter.SetDynamicResource(Label.TextColorProperty, "LabelColorSystem");
            var tapFilter = new TapGestureRecognizer();
            tapFilter.Tapped += TapGestureRecognizerFilter_Tapped;
            labelFilter.GestureRecognizers.Add(tapFilter);
            periodLayout.Children.Add(labelFilter);

            StackLayoutDaily.Children.Add(periodLayout);
            mainLayout.Children.Add(StackLayoutDaily);

            // Empty list message
            LabelSearchLWEmpty = new StackLayout
            {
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

            // Bank slip list
            LW = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                GroupDisplayBinding = new Binding("Header1"),
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                IsPullToRefreshEnabled = true,
                IsVisible = false
            };
            LW.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");
            LW.ItemTapped += LW_ItemTapped;
            LW.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");
            LW.GroupHeaderTemplate = new DataTemplate(new GroupHeaderTemplateLoader { root = this }.LoadDataTemplate);
            LW.ItemTemplate = CreateBankSlipItemTemplate();
            mainLayout.Children.Add(LW);

            // Legend
            StackLayoutLegend = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            var labelPaid = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap
            };
            var spanPaidBullet = new Span { Text = "•" };
            spanPaidBullet.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");
            var spanPaidText = new Span { Text = " Pagos" };
            spanPaidText.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            var formattedPaid = new FormattedString();
            formattedPaid.Spans.Add(spanPaidBullet);
            formattedPaid.Spans.Add(spanPaidText);
            labelPaid.FormattedText = formattedPaid;
            StackLayoutLegend.Children.Add(labelPaid);

            var labelPending = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap
            };
            var spanPendingBullet = new Span { Text = "•" };
            spanPendingBullet.SetDynamicResource(Span.TextColorProperty, "LabelWarning");
            var spanPendingText = new Span { Text = " Pendente pagamento" };
            spanPendingText.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            var formattedPending = new FormattedString();
            formattedPending.Spans.Add(spanPendingBullet);
            formattedPending.Spans.Add(spanPendingText);
            labelPending.FormattedText = formattedPending;
            StackLayoutLegend.Children.Add(labelPending);

            var labelOverdue = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap
            };
            var spanOverdueBullet = new Span { Text = "•" };
            spanOverdueBullet.SetDynamicResource(Span.TextColorProperty, "LabelRed");
            var spanOverdueText = new Span { Text = " Vencidos / cancelados" };
            spanOverdueText.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            var formattedOverdue = new FormattedString();
            formattedOverdue.Spans.Add(spanOverdueBullet);
            formattedOverdue.Spans.Add(spanOverdueText);
            labelOverdue.FormattedText = formattedOverdue;
            StackLayoutLegend.Children.Add(labelOverdue);

            mainLayout.Children.Add(StackLayoutLegend);

            // Footer with totals
            StackLayoutFooter = new StackLayout
            {
                HeightRequest = 90,
                VerticalOptions = LayoutOptions.End
            };
            StackLayoutFooter.SetDynamicResource(BackgroundColorProperty, "BackgroundColorResume");
            StackLayoutFooter.SetBinding(IsVisibleProperty, new Binding("IsVisible"));

            var footerLine = new BoxView
            {
                BackgroundColor = Color.FromRgba(211, 211, 211, 91),
                HeightRequest = 1,
                Opacity = 0.75
            };
            StackLayoutFooter.Children.Add(footerLine);

            var footerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var footerGrid = new Grid();
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var valueSeparator = new BoxView
            {
                BackgroundColor = Color.FromRgba(211, 211, 211, 91),
                HeightRequest = 1,
                Opacity = 0.75
            };
            footerGrid.Children.Add(valueSeparator);

            var valueLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetColumn(valueLayout, 1);

            var labelValueCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Valor",
                VerticalTextAlignment = TextAlignment.Center
            };
            labelValueCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            valueLayout.Children.Add(labelValueCaption);

            var labelValue = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 14,
                LineBreakMode = LineBreakMode.NoWrap
            };
            labelValue.SetBinding(Label.TextProperty, new Binding("LabelValueFooter"));
            labelValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            valueLayout.Children.Add(labelValue);

            footerGrid.Children.Add(valueLayout);

            var quantitySeparator = new BoxView
            {
                BackgroundColor = Color.FromRgba(211, 211, 211, 91),
                HeightRequest = 1,
                Opacity = 0.75
            };
            Grid.SetColumn(quantitySeparator, 2);
            footerGrid.Children.Add(quantitySeparator);

            var quantityLayout = new StackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(quantityLayout, 3);

            var labelQuantityCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Quantidade",
                VerticalTextAlignment = TextAlignment.Center
            };
            labelQuantityCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            quantityLayout.Children.Add(labelQuantityCaption);

            var labelQuantity = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 14,
                LineBreakMode = LineBreakMode.NoWrap
            };
            labelQuantity.SetBinding(Label.TextProperty, new Binding("LabelFooter"));
            labelQuantity.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            quantityLayout.Children.Add(labelQuantity);

            footerGrid.Children.Add(quantityLayout);

            footerLayout.Children.Add(footerGrid);
            StackLayoutFooter.Children.Add(footerLayout);
            mainLayout.Children.Add(StackLayoutFooter);

            contentView.Content = mainLayout;
            ((ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(contentView);

            // Floating options button
            ImageOptions = new Frame
            {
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

            ((ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(ImageOptions);

            Content = rootLayout;
        }
    }
}
