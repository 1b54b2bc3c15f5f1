/*
 * Builds the list-item template for bank slips in the accounts-receivable pendency popup. Each
 * cell is a rounded frame holding a grid: the top row shows the slip status and the two column
 * captions, and the lower row shows installments and due date, payment status, amount and amount
 * paid. Texts and status colors bind to each item's properties, while fixed colors come from
 * dynamic resources. Tapping a cell raises LWBankSlip_ItemTapped.
 */
using System;
using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.View.Financial
{
    public partial class PopUpAccountsReceivableReleasePendency : ViewBasePopUp
    {
        /// <summary>
        /// Returns a template rather than a cell, because the factory lambda runs once per realized
        /// cell and each cell needs its own controls, bindings and tap recognizer.
        /// </summary>
        private DataTemplate CreateBankSlipItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    Padding = new Thickness(5),
                    CornerRadius = 10,
                    HasShadow = false
                };

                // A dynamic resource rather than a fixed color, so the background follows any
                // runtime replacement of the "BackgroundColorResumeDash" entry.
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");

                // A new recognizer is made for each cell. Its Tapped sender is the frame, whose
                // inherited BindingContext is the tapped item.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += LWBankSlip_ItemTapped;

                frame.GestureRecognizers.Add(tapGestureRecognizer);

                var grid = new Grid
                {
                    RowSpacing = 0
                };

                // Column 0 takes the remaining width. Columns 1 and 2 are fixed at 60 units so the
                // amount and paid columns line up across every cell.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                // Only row 0 is declared, with auto height. The children assigned to row 1 below
                // rely on the Grid adding that row.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var lblBankSlip = new Label
                {
                    FontFamily = "Oxygen-Bold",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.NoWrap
                };

                // Both text and color bind to the item, so each slip's status sets its own color.
                lblBankSlip.SetBinding(Label.TextProperty, "BankSlipStatusDetail");
                lblBankSlip.SetBinding(Label.TextColorProperty, "ColorBankSlipStatusDetails");

                // No row or column is set, so it lands in row 0, column 0.
                grid.Children.Add(lblBankSlip);

                var lblBankSlipEnd = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,

                    Text = "R$"
                };

                // Caption above the amount column.
                Grid.SetColumn(lblBankSlipEnd, 1);
                lblBankSlipEnd.SetDynamicResource(Label.TextColorProperty, "LabelGray");

                grid.Children.Add(lblBankSlipEnd);

                var lblTwo = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,

                    Text = "Pago"
                };

                // Caption above the paid column.
                Grid.SetColumn(lblTwo, 2);
                lblTwo.SetDynamicResource(Label.TextColorProperty, "LabelGray");

                grid.Children.Add(lblTwo);

                var stkTwo = new StackLayout();

                // The stack goes in row 1, column 0, under the status label.
                Grid.SetRow(stkTwo, 1);

                var lblThree = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.End
                };

                lblThree.SetDynamicResource(Label.TextColorProperty, "LabelGray");

                // Three spans form one line: the installments text, then " | Vencimento: ", then
                // the due date. The spans resolve their bindings against the same item as the
                // label.
                var spanInstallments = new Span();
                spanInstallments.SetBinding(Span.TextProperty, "InstallmentsDetailPrint");
                spanInstallments.SetDynamicResource(Span.TextColorProperty, "LabelGray");

                var spanDueDateCaption = new Span
                {
                    Text = " | Vencimento: "
                };
                spanDueDateCaption.SetDynamicResource(Span.TextColorProperty, "LabelGray");

                var spanDueDate = new Span();
                spanDueDate.SetBinding(Span.TextProperty, "DueDateDetail");
                spanDueDate.SetDynamicResource(Span.TextColorProperty, "LabelGray");

                var formattedString = new FormattedString();
                formattedString.Spans.Add(spanInstallments);
                formattedString.Spans.Add(spanDueDateCaption);
                formattedString.Spans.Add(spanDueDate);

                // With TailTruncation, the combined line is cut with an ellipsis when the star
                // column is too narrow.
                lblThree.FormattedText = formattedString;

                stkTwo.Children.Add(lblThree);

                var lblBankSlipStatusPaymentDetail = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.End
                };

                lblBankSlipStatusPaymentDetail.SetBinding(Label.TextProperty, "BankSlipStatusPaymentDetail");
                // The same color binding is reused for the paid amount, so both show the
                // payment-status color.
                lblBankSlipStatusPaymentDetail.SetBinding(Label.TextColorProperty, "ColorBankSlipStatusPaymentDetails");

                stkTwo.Children.Add(lblBankSlipStatusPaymentDetail);

                grid.Children.Add(stkTwo);

                var lblValue = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };

                // The amount sits in row 1 under the "R$" caption.
                Grid.SetRow(lblValue, 1);
                Grid.SetColumn(lblValue, 1);
                lblValue.SetBinding(Label.TextProperty, "ValueDetail");
                lblValue.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");

                grid.Children.Add(lblValue);

                var lblValuePaid = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };

                Grid.SetRow(lblValuePaid, 1);
                Grid.SetColumn(lblValuePaid, 2);
                lblValuePaid.SetBinding(Label.TextProperty, "ValuePaidDetail");
                // Shares the payment-status color with the status label in column 0.
                lblValuePaid.SetBinding(Label.TextColorProperty, "ColorBankSlipStatusPaymentDetails");

                grid.Children.Add(lblValuePaid);

                frame.Content = grid;

                // The frame is wrapped in a ViewCell because the list template must produce cells.
                return new ViewCell { View = frame };
            });
        }
    }
}
