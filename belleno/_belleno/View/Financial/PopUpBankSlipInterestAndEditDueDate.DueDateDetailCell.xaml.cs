/*
 * Builds, in code rather than XAML, the list cell for one due-date entry of the popup. The left
 * column shows the due date above a line of details, and the fixed right column shows the currency
 * sign above the amount. Every text comes from a binding to the cell's BindingContext, which the
 * list sets for each item. Every color comes from a dynamic resource, so the cell follows changes
 * to the app's resources.
 */
using System;
using FluentValidation.Results;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpBankSlipInterestAndEditDueDate : ViewBasePopUp
    {
        /// <summary>
        /// Returns a new cell and grid on each call, so nothing is shared between rows of the list.
        /// </summary>
        internal static ViewCell CreateDueDateDetailCell()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 10, 0, 10),
                RowSpacing = 0
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The right column is fixed at 80 units, so the sign and amount line up from one cell
            // to the next while the left column takes the remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            var dueDateLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // The binding is by property name string; if the item has no property with this name,
            // the label stays empty and no exception is raised.
            dueDateLabel.SetBinding(Label.TextProperty, "DueDateDetailPrint");
            dueDateLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            grid.Children.Add(dueDateLabel);

            var currencyLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "R$"
            };
            // The row is left at 0, so the sign sits directly above the amount in row 1 of the
            // same column.
            Grid.SetColumn(currencyLabel, 1);
            currencyLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            grid.Children.Add(currencyLabel);

            var dayOfWeekSpan = new Span();
            dayOfWeekSpan.SetBinding(Span.TextProperty, "DayOfWeekDetail");
            dayOfWeekSpan.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");

            var ourNumberSpan = new Span();
            ourNumberSpan.SetBinding(Span.TextProperty, "OurNumberWithDV");
            ourNumberSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");

            var installmentsSpan = new Span();
            installmentsSpan.SetBinding(Span.TextProperty, "InstallmentsDetailPrint");
            installmentsSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");

            // Joins three bound values with literal " | " separators in one label, so tail
            // truncation cuts only the end of the whole line.
            var formattedText = new FormattedString();
            formattedText.Spans.Add(dayOfWeekSpan);
            formattedText.Spans.Add(new Span { Text = " | " });
            formattedText.Spans.Add(ourNumberSpan);
            formattedText.Spans.Add(new Span { Text = " | " });
            formattedText.Spans.Add(installmentsSpan);

            var detailLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.EndAndExpand,
                FormattedText = formattedText
            };
            // Row 1 puts the details under the due date, and EndAndExpand pushes them to the
            // bottom of their space.
            Grid.SetRow(detailLabel, 1);
            grid.Children.Add(detailLabel);

            var valueLabel = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(valueLabel, 1);
            Grid.SetColumn(valueLabel, 1);
            // The amount is shown exactly as the bound property gives it, because the cell adds no
            // formatting of its own.
            valueLabel.SetBinding(Label.TextProperty, "ValueDetail");
            valueLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            grid.Children.Add(valueLabel);

            return new ViewCell { View = grid };
        }
    }
}
