/*
 * Builds the visual row for one bank slip entirely in code: a ViewCell holding a rounded,
 * shadowless Frame whose content is a Grid with two rows and three columns. Text and some colors
 * bind by path to properties of the row's binding context, while the other colors come from
 * dynamic resources, so resource changes reach existing rows. Tapping the frame calls the owning
 * page's LW_ItemTapped, so root must be set before LoadDataTemplate runs. Each call builds a new,
 * independent tree of views.
 */
using Xamarin.Forms;

namespace _belleno.View.Global
{
    public partial class MainPageLooseBankSlip : ContentPage
    {
        private sealed partial class BankSlipRowTemplate
        {
            internal object[] parentValues;
            /// <summary>
            /// Page that supplies the tap handler; if it is null when LoadDataTemplate runs,
            /// subscribing to Tapped throws a NullReferenceException.
            /// </summary>
            internal MainPageLooseBankSlip root;

            /// <summary>
            /// Creates the child views, attaches bindings and resources, then nests them grid into
            /// stack, stack into frame and frame into cell, returning the cell as object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var frameRoot = new Frame { Margin = new Thickness(0, 3, 0, 3), Padding = new Thickness(5) };
                // A dynamic resource follows the key at runtime, so replacing
                // "BackgroundColorResumeDash" in the resources recolors rows that already exist.
                frameRoot.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");
                frameRoot.CornerRadius = 10.0f;
                frameRoot.HasShadow = false;
                Xamarin.Forms.TapGestureRecognizer tapGestureRecognizer;
                frameRoot.GestureRecognizers.Add(tapGestureRecognizer = new TapGestureRecognizer());
                // The recognizer sits on the frame, so the handler receives the frame as sender;
                // the frame inherits the cell's binding context, which is the row item.
                tapGestureRecognizer.Tapped += root.LW_ItemTapped;
                var StackLayout1 = new StackLayout { Spacing = 0 };
                var Grid1 = new Grid();
                Grid1.RowSpacing = 0;
                // The star column takes the width left after the two fixed 60-unit columns and the
                // default column spacing of 6: in a frame 360 wide with 5 padding per side, 350 −
                // 60 − 60 − 12 = 218.
                Grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                Grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("60") });
                Grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("60") });
                Grid1.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                var StackLayout2 = new StackLayout { Orientation = StackOrientation.Horizontal, };
                // A headless layout arranges its children without a native view of its own, so it
                // must not be given a background or gestures.
                CompressedLayout.SetIsHeadless(StackLayout2, true);
                var Label1 = new Label { FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Large"), Text = "•" };
                // The bullet's color uses the same ColorBankSlipStatusDetails binding as the
                // status span further down, so the dot and the status text always match.
                Label1.SetBinding(Label.TextColorProperty, new Binding { Path = "ColorBankSlipStatusDetails" });
                StackLayout2.Children.Add(Label1);
                var Label2 = new Label { FontFamily = "Oxygen-Regular", FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("14"), LineBreakMode = LineBreakMode.WordWrap, VerticalOptions = LayoutOptions.CenterAndExpand };
                Label2.SetBinding(Label.TextProperty, new Binding { Path = "ClientFantasyDetail" });
                Label2.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                StackLayout2.Children.Add(Label2);
                // With no row or column set, the stack lands in row 0, column 0.
                Grid1.Children.Add(StackLayout2);
                // Fixed caption for column 1; the bound amount below it is placed in row 1.
                var Label3 = new Label { FontFamily = "Oxygen-Regular", FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("10"), HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.NoWrap, Text = "R$" };
                Grid.SetColumn(Label3, 1);
                Label3.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                Grid1.Children.Add(Label3);
                // Fixed caption for column 2, above the paid amount in row 1.
                var Label4 = new Label { FontFamily = "Oxygen-Regular", FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("10"), HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.NoWrap, Text = "Pago" };
                Grid.SetColumn(Label4, 2);
                Label4.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                Grid1.Children.Add(Label4);
                var StackLayout3 = new StackLayout();
                // Column stays 0, so these two lines sit under the client name, beside the
                // amounts.
                Grid.SetRow(StackLayout3, 1);
                var Label5 = new Label { FontFamily = "Oxygen-Regular", FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("10"), LineBreakMode = LineBreakMode.TailTruncation, VerticalOptions = LayoutOptions.End };
                Label5.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                // The spans render as one label, so tail truncation cuts the combined line and not
                // each piece separately.
                var FormattedString1 = new FormattedString();
                var Span1 = new Span { };
                Span1.SetBinding(Span.TextProperty, new Binding { Path = "InstallmentsDetailPrint" });
                Span1.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                FormattedString1.Spans.Add(Span1);
                // Literal text between the bound installments value and the bound due date.
                var Span2 = new Span { Text = " | Vencimento: " };
                Span2.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                FormattedString1.Spans.Add(Span2);
                var Span3 = new Span { };
                Span3.SetBinding(Span.TextProperty, new Binding { Path = "DueDateDetail" });
                Span3.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                FormattedString1.Spans.Add(Span3);
                Label5.FormattedText = FormattedString1;
                StackLayout3.Children.Add(Label5);
                var Label6 = new Label { FontFamily = "Oxygen-Regular", FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("10"), LineBreakMode = LineBreakMode.TailTruncation, VerticalOptions = LayoutOptions.End };
                Label6.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                var FormattedString2 = new FormattedString();
                var Span4 = new Span { };
                Span4.SetBinding(Span.TextProperty, new Binding { Path = "BankSlipStatusDescription" });
                // This color is bound per item rather than taken from a resource, so each row can
                // show its own status color.
                Span4.SetBinding(Span.TextColorProperty, new Binding { Path = "ColorBankSlipStatusDetails" });
                FormattedString2.Spans.Add(Span4);
                var Span5 = new Span { Text = " | " };
                Span5.SetDynamicResource(Span.TextColorProperty, "LabelGray");
                FormattedString2.Spans.Add(Span5);
                var Span6 = new Span { };
                Span6.SetBinding(Span.TextProperty, new Binding { Path = "BankSlipStatusPaymentDetail" });
                // The payment detail takes its color from a separate property, so it can differ
                // from the status color.
                Span6.SetBinding(Span.TextColorProperty, new Binding { Path = "ColorBankSlipStatusPaymentDetails" });
                FormattedString2.Spans.Add(Span6);
                Label6.FormattedText = FormattedString2;
                StackLayout3.Children.Add(Label6);
                Grid1.Children.Add(StackLayout3);
                var Label7 = new Label { FontFamily = "Oswald-Regular", FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("14"), HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.TailTruncation };
                Grid.SetRow(Label7, 1);
                // Row 1, column 1, directly under the "R$" caption.
                Grid.SetColumn(Label7, 1);
                Label7.SetBinding(Label.TextProperty, new Binding { Path = "ValueDetail" });
                Label7.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                Grid1.Children.Add(Label7);
                var Label8 = new Label { FontFamily = "Oswald-Regular", FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("14"), HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.TailTruncation };
                Grid.SetRow(Label8, 1);
                // Row 1, column 2, under the "Pago" caption.
                Grid.SetColumn(Label8, 2);
                Label8.SetBinding(Label.TextProperty, new Binding { Path = "ValuePaidDetail" });
                Label8.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                Grid1.Children.Add(Label8);
                StackLayout1.Children.Add(Grid1);
                frameRoot.Content = StackLayout1;
                // The cell displays the frame, and the frame's content holds the whole grid.
                cell.View = frameRoot;
                return cell;
            }
        }
    }
}
