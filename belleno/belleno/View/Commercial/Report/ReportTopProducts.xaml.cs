/*
 * Builds, in code, the list cell for one row of a top-products report. A three-column grid shows
 * the rank, the product name, the category and brand, and the quantity. Each text comes from a
 * binding to a property of the row item. Each colour comes from a dynamic resource key, so it
 * follows the app's resource dictionaries.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using _belleno.Common;
using _belleno.Service;
using _belleno.Model;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportTopProducts : ViewBase
    {
        private sealed partial class TopProductTemplate
        {
            /// <summary>
            /// Creates a new cell and grid on each call, so every call gives a separate, unshared
            /// view tree. The cell is returned typed as object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var grid = new Grid
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    RowSpacing = 0
                };
                // Column widths: 25 units for the rank, the remaining width for the product name,
                // and 60 units for the quantity.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Rank
                var rankLabel = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // The rank is built from three spans so the separator can take a different colour
                // from the number.
                var rankText = new FormattedString();
                var separatorSpan = new Span { Text = "| " };
                separatorSpan.SetDynamicResource(Span.TextColorProperty, "LabelColorSystem");
                rankText.Spans.Add(separatorSpan);
                var rowNumberSpan = new Span();
                rowNumberSpan.SetBinding(Span.TextProperty, "RowNumber");
                rowNumberSpan.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");
                rankText.Spans.Add(rowNumberSpan);
                // The ordinal mark follows the bound number. For example, RowNumber 3 renders as
                // "| 3º".
                var ordinalSpan = new Span { Text = "º" };
                ordinalSpan.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");
                rankText.Spans.Add(ordinalSpan);
                rankLabel.FormattedText = rankText;
                grid.Children.Add(rankLabel);

                // Product name
                var productLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // Row and column default to 0, so the rank label sits at row 0, column 0 without
                // any explicit placement.
                Grid.SetColumn(productLabel, 1);
                productLabel.SetBinding(Label.TextProperty, "Product");
                productLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                grid.Children.Add(productLabel);

                // Category and brand
                var detailLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // Placed in row 1, spanning columns 0 and 1, so the category and brand line sits
                // under the rank and name and leaves the quantity column free.
                Grid.SetRow(detailLabel, 1);
                Grid.SetColumnSpan(detailLabel, 2);
                detailLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                var detailText = new FormattedString();
                var categorySpan = new Span();
                categorySpan.SetBinding(Span.TextProperty, "Category");
                detailText.Spans.Add(categorySpan);
                // The literal separator span has no colour of its own and takes the label's
                // LabelGray colour.
                detailText.Spans.Add(new Span { Text = " | " });
                var brandSpan = new Span();
                brandSpan.SetBinding(Span.TextProperty, "Brand");
                detailText.Spans.Add(brandSpan);
                detailLabel.FormattedText = detailText;
                grid.Children.Add(detailLabel);

                // Quantity
                var quantityLabel = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(quantityLabel, 2);
                // Tail truncation keeps long quantity text inside the fixed 60-unit column instead
                // of widening it.
                quantityLabel.SetBinding(Label.TextProperty, "QuantityItemDetail");
                quantityLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                grid.Children.Add(quantityLabel);

                // The grid becomes the cell's only content.
                cell.View = grid;
                return cell;
            }
        }
    }
}
