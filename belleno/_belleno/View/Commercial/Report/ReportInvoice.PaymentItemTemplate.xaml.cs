/*
 * Builds a list-row template showing a payment form on the left and a signed profit margin on the
 * right, both read from each item's binding context, with colors taken from dynamic resources so
 * they follow resource changes.
 */
using _belleno.Common;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportInvoice : ViewBase
    {
        private static DataTemplate CreatePaymentItemTemplate()
        {
            // The factory runs per created cell, so every row gets its own labels and layout.
            return new DataTemplate(() =>
            {
                var paymentLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 14d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.MiddleTruncation
                };
                paymentLabel.SetBinding(Label.TextProperty, new Binding("FormPayment"));
                // A dynamic resource keeps the color updated if that resource entry is replaced
                // later.
                paymentLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

                var marginLabel = new Label
                {
                    FontFamily = "Oxygen-Bold",
                    FontSize = 14d,
                    HorizontalOptions = LayoutOptions.End,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                marginLabel.SetBinding(Label.TextProperty, new Binding("ProfitMarginValueDetailSign"));
                marginLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");

                // With zero spacing, the payment label's StartAndExpand fills leftover width and
                // pushes the margin label to the right edge.
                var rowLayout = new StackLayout
                {
                    Margin = new Thickness(5d, 5d, 0d, 5d),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0d
                };
                rowLayout.Children.Add(paymentLabel);
                rowLayout.Children.Add(marginLabel);

                // The layout is wrapped in a ViewCell because list templates must produce cells.
                return new ViewCell { View = rowLayout };
            });
        }
    }
}
