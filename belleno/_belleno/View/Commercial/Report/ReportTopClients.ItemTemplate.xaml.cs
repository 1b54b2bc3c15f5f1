/*
 * Builds, in code, the cell shown for each row of the top-clients report list. It lays out a
 * three-column grid whose labels read RowNumber, Client, CreatedAtDetail, QuantitySales and
 * ValueInvoiceDetail through bindings, so the values come from the cell's binding context rather
 * than from this class. Text colors are attached as dynamic resources looked up by key.
 * LoadDataTemplate assembles the layout and uses CreateSpan and CreateBoundSpan for each fragment
 * of the formatted labels.
 */
using Xamarin.Forms;

namespace _belleno.View.Commercial.Report {
    public partial class ReportTopClients : global::_belleno.Common.ViewBase {

        private sealed partial class TopClientCellTemplate {
            internal object[] parentValues;
            internal ReportTopClients root;

            /// <summary>
            /// Each call builds a new grid and new labels, so every cell owns its own views, and
            /// returns them wrapped in a ViewCell.
            /// </summary>
            internal object LoadDataTemplate() {
                var grid = new Grid {
                    Margin = new Thickness(0, 10, 5, 10),
                    RowSpacing = 0
                };
                // The first column is a fixed 25 units for the rank, the star column takes the
                // remaining width for the name and details, and the last column is a fixed 60
                // units for the currency and amount.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var rankLabel = new Label {
                    FontFamily = "Oswald-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // Spanning two rows keeps the rank beside both the name line and the detail line.
                Grid.SetRowSpan(rankLabel, 2);
                // For a RowNumber of 3 this shows "| 3º", with the bar in LabelColorSystem and the
                // number and ordinal mark in LabelHeaderFlow.
                var rankText = new FormattedString();
                rankText.Spans.Add(CreateSpan("| ", "LabelColorSystem"));
                rankText.Spans.Add(CreateBoundSpan("RowNumber", "LabelHeaderFlow"));
                rankText.Spans.Add(CreateSpan("º", "LabelHeaderFlow"));
                rankLabel.FormattedText = rankText;
                grid.Children.Add(rankLabel);

                var clientLabel = new Label {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(clientLabel, 1);
                // The path is resolved against each row's item, so the same template serves every
                // client.
                clientLabel.SetBinding(Label.TextProperty, "Client");
                clientLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                grid.Children.Add(clientLabel);

                // The currency text is a fixed literal, so it is the same on every row and sits
                // above the amount in column 2.
                var currencyLabel = new Label {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "R$"
                };
                Grid.SetColumn(currencyLabel, 2);
                currencyLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(currencyLabel);

                var detailLabel = new Label {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetRow(detailLabel, 1);
                Grid.SetColumn(detailLabel, 1);
                // With a QuantitySales of 7, the line ends in "| Quantidade de pedidos 7". Tail
                // truncation cuts off the end of the line when the combined text is wider than the
                // star column.
                var detailText = new FormattedString();
                detailText.Spans.Add(CreateSpan("Ultimo pedido ", "LabelGray"));
                detailText.Spans.Add(CreateBoundSpan("CreatedAtDetail", "LabelGray"));
                detailText.Spans.Add(CreateSpan(" | ", "LabelGray"));
                detailText.Spans.Add(CreateSpan("Quantidade de pedidos ", "LabelGray"));
                detailText.Spans.Add(CreateBoundSpan("QuantitySales", "LabelGray"));
                detailLabel.FormattedText = detailText;
                grid.Children.Add(detailLabel);

                var valueLabel = new Label {
                    FontFamily = "Oswald-Regular",
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(valueLabel, 1);
                Grid.SetColumn(valueLabel, 2);
                // The amount sits under the currency label and is cut at the tail if it needs more
                // than the 60-unit column.
                valueLabel.SetBinding(Label.TextProperty, "ValueInvoiceDetail");
                valueLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                grid.Children.Add(valueLabel);

                return new ViewCell { View = grid };
            }

            /// <summary>
            /// The color is set as a dynamic resource rather than a fixed value, so a change to the
            /// resource key recolors existing cells without rebuilding them.
            /// </summary>
            private static Span CreateSpan(string text, string colorKey) {
                var span = new Span { Text = text };
                span.SetDynamicResource(Span.TextColorProperty, colorKey);
                return span;
            }

            /// <summary>
            /// The text follows the property at the given path on the binding context that the span
            /// takes from the cell.
            /// </summary>
            private static Span CreateBoundSpan(string path, string colorKey) {
                var span = new Span();
                span.SetBinding(Span.TextProperty, path);
                span.SetDynamicResource(Span.TextColorProperty, colorKey);
                return span;
            }
        }
    }
}
