/*
 * Builds, in code, the list row that shows one fiscal invoice in the report: a grid with three
 * columns and two rows whose labels bind to the item's properties. LoadDataTemplate creates a new
 * ViewCell on every call, and its bindings are given no source, so they resolve against whatever
 * BindingContext the list assigns to that cell. Most text colors come from dynamic resources. The
 * invoice status color is instead bound to the item.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal.Report
{
    public partial class ReportFiscalInvoice : _belleno.Common.ViewBase
    {
        private sealed partial class InvoiceItemTemplate
        {
            internal object[] parentValues;
            internal ReportFiscalInvoice root;

            /// <summary>
            /// Nothing is cached between calls, so each returned cell owns its own grid, labels and
            /// spans.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();

                #region Columns

                // No RowDefinitions are added, so the Grid creates row 1 itself when children are
                // placed in it with Grid.SetRow. RowSpacing 0 keeps the two text lines tight.
                Grid view = new Grid();
                view.RowSpacing = 0;

                // The converter reads "25" and "60" as absolute widths and "*" as a star width.
                // Column 1 therefore gets all the width left after the two fixed side columns.
                ColumnDefinition column01 = new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("25") };
                view.ColumnDefinitions.Add(column01);

                ColumnDefinition column02 = new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") };
                view.ColumnDefinitions.Add(column02);

                ColumnDefinition column03 = new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("60") };
                view.ColumnDefinitions.Add(column03);

                #endregion

                view.Margin = new Thickness(0, 5, 0, 5);

                #region Column 01

                // With no Grid.SetColumn call, the label stays in column 0 and spans both rows.
                // For a RowNumber of 3 it renders "| 3º".
                Label labelHeaderRowNumber = new Label() { FontFamily = "Oswald-Regular", FontSize = 12, HorizontalOptions = LayoutOptions.StartAndExpand, LineBreakMode = LineBreakMode.NoWrap, VerticalOptions = LayoutOptions.StartAndExpand };
                Grid.SetRowSpan(labelHeaderRowNumber, 2);

                Span spanRowSeparator = new Span() { Text = "| " };
                // A dynamic resource is used here instead of a fixed color, so a change to the
                // resource updates existing cells without rebuilding them.
                spanRowSeparator.SetDynamicResource(Span.TextColorProperty, "LabelColorSystem");
                Span spanHeaderRowNumber = new Span();
                spanHeaderRowNumber.SetBinding(Span.TextProperty, new Binding("RowNumber"));
                spanHeaderRowNumber.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");

                Span separatorGrade = new Span() { Text = "º" };
                separatorGrade.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");

                labelHeaderRowNumber.FormattedText = new FormattedString()
                {
                    Spans =
                    {
                        spanRowSeparator,
                        spanHeaderRowNumber,

                        separatorGrade
                    }
                };

                view.Children.Add(labelHeaderRowNumber);

                #endregion

                #region Column 02

                // This is row 0 of column 1. For Number 120 it shows "Nº 120 - " followed by the
                // client name. TextTransform upper-cases the whole string, and long names are cut
                // at the tail.
                Label clientLabel = new Label() { FontFamily = "Oxygen-Bold", FontSize = 14, LineBreakMode = LineBreakMode.TailTruncation, TextTransform = TextTransform.Uppercase, };
                Grid.SetColumn(clientLabel, 1);
                clientLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

                Span labelRowNumber = new Span() { Text = "Nº " };
                Span dataRowNumber = new Span();
                dataRowNumber.SetBinding(Span.TextProperty, new Binding("Number"));
                Span noneGrade = new Span() { Text = " - " };
                Span dataClientName = new Span();
                dataClientName.SetBinding(Span.TextProperty, new Binding("ClientName"));

                clientLabel.FormattedText = new FormattedString()
                {
                    Spans =
                    {
                        labelRowNumber,
                        dataRowNumber,
                        noneGrade,
                        dataClientName
                    }
                };

                view.Children.Add(clientLabel);

                #endregion

                #region Column 03

                // This is row 0 of column 2. It holds only the fixed "R$" prefix, which sits above
                // the bound amount placed in row 1 of the same column.
                Label saleDateLabel = new Label() { FontFamily = "Oxygen-Regular", FontSize = 10, HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.NoWrap, Text = "R$" };
                Grid.SetColumn(saleDateLabel, 2);
                saleDateLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                view.Children.Add(saleDateLabel);

                // This is row 1 of column 1. It shows the send date, then " | ", then the status
                // text, in one truncating line.
                Label dateRowNumber = new Label() { FontFamily = "Oxygen-Regular", FontSize = 10, LineBreakMode = LineBreakMode.TailTruncation, VerticalOptions = LayoutOptions.End };
                Grid.SetRow(dateRowNumber, 1);
                Grid.SetColumn(dateRowNumber, 1);

                Span dateSpan = new Span() { Text = "Data envio receita " };
                dateSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                Span dateInvoice = new Span();
                dateInvoice.SetBinding(Span.TextProperty, new Binding("DateReceiptDetail"));
                dateInvoice.SetDynamicResource(Span.TextColorProperty, "LabelGray");

                Span dateRowSeparete = new Span() { Text = " | " };
                dateRowSeparete.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                Span valueSpan = new Span();
                valueSpan.SetBinding(Span.TextProperty, new Binding("FiscalInvoiceStatusDetail"));
                // Only the status span takes its color per item. ColorFiscalInvoiceStatusDetail
                // must therefore yield a value that TextColorProperty accepts, or the span keeps
                // its default color.
                valueSpan.SetBinding(Span.TextColorProperty, new Binding("ColorFiscalInvoiceStatusDetail"));

                dateRowNumber.FormattedText = new FormattedString()
                {
                    Spans =
                    {
                        dateSpan,
                        dateInvoice,
                        dateRowSeparete,
                        valueSpan
                    }
                };

                view.Children.Add(dateRowNumber);


                // This label holds the amount under the "R$" prefix. It is bound to ValueDetail as
                // text, so any formatting must already be present in that property.
                Label value = new Label() { FontFamily = "Oswald-Regular", FontSize = 14, HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.TailTruncation };
                Grid.SetRow(value, 1);
                Grid.SetColumn(value, 2);
                value.SetBinding(Label.TextProperty, new Binding("ValueDetail"));
                value.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                view.Children.Add(value);

                #endregion

                // The grid becomes the cell's only view, and the caller receives the finished cell
                // as an object.
                viewCell.View = view;
                return viewCell;
            }
        }
    }
}
