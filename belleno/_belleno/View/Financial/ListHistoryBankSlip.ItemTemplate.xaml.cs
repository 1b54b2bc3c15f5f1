/*
 * Builds in code the visual row for each bank slip in the ListHistoryBankSlip list, as a ViewCell
 * wrapping a rounded, shadowless Frame. LoadDataTemplate creates a fresh control tree on every
 * call, so no controls are shared between rows. The row is a three-column grid: the client name
 * with a status dot, installment, due date and status text sit on the left, and two 60-unit
 * columns hold the amount and the amount paid under fixed captions. Text and colors come from
 * bindings against each row's binding context, while shared colors come from dynamic resources. A
 * tap anywhere on the frame goes to the page's LW_ItemTapped handler.
 */
using System;
using Xamarin.Forms;

namespace _belleno.View.Financial
{
    public partial class ListHistoryBankSlip : global::_belleno.Common.ViewBase {

        private sealed partial class BankSlipRowTemplate {

            /// <summary>
            /// Owning page whose LW_ItemTapped handler each row's tap gesture is attached to; it
            /// must be set before LoadDataTemplate runs, because the handler is read from it while
            /// the row is built.
            /// </summary>
            internal ListHistoryBankSlip root;

            internal object[] parentValues;

            /// <summary>
            /// Returns a new ViewCell each time it is called, so every row gets its own frame,
            /// labels and TapGestureRecognizer. All binding paths used below resolve against the
            /// cell's BindingContext, which is the list item for that row.
            /// </summary>
            internal object LoadDataTemplate() {
                var viewCell = new Xamarin.Forms.ViewCell();

                var frame = new Xamarin.Forms.Frame();
                frame.Margin = new Xamarin.Forms.Thickness(0, 5, 0, 5);
                frame.Padding = new Xamarin.Forms.Thickness(5);
                // A dynamic resource rather than a fixed color, so the frame follows the resource
                // if it is replaced while the list is on screen.
                frame.SetDynamicResource(Xamarin.Forms.VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");
                frame.CornerRadius = 10f;
                frame.HasShadow = false;

                // The recognizer sits on the frame, not on an inner label, so a tap on any part of
                // the card raises root.LW_ItemTapped.
                var tapGesture = new Xamarin.Forms.TapGestureRecognizer();
                tapGesture.Tapped += root.LW_ItemTapped;
                frame.GestureRecognizers.Add(tapGesture);

                var contentStack = new Xamarin.Forms.StackLayout();
                contentStack.Spacing = 0d;

                var grid = new Xamarin.Forms.Grid();
                grid.Margin = new Xamarin.Forms.Thickness(0, 10, 0, 10);
                grid.RowSpacing = 0d;
                // The star column takes whatever width is left after the two fixed 60-unit columns
                // and the column spacing. A long client name therefore wraps inside it rather than
                // pushing the amount columns aside.
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(60) });
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(60) });
                grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = Xamarin.Forms.GridLength.Auto });

                // Client name with status dot
                var headerStack = new Xamarin.Forms.StackLayout();
                // Marked headless so the stack only positions its children and adds no native view
                // of its own. A headless layout cannot show a background or receive gestures
                // itself.
                Xamarin.Forms.CompressedLayout.SetIsHeadless(headerStack, true);
                headerStack.Orientation = Xamarin.Forms.StackOrientation.Horizontal;

                var statusDotLabel = new Xamarin.Forms.Label();
                statusDotLabel.FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Large, typeof(Xamarin.Forms.Label));
                statusDotLabel.Text = "•";
                // The dot takes its color from ColorBankSlipStatusDetails, the same property that
                // colors the status text below. The dot and the status word therefore always show
                // the same color.
                statusDotLabel.SetBinding(Xamarin.Forms.Label.TextColorProperty, "ColorBankSlipStatusDetails");
                headerStack.Children.Add(statusDotLabel);

                var clientLabel = new Xamarin.Forms.Label();
                clientLabel.FontFamily = "Oxygen-Regular";
                clientLabel.FontSize = 14d;
                clientLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap;
                clientLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "ClientFantasyDetail");
                clientLabel.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "LabelTextColorDefault");
                clientLabel.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
                headerStack.Children.Add(clientLabel);

                // No row or column is set, so the header stack goes to row 0, column 0, above the
                // installment and status details.
                grid.Children.Add(headerStack);

                // Fixed caption in row 0, column 1, placed directly above the bound amount in row
                // 1 of the same column.
                var currencyLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.Grid.SetColumn(currencyLabel, 1);
                currencyLabel.FontFamily = "Oxygen-Regular";
                currencyLabel.FontSize = 10d;
                currencyLabel.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
                currencyLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.NoWrap;
                currencyLabel.Text = "R$";
                currencyLabel.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "LabelGray");
                grid.Children.Add(currencyLabel);

                // Fixed caption in row 0, column 2, placed above the bound paid amount in row 1 of
                // that column.
                var paidHeaderLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.Grid.SetColumn(paidHeaderLabel, 2);
                paidHeaderLabel.FontFamily = "Oxygen-Regular";
                paidHeaderLabel.FontSize = 10d;
                paidHeaderLabel.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
                paidHeaderLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.NoWrap;
                paidHeaderLabel.Text = "Pago";
                paidHeaderLabel.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "LabelGray");
                grid.Children.Add(paidHeaderLabel);

                // Installment, due date and status
                var detailStack = new Xamarin.Forms.StackLayout();
                // Row 1 of column 0, under the client name, with the two amount labels beside it
                // in columns 1 and 2.
                Xamarin.Forms.Grid.SetRow(detailStack, 1);

                var installmentLabel = new Xamarin.Forms.Label();
                installmentLabel.FontFamily = "Oxygen-Regular";
                installmentLabel.FontSize = 10d;
                installmentLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                installmentLabel.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "LabelGray");
                installmentLabel.VerticalOptions = Xamarin.Forms.LayoutOptions.End;

                // The three spans are joined into one line of text. For example, an
                // InstallmentsDetailPrint of "1/3" yields "1/3 | Vencimento: " followed by the
                // DueDateDetail text. Tail truncation cuts off the end of this combined line if it
                // does not fit.
                var installmentFormatted = new Xamarin.Forms.FormattedString();

                var installmentSpan = new Xamarin.Forms.Span();
                installmentSpan.SetBinding(Xamarin.Forms.Span.TextProperty, "InstallmentsDetailPrint");
                installmentSpan.SetDynamicResource(Xamarin.Forms.Span.TextColorProperty, "LabelGray");
                installmentFormatted.Spans.Add(installmentSpan);

                var dueDateCaptionSpan = new Xamarin.Forms.Span();
                dueDateCaptionSpan.Text = " | Vencimento: ";
                dueDateCaptionSpan.SetDynamicResource(Xamarin.Forms.Span.TextColorProperty, "LabelGray");
                installmentFormatted.Spans.Add(dueDateCaptionSpan);

                var dueDateSpan = new Xamarin.Forms.Span();
                dueDateSpan.SetBinding(Xamarin.Forms.Span.TextProperty, "DueDateDetail");
                dueDateSpan.SetDynamicResource(Xamarin.Forms.Span.TextColorProperty, "LabelGray");
                installmentFormatted.Spans.Add(dueDateSpan);

                installmentLabel.FormattedText = installmentFormatted;
                detailStack.Children.Add(installmentLabel);

                var statusLabel = new Xamarin.Forms.Label();
                statusLabel.FontFamily = "Oxygen-Regular";
                statusLabel.FontSize = 10d;
                statusLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                statusLabel.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "LabelGray");
                statusLabel.VerticalOptions = Xamarin.Forms.LayoutOptions.End;

                var statusFormatted = new Xamarin.Forms.FormattedString();

                var statusSpan = new Xamarin.Forms.Span();
                statusSpan.SetBinding(Xamarin.Forms.Span.TextProperty, "BankSlipStatusDescription");
                // The status text and the payment detail each bind their own color property, so
                // the two halves of this line can differ in color. The separator between them
                // stays gray.
                statusSpan.SetBinding(Xamarin.Forms.Span.TextColorProperty, "ColorBankSlipStatusDetails");
                statusFormatted.Spans.Add(statusSpan);

                var separatorSpan = new Xamarin.Forms.Span();
                separatorSpan.Text = " | ";
                separatorSpan.SetDynamicResource(Xamarin.Forms.Span.TextColorProperty, "LabelGray");
                statusFormatted.Spans.Add(separatorSpan);

                var paymentSpan = new Xamarin.Forms.Span();
                paymentSpan.SetBinding(Xamarin.Forms.Span.TextProperty, "BankSlipStatusPaymentDetail");
                paymentSpan.SetBinding(Xamarin.Forms.Span.TextColorProperty, "ColorBankSlipStatusPaymentDetails");
                statusFormatted.Spans.Add(paymentSpan);

                statusLabel.FormattedText = statusFormatted;
                detailStack.Children.Add(statusLabel);

                grid.Children.Add(detailStack);

                // Amount and amount paid
                var valueLabel = new Xamarin.Forms.Label();
                // Row 1, column 1: the amount value, aligned under the "R$" caption.
                Xamarin.Forms.Grid.SetRow(valueLabel, 1);
                Xamarin.Forms.Grid.SetColumn(valueLabel, 1);
                // Set in a different font family from the surrounding labels.
                valueLabel.FontFamily = "Oswald-Regular";
                valueLabel.FontSize = 14d;
                valueLabel.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
                valueLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                valueLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "ValueDetail");
                valueLabel.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "LabelHeaderFlow");
                grid.Children.Add(valueLabel);

                var valuePaidLabel = new Xamarin.Forms.Label();
                // Row 1, column 2: the paid value, aligned under the "Pago" caption.
                Xamarin.Forms.Grid.SetRow(valuePaidLabel, 1);
                Xamarin.Forms.Grid.SetColumn(valuePaidLabel, 2);
                valuePaidLabel.FontFamily = "Oswald-Regular";
                valuePaidLabel.FontSize = 14d;
                valuePaidLabel.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
                valuePaidLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                valuePaidLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "ValuePaidDetail");
                valuePaidLabel.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "LabelHeaderFlow");
                grid.Children.Add(valuePaidLabel);

                // Build order from the inside out: the grid goes into the stack, the stack into
                // the frame, and the frame becomes the cell's view.
                contentStack.Children.Add(grid);
                frame.Content = contentStack;
                viewCell.View = frame;
                return viewCell;
            }
        }
    }
}
