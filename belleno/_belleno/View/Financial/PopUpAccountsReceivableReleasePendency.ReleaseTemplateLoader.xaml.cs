/*
 * Builds the list cell for one release entry in this popup: a rounded, borderless frame holding a
 * grid of labels bound to properties of the row's item. Tapping the frame is routed to the owning
 * popup's LW_ItemTapped handler through root, so root must be assigned before LoadDataTemplate is
 * called. The grid shows a full-width date line, then three fixed captions with their three bound
 * amounts below them, then full-width salesman, sale-date and document-number lines. Colors come
 * from either named dynamic resources or bound color properties of the item.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    public partial class PopUpAccountsReceivableReleasePendency : global::_belleno.Common.ViewBasePopUp
    {
    }
}
namespace _belleno.View.Financial
{
    partial class PopUpAccountsReceivableReleasePendency
    {
        private sealed partial class ReleaseCardTemplate
        {
            /// <summary>
            /// Owning popup. LoadDataTemplate reads it to subscribe the tap handler, so a null root
            /// throws NullReferenceException there.
            /// </summary>
            internal PopUpAccountsReceivableReleasePendency root;

            /// <summary>
            /// Each call returns a new ViewCell with its own controls and its own tap subscription,
            /// so rows never share views.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();

                // Zero horizontal margin and 5 above and below leaves 10 between adjacent cards,
                // since each card adds 5 on its side.
                var frame = new Frame
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    Padding = new Thickness(5),
                    CornerRadius = 10f,
                    HasShadow = false
                };
                ((IDynamicResourceHandler)frame).SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");

                // The recognizer sits on the frame, so the whole card is tappable. The sender
                // passed to LW_ItemTapped is this frame, whose BindingContext is the row's item.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += root.LW_ItemTapped;
                frame.GestureRecognizers.Add(tapGestureRecognizer);

                var grid = new Grid();
                // Three star columns split the width evenly; a 300-unit-wide grid gives each
                // column 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Auto rows take the height of their tallest child, so wrapped text grows the
                // card.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var label = new Label
                {
                    FontFamily = "Oxygen-Bold",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // No row or column is set, so this label sits at row 0, column 0, and spans all
                // three columns.
                Grid.SetColumnSpan(label, 3);
                // Both text and color are bound, so the item itself decides the date line's color.
                label.SetBinding(Label.TextProperty, "DateScheduledReceivedDetail");
                label.SetBinding(Label.TextColorProperty, "DateScheduledReceivedDetailColor");
                grid.Children.Add(label);

                var label1 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "A receber"
                };
                // Row 1 holds the three fixed captions; this one stays in column 0 by default.
                Grid.SetRow(label1, 1);
                ((IDynamicResourceHandler)label1).SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(label1);

                var label2 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "recebido"
                };
                Grid.SetRow(label2, 1);
                Grid.SetColumn(label2, 1);
                ((IDynamicResourceHandler)label2).SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(label2);

                var label3 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Text = "pendente"
                };
                Grid.SetRow(label3, 1);
                Grid.SetColumn(label3, 2);
                ((IDynamicResourceHandler)label3).SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(label3);

                var label4 = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Row 2 holds the amounts, each under the caption in the same column; this one
                // takes column 0 by default.
                Grid.SetRow(label4, 2);
                label4.SetBinding(Label.TextProperty, "ValueDetail");
                ((IDynamicResourceHandler)label4).SetDynamicResource(Label.TextColorProperty, "LabelWarning");
                grid.Children.Add(label4);

                var label5 = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(label5, 2);
                Grid.SetColumn(label5, 1);
                // Received amount under the second caption, colored from a different resource than
                // the first amount.
                label5.SetBinding(Label.TextProperty, "ValueReceivedDetail");
                ((IDynamicResourceHandler)label5).SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                grid.Children.Add(label5);

                var label6 = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(label6, 2);
                Grid.SetColumn(label6, 2);
                // The balance takes its text and its color from the item, unlike the other two
                // amounts, which use fixed resource colors.
                label6.SetBinding(Label.TextProperty, "BalanceDetail");
                label6.SetBinding(Label.TextColorProperty, "BalanceDetailColor");
                grid.Children.Add(label6);

                var label7 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Full-width salesman line.
                Grid.SetRow(label7, 3);
                Grid.SetColumnSpan(label7, 3);
                label7.SetBinding(Label.TextProperty, "SalesmanDetail");
                ((IDynamicResourceHandler)label7).SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(label7);

                var label8 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Full-width sale-date line.
                Grid.SetRow(label8, 4);
                Grid.SetColumnSpan(label8, 3);
                label8.SetBinding(Label.TextProperty, "DateSaleDetail");
                ((IDynamicResourceHandler)label8).SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(label8);

                var label9 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Full-width document-number line.
                Grid.SetRow(label9, 5);
                Grid.SetColumnSpan(label9, 3);
                ((IDynamicResourceHandler)label9).SetDynamicResource(Label.TextColorProperty, "LabelGray");
                // A fixed prefix span followed by a bound span: a NumberDocument of 123 displays
                // as "Nº 123". The span inherits the label's binding context, so it binds to the
                // same item.
                var formattedString = new FormattedString();
                formattedString.Spans.Add(new Span { Text = "Nº " });
                var span1 = new Span();
                span1.SetBinding(Span.TextProperty, "NumberDocument");
                formattedString.Spans.Add(span1);
                label9.FormattedText = formattedString;
                grid.Children.Add(label9);

                // The grid becomes the frame's only content, and the frame is the cell's view, so
                // this nesting sets the card's visual tree.
                frame.Content = grid;
                viewCell.View = frame;
                return viewCell;
            }
        }
    }
}
