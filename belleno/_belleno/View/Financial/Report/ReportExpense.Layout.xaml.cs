/*
 * Builds the expense report page in code: date pickers seeded from Session.FiltersView, an
 * empty-data notice and a grouped list that both start hidden, and a footer bound to Total and
 * Quantity.
 */
using System;
using System.Collections.Generic;
using _belleno.Common;
using _belleno.Converters;
using _belleno.CustomRenderers;
using _belleno.Model.Financial;

using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace _belleno.View.Financial.Report
{
    public partial class ReportExpense : ViewBase
    {
        private DatePickerSystem DatePickerStart;
        private DatePickerSystem DatePickerEnd;
        private StackLayout LabelSearchLWEmpty;
        /// <summary>
        /// Starts hidden; the floating options button binds its own visibility to this list's
        /// IsVisible.
        /// </summary>
        private ListView LW;
        private StackLayout StackLayoutFooter;
        private Frame ImageOptions;

        /// <summary>
        /// Builds the page in code; the footer binds Total, Quantity and IsVisible
        /// from the binding context, and the options button appears only while LW is visible.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("invertBoolConverter", new InvertBoolConverter());
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");

            var rootLayout = new RelativeLayout
            {
                Margin = new Thickness(10)
            };

            var contentView = new ContentView();
            RelativeLayout.SetHeightConstraint(contentView, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(contentView, Constraint.RelativeToParent(parent => parent.Width));

            var mainStack = new StackLayout();

            // Header
            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var titleLabel = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Despesas"
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            headerStack.Children.Add(titleLabel);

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
            headerStack.Children.Add(backLabel);

            mainStack.Children.Add(headerStack);

            // Period selection
            var periodLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Text = "Selecione o período"
            };
            periodLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            mainStack.Children.Add(periodLabel);

            var periodStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var startStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var startIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                Text = "\uE8DF",
                VerticalOptions = LayoutOptions.Center
            };
            startIcon.SetDynamicResource(Label.TextColorProperty, "LabelColorSystem");
            startStack.Children.Add(startIcon);

            var startPicker = DatePickerStart = new DatePickerSystem
            {
                // The picker shows the period queried (set before the event is wired).
                Date = Session.FiltersView.StartDate,
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Format = "dd/MM/yyyy",
                MaximumDate = new DateTime(2100, 1, 1),
                MinimumDate = new DateTime(2019, 1, 1),
                WidthRequest = 100
            };
            startPicker.DateSelected += DatePickerStart_DateSelected;
            startPicker.SetDynamicResource(DatePicker.TextColorProperty, "LabelTextColorDefault");
            startStack.Children.Add(startPicker);

            periodStack.Children.Add(startStack);

            var endStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var toLabel = new Label
            {
                Margin = new Thickness(0, 10),
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Text = " à "
            };
            toLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            endStack.Children.Add(toLabel);

            var endIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                Text = "\uE8DF",
                VerticalOptions = LayoutOptions.Center
            };
            endIcon.SetDynamicResource(Label.TextColorProperty, "LabelColorSystem");
            endStack.Children.Add(endIcon);

            var endPicker = DatePickerEnd = new DatePickerSystem
            {
                Date = Session.FiltersView.EndDate,
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                Format = "dd/MM/yyyy",
                MaximumDate = new DateTime(2100, 1, 1),
                MinimumDate = new DateTime(2019, 1, 1),
                WidthRequest = 100
            };
            endPicker.DateSelected += DatePickerEnd_DateSelected;
            endPicker.SetDynamicResource(DatePicker.TextColorProperty, "LabelTextColorDefault");
            endStack.Children.Add(endPicker);

            periodStack.Children.Add(endStack);
            mainStack.Children.Add(periodStack);

            // Empty list notice
            LabelSearchLWEmpty = new StackLayout
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var emptyIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            emptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelSearchLWEmpty.Children.Add(emptyIcon);

            var emptyText = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            emptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelSearchLWEmpty.Children.Add(emptyText);

            mainStack.Children.Add(LabelSearchLWEmpty);

            // Expense list
            LW = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                GroupDisplayBinding = new Binding("Header1"),
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                IsPullToRefreshEnabled = true,
                IsVisible = false,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            LW.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
            LW.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");
            LW.ItemTapped += LW_ItemTapped;

            var groupHeaderTemplate = new DataTemplate();
            var groupHeaderLoader = new GroupHeaderTemplateLoader
            {
                parentValues = new object[] { groupHeaderTemplate, LW, mainStack, contentView, rootLayout, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)groupHeaderTemplate).LoadTemplate = groupHeaderLoader.LoadDataTemplate;
            LW.GroupHeaderTemplate = groupHeaderTemplate;

            var itemTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = LoadItemTemplate;
            LW.ItemTemplate = itemTemplate;

            mainStack.Children.Add(LW);

            // Footer with totals
            StackLayoutFooter = new StackLayout
            {
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.End
            };
            StackLayoutFooter.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResume");
            StackLayoutFooter.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));

            var footerLine = new BoxView
            {
                BackgroundColor = Color.FromRgba(211, 211, 211, 91),
                HeightRequest = 1,
                Opacity = 0.75
            };
            StackLayoutFooter.Children.Add(footerLine);

            var footerRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var footerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var firstSeparator = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = Color.FromRgba(211, 211, 211, 91),
                HeightRequest = 1,
                Opacity = 0.75
            };
            footerGrid.Children.Add(firstSeparator);

            var totalStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(totalStack, 1);

            var totalCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                Text = "Total despesas",
                VerticalTextAlignment = TextAlignment.Center
            };
            totalCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            totalStack.Children.Add(totalCaption);

            var totalValue = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 14
            };
            totalValue.SetBinding(Label.TextProperty, new Binding("Total"));
            totalValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            totalStack.Children.Add(totalValue);

            footerGrid.Children.Add(totalStack);

            var secondSeparator = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = Color.FromRgba(211, 211, 211, 91),
                HeightRequest = 1,
                Opacity = 0.75
            };
            Grid.SetColumn(secondSeparator, 2);
            footerGrid.Children.Add(secondSeparator);

            var typeStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(typeStack, 3);

            var typeCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                Text = "Tipo de despesas",
                VerticalTextAlignment = TextAlignment.Center
            };
            typeCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            typeStack.Children.Add(typeCaption);

            var typeValue = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 14
            };
            typeValue.SetBinding(Label.TextProperty, new Binding("Quantity"));
            typeValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            typeStack.Children.Add(typeValue);

            footerGrid.Children.Add(typeStack);

            footerRow.Children.Add(footerGrid);
            StackLayoutFooter.Children.Add(footerRow);
            mainStack.Children.Add(StackLayoutFooter);

            contentView.Content = mainStack;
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
            ImageOptions.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelHeaderFlow");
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

            var optionsIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 28,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE5D3",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            ImageOptions.Content = optionsIcon;

            ((ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(ImageOptions);

            Content = rootLayout;
        }
    }
}
