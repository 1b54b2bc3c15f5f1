/*
 * Builds, in code, the visual cell for one row of the clients-without-sales report list: a
 * three-column grid whose labels bind to the row item's RowNumber, Client, CreatedAtDetail,
 * QuantitySales and ValueInvoiceDetail properties. LoadDataTemplate creates a fresh grid and
 * labels on each call and wraps them in a ViewCell, so each row gets its own controls. Text colors
 * come from dynamic resources rather than fixed values, so they follow whatever the resource
 * dictionary holds at runtime.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Model;
using _belleno.Common;
using Xamarin.Essentials;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportClientsNotSale : ViewBase
    {
        private sealed partial class ClientRowTemplate
        {
            internal object[] parentValues;
            internal ReportClientsNotSale root;

            /// <summary>
            /// Every call returns a new ViewCell and nothing is cached, so each cell's bindings
            /// resolve only against that cell's own BindingContext, the row item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    RowSpacing = 0
                };
                // Column 0 (30 units) holds the row number, column 1 takes the remaining width for
                // the client and the detail line, and column 2 (60 units) holds the currency mark
                // and the value.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var rowNumberLabel = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // Spanning two rows keeps the number beside both the client line and the detail
                // line.
                Grid.SetRowSpan(rowNumberLabel, 2);
                var rowNumberText = new FormattedString();
                var separatorSpan = new Span { Text = "| " };
                separatorSpan.SetDynamicResource(Span.TextColorProperty, "LabelColorSystem");
                rowNumberText.Spans.Add(separatorSpan);
                var numberSpan = new Span();
                // Bound relative to the cell's item; with RowNumber 3 the label reads "| 3º" once
                // the separator and ordinal spans are added around it.
                numberSpan.SetBinding(Span.TextProperty, "RowNumber");
                numberSpan.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");
                rowNumberText.Spans.Add(numberSpan);
                var ordinalSpan = new Span { Text = "º" };
                ordinalSpan.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");
                rowNumberText.Spans.Add(ordinalSpan);
                rowNumberLabel.FormattedText = rowNumberText;
                grid.Children.Add(rowNumberLabel);

                var clientLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                Grid.SetColumn(clientLabel, 1);
                // WordWrap lets a long client name grow the Auto-height first row instead of being
                // cut off.
                clientLabel.SetBinding(Label.TextProperty, "Client");
                clientLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                grid.Children.Add(clientLabel);

                var currencyLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "R$"
                };
                Grid.SetColumn(currencyLabel, 2);
                currencyLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(currencyLabel);

                var detailLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.End
                };
                // Row 1 sits beneath the client name in the same column, and tail truncation keeps
                // the detail on a single line.
                Grid.SetRow(detailLabel, 1);
                Grid.SetColumn(detailLabel, 1);
                var detailText = new FormattedString();
                // The captions are followed by the row's last order date and order count, bound as
                // in the top clients report: "Ultimo pedido 05/03/2024 | Quantidade de pedidos 2".
                foreach (var (text, path) in new (string, string)[] { ("Ultimo pedido ", null), (null, "CreatedAtDetail"), (" | ", null), ("Quantidade de pedidos ", null), (null, "QuantitySales") })
                {
                    // Caption entries carry literal text and a null path; bound entries carry null
                    // text, which the binding then fills.
                    var span = new Span { Text = text };
                    if (path != null)
                        span.SetBinding(Span.TextProperty, path);
                    span.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                    detailText.Spans.Add(span);
                }
                detailLabel.FormattedText = detailText;
                grid.Children.Add(detailLabel);

                var valueLabel = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(valueLabel, 1);
                // The value sits under the "R$" mark in column 2, both centered, so the mark reads
                // as its unit.
                Grid.SetColumn(valueLabel, 2);
                valueLabel.SetBinding(Label.TextProperty, "ValueInvoiceDetail");
                valueLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                grid.Children.Add(valueLabel);

                // The grid is wrapped in a ViewCell because list rows are cells rather than plain
                // views.
                var cell = new ViewCell();
                cell.View = grid;
                return cell;
            }
        }
    }
}
