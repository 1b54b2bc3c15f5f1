/*
 * Builds the visual for one bank slip row: a ViewCell wrapping a two-column grid whose labels are
 * bound to properties of the row's binding context. The top row shows the due date text beside a
 * fixed currency marker. The bottom row shows a composed detail line beside the amount. Colors
 * come from dynamic resources, so a change to those resource keys restyles cells that already
 * exist.
 */
using System;
using _belleno.Common;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace _belleno.View.Financial
{
    public partial class PopUpBankSlipInterestAndEditDueDateLoose : ViewBasePopUp
    {
        private sealed partial class BankSlipRowTemplate
        {
            /// <summary>
            /// Each call creates a new grid and new labels, so every cell gets its own view tree,
            /// and the bindings resolve against whatever BindingContext that cell receives.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                grid.Margin = new Thickness(0, 10, 0, 10);
                grid.RowSpacing = 0;
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Column 1 has a fixed width of 80 units so the currency marker and the value line
                // up from row to row, while column 0 takes the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

                var label1 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // Binding paths are plain strings, so if the property on the item is renamed, this
                // text stays empty rather than raising an error.
                label1.SetBinding(Label.TextProperty, "DueDateDetailPrint");
                label1.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                grid.Children.Add(label1);

                var label2 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "R$"
                };
                Grid.SetColumn(label2, 1);
                label2.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(label2);

                var label3 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                // No RowDefinitions are declared; placing a child in row 1 makes the grid add the
                // second row itself.
                Grid.SetRow(label3, 1);

                // Three bound spans joined by literal " | " spans form one wrapping line, for
                // example day of week | our number | installments, and each bound span has its own
                // color.
                var formattedString = new FormattedString();

                var span1 = new Span();
                span1.SetBinding(Span.TextProperty, "DayOfWeekDetail");
                span1.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");
                formattedString.Spans.Add(span1);

                var span2 = new Span { Text = " | " };
                formattedString.Spans.Add(span2);

                var span3 = new Span();
                span3.SetBinding(Span.TextProperty, "OurNumberWithDV");
                span3.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                formattedString.Spans.Add(span3);

                var span4 = new Span { Text = " | " };
                formattedString.Spans.Add(span4);

                var span5 = new Span();
                span5.SetBinding(Span.TextProperty, "InstallmentsDetailPrint");
                span5.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                formattedString.Spans.Add(span5);

                label3.FormattedText = formattedString;
                grid.Children.Add(label3);

                var label4 = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // This label sits under the "R$" marker, in the same 80-unit column.
                Grid.SetRow(label4, 1);
                Grid.SetColumn(label4, 1);
                label4.SetBinding(Label.TextProperty, "ValueDetail");
                label4.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                grid.Children.Add(label4);

                // Wrapping the grid in a ViewCell lets the result be used as a list cell.
                var viewCell = new ViewCell();
                viewCell.View = grid;

                return viewCell;
            }
        }
    }
}
