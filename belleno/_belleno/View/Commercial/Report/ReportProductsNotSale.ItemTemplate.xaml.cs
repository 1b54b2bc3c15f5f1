/*
 * Builds, on each call, a new list cell for one unsold-product row: a row number with an ordinal
 * mark, the product name beside it and a category-and-brand line beneath. Text comes from bindings
 * to RowNumber, Product, Category and Brand on the cell's binding context. Colours come from
 * dynamic resources, so they follow resource changes at runtime. Each call creates its own spans
 * and labels, so no view is shared between cells.
 */
using System;
using _belleno.Common;
using _belleno.Fonts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportProductsNotSale : ViewBase
    {
        private object LoadDataTemplate()
        {
            // The separator and ordinal mark are fixed text and only the middle span is bound, so
            // a RowNumber of 3 renders as "| 3º".
            var separatorSpan = new Span { Text = "| " };
            separatorSpan.SetDynamicResource(Span.TextColorProperty, "LabelColorSystem");

            var rowNumberSpan = new Span();
            rowNumberSpan.SetBinding(Span.TextProperty, "RowNumber");
            rowNumberSpan.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");

            var ordinalSpan = new Span { Text = "\u00ba" };
            ordinalSpan.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");

            // NoWrap keeps the number on one line inside the 25-unit first column; with no Grid
            // position set, the label sits in column 0, row 0.
            var rowNumberLabel = new Label {
                FontFamily = "Oswald-Regular",
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString ("12"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FormattedText = new FormattedString
                {
                    Spans = {
                        separatorSpan,
                        rowNumberSpan,
                        ordinalSpan
                    },
                },
            };

            var productLabel = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString ("14"),
                LineBreakMode = LineBreakMode.WordWrap,
            };
            // Column 1 is the star column, so the product name fills the width left after the
            // number column and wraps within it.
            Grid.SetColumn(productLabel, 1);
            productLabel.SetBinding(Label.TextProperty, "Product");
            productLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var categorySpan = new Span();
            categorySpan.SetBinding(Span.TextProperty, "Category");

            var brandSpan = new Span();
            brandSpan.SetBinding(Span.TextProperty, "Brand");

            // The middle " | " span sets no colour of its own, so it shows in the label's
            // LabelGray text colour.
            var detailLabel = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString ("12"),
                LineBreakMode = LineBreakMode.WordWrap,
                FormattedText = new FormattedString
                {
                    Spans = {
                        categorySpan,
                        new Span {
                            Text = " | "
                        },
                        brandSpan
                    },
                },
            };
            // Row 1 with a column span of 2 places the category line under both the number and the
            // product name, across the full cell width.
            Grid.SetRow(detailLabel, 1);
            Grid.SetColumnSpan(detailLabel, 2);
            detailLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            // The top and bottom margins of 10 space consecutive cells apart.
            return new ViewCell() { View = new Grid
            {
                Margin = new Thickness(0.0, 10.0, 0.0, 10.0),
                ColumnDefinitions = {
                    new ColumnDefinition {
                        // The converter parses "25" as a fixed width of 25 units, while "*" below
                        // takes the remaining width.
                        Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("25")
                    },
                    new ColumnDefinition {
                        Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("*")
                    }
                },
                RowDefinitions = {
                    new RowDefinition {
                        Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("Auto")
                    }
                },
                Children = {
                    rowNumberLabel,
                    productLabel,
                    detailLabel
                }
            } };
        }
    }
}
