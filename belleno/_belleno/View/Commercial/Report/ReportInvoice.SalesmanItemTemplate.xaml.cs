/*
 * Builds the row template for a salesman profit list, where each row shows the bound salesman name
 * on the left and a profit figure on the right.
 */
using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportInvoice : ViewBase
    {
        private DataTemplate CreateSalesmanProfitTemplate()
        {
            // The factory runs once per created cell, so each row gets its own labels and layout.
            return new DataTemplate(() =>
            {
                var salesmanLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 14d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.MiddleTruncation
                };
                // Bindings resolve against the row's data item by property name string, so a
                // misspelled name leaves the label blank.
                salesmanLabel.SetBinding(Label.TextProperty, "Salesman");
                // A dynamic resource keeps the colour in step with resource changes at runtime.
                salesmanLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

                var profitLabel = new Label
                {
                    FontFamily = "Oxygen-Bold",
                    FontSize = 14d,
                    HorizontalOptions = LayoutOptions.End,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                profitLabel.SetBinding(Label.TextProperty, "ProfitMarginValueDetailSign");
                profitLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");

                // The expanding name label takes the spare width and pushes the profit label to
                // the right edge.
                var rowLayout = new StackLayout
                {
                    Margin = new Thickness(5d, 5d, 0d, 5d),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0d
                };
                rowLayout.Children.Add(salesmanLabel);
                rowLayout.Children.Add(profitLabel);

                return new ViewCell { View = rowLayout };
            });
        }
    }
}
