/*
 * Builds the row template for the invoice report list: a factory that creates a fresh ViewCell for
 * each item and binds its labels to the item's ItemGroup properties. The left column stacks a
 * wrapped title over a one-line summary, and four narrow fixed-width columns show a caption above
 * a bound value. Most colours come from dynamic resources, so they follow changes to the resource
 * dictionary. LoadDataTemplate must run before the DataTemplate field is read, or the field is
 * still null.
 */
using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportInvoice : ViewBase
    {
        /// <summary>
        /// The sale row template, built by LoadDataTemplate.
        /// </summary>
        private DataTemplate DataTemplate;

        /// <summary>
        /// Only assigns the field; no views exist until the template is asked for a cell, and
        /// calling it again replaces the template for later cells only.
        /// </summary>
        private void LoadDataTemplate()
        {
            // The factory lambda runs once per cell the list creates, so each row gets its own
            // view tree; a view has only one parent, so sharing one label instance across rows
            // would break layout.
            DataTemplate = new DataTemplate(() =>
            {
                // Bindings below resolve against this cell's BindingContext, which the list sets
                // to the row's item.
                ViewCell viewCell = new ViewCell();
                // WordWrap lets a long title grow the row in height instead of being cut, unlike
                // the single-line summary below it.
                Label LbTitleReport = new Label()
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.WordWrap,
                };
                LbTitleReport.SetBinding(Label.TextProperty, "ItemGroup1");
                // Dynamic resource rather than a fixed colour, so the title follows a theme change
                // at runtime without rebuilding the cell.
                LbTitleReport.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

                // VerticalOptions End pushes the summary toward the bottom of the left column when
                // the row is taller than its content.
                Label LbTitleReportValue = new Label()
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.End

                };
                Grid.SetRow(LbTitleReportValue, 1);
                // A FormattedString lets one label hold several spans, each with its own binding
                // and colour, so two item values and a fixed separator share one line and one
                // truncation rule.
                var LbTitleReportValueSpans = new FormattedString();
                var LbTitleReportValueSpan = new Span();
                // First part of the summary; with ItemGroup2 "A" and ItemGroup8 "B" the label
                // reads "A | B", and TailTruncation cuts the end of that whole string when it is
                // too wide.
                LbTitleReportValueSpan.SetBinding(Span.TextProperty, "ItemGroup2");
                LbTitleReportValueSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                LbTitleReportValueSpans.Spans.Add(LbTitleReportValueSpan);

                var LbTitleReportSpanSplit = new Span();
                // Fixed separator text, shown even when either bound part is empty, so an empty
                // ItemGroup8 still leaves a trailing " | ".
                LbTitleReportSpanSplit.Text = " | ";
                LbTitleReportSpanSplit.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                LbTitleReportValueSpans.Spans.Add(LbTitleReportSpanSplit);

                var LbTitleReportValueSpan1 = new Span();
                LbTitleReportValueSpan1.SetBinding(Span.TextProperty, "ItemGroup8");
                LbTitleReportValueSpan1.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                // Span order in the collection is display order: ItemGroup2, separator, then
                // ItemGroup8.
                LbTitleReportValueSpans.Spans.Add(LbTitleReportValueSpan1);

                // Assigning FormattedText after the spans are added sets the label's content; the
                // label's own Text property stays unused.
                LbTitleReportValue.FormattedText = LbTitleReportValueSpans;

                // Groups the title and summary vertically so together they fill grid column 0.
                StackLayout stackLayout = new StackLayout()
                {

                    Orientation = StackOrientation.Vertical,

                    Children =
                    {
                        LbTitleReport,
                        LbTitleReportValue

                    }
                };
                // Five columns: the star column takes whatever width the fixed 50, 50, 50 and 25
                // unit columns leave, so on a narrow screen only the title area shrinks.
                Grid grid = new Grid()
                {
                    Margin = new Thickness(5, 5, 0, 5),
                    RowSpacing = 0,
                    ColumnDefinitions =
                {
                    new ColumnDefinition()
                    {
                        // Star sizing is what lets the title column absorb the remaining width;
                        // the other columns do not grow with the screen.
                        Width=GridLength.Star
                    },
                    new ColumnDefinition()
                    {
                        Width=50
                    },
                    new ColumnDefinition()
                    {
                        Width=50
                    },
                    new ColumnDefinition()
                    {
                        Width=50
                    },
                     new ColumnDefinition()
                    {
                        Width=25
                    }
                },
                    Children =
                {
                    { stackLayout,0,0 } ,

                    {
                        new StackLayout()
                        {
                            // Each value column is a caption over a value; the entries after each
                            // StackLayout give column then row, here column 1, row 0.
                            Orientation=StackOrientation.Vertical,
                            Children =
                            {
                                 {
                                     new Label()
                                     {
                                         // Captions use a different font family from the values,
                                         // and their text is fixed rather than bound.
                                         FontFamily = "Oswald-Regular",
                                         FontSize = 10,
                                         HorizontalOptions = LayoutOptions.CenterAndExpand,
                                         LineBreakMode= LineBreakMode.NoWrap,
                                         Text = "Pedido"

                                    }.Apply((label) =>
                                     {
                                         // The colour is set inside the Apply lambda because
                                         // SetDynamicResource is a method call and cannot appear
                                         // in an object initializer.
                                         label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                                     })
                                 },
                                 {
                                     new Label()
                                     {
                                         // NoWrap on a 50-unit column means a long ItemGroup3
                                         // value is clipped rather than wrapped onto a second
                                         // line.
                                         FontFamily = "Oxygen-Regular",
                                         FontSize = 10,
                                         HorizontalOptions = LayoutOptions.CenterAndExpand,
                                         LineBreakMode= LineBreakMode.NoWrap

                                    }.Apply((label) =>
                                     {
                                         // ItemGroup3 is shown under the "Pedido" caption.
                                         label.SetBinding(Label.TextProperty, "ItemGroup3");
                                         label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                                     })
                                 }
                            }
                        },1,0
                    },

                    {
                        new StackLayout()
                        {
                            Orientation=StackOrientation.Vertical,
                            Children =
                            {
                                 {
                                     new Label()
                                     {
                                         // Second value column, grid column 2, captioned "Custo".
                                         FontFamily = "Oswald-Regular",
                                         FontSize = 10,
                                         HorizontalOptions = LayoutOptions.CenterAndExpand,
                                         LineBreakMode= LineBreakMode.NoWrap,
                                         Text = "Custo"

                                    }.Apply((label) =>
                                     {
                                         label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                                     })
                                 },
                                 {
                                     new Label()
                                     {
                                         // Unlike the other values, this one has a hard-coded
                                         // colour, so it does not follow the theme resources.
                                         FontFamily = "Oswald-Regular",
                                         FontSize = 10,
                                         HorizontalOptions = LayoutOptions.CenterAndExpand,
                                         LineBreakMode= LineBreakMode.NoWrap,
                                         TextColor = Color.FromHex("#FF3730")

                                    }.Apply((label) =>
                                     {
                                         // Only the text is bound here; the colour stays at the
                                         // fixed value set in the initializer.
                                         label.SetBinding(Label.TextProperty, "ItemGroup6");
                                     })
                                 }
                            }
                        },2,0
                    },

                    {
                        new StackLayout()
                        {
                            Orientation=StackOrientation.Vertical,
                            Children =
                            {
                                 {
                                     new Label()
                                     {
                                         // Third value column, grid column 3, captioned "Lucro".
                                         FontFamily = "Oswald-Regular",
                                         FontSize = 10,
                                         HorizontalOptions = LayoutOptions.CenterAndExpand,
                                         LineBreakMode= LineBreakMode.NoWrap,
                                         Text = "Lucro"

                                    }.Apply((label) =>
                                     {
                                         label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                                     })
                                 },
                                 {
                                     new Label()
                                     {
                                         FontFamily = "Oswald-Regular",
                                         FontSize = 10,
                                         HorizontalOptions = LayoutOptions.CenterAndExpand,
                                         LineBreakMode= LineBreakMode.NoWrap

                                    }.Apply((label) =>
                                     {
                                         // ItemGroup4 is shown under the "Lucro" caption.
                                         label.SetBinding(Label.TextProperty, "ItemGroup4");
                                         // The colour comes from the item itself, so
                                         // ItemGroupColor must convert to a Color; the "%" column
                                         // binds the same property, so both values always share
                                         // one colour.
                                         label.SetBinding(Label.TextColorProperty, "ItemGroupColor");
                                     })
                                 }
                            }
                        },3,0
                    },

                    {
                        new StackLayout()
                        {
                            // Last column, grid column 4, only 25 units wide, which fits a short
                            // percentage value.
                            Orientation=StackOrientation.Vertical,
                            Children =
                            {
                                 {
                                     new Label()
                                     {
                                         // Caption "%" for the last column, styled like the other
                                         // captions.
                                         FontFamily = "Oswald-Regular",
                                         FontSize = 10,
                                         HorizontalOptions = LayoutOptions.CenterAndExpand,
                                         LineBreakMode= LineBreakMode.NoWrap,
                                         Text = "%"

                                    }.Apply((label) =>
                                     {
                                         label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                                     })
                                 },
                                 {
                                     new Label()
                                     {
                                         FontFamily = "Oswald-Regular",
                                         FontSize = 10,
                                         HorizontalOptions = LayoutOptions.CenterAndExpand,
                                         LineBreakMode= LineBreakMode.NoWrap

                                    }.Apply((label) =>
                                     {
                                         // ItemGroup5 fills the narrowest column, so any value
                                         // much longer than a few characters is clipped.
                                         label.SetBinding(Label.TextProperty, "ItemGroup5");
                                         label.SetBinding(Label.TextColorProperty, "ItemGroupColor");
                                     })
                                 }
                            }
                        },4,0
                    }
                }

                };
                // The grid is the cell's only view; its margin leaves 5 units on the left, top and
                // bottom and none on the right.
                viewCell.View = grid;
                // Returning a new ViewCell on each call is what the DataTemplate factory contract
                // needs.
                return viewCell;
            });
        }
    }
}
