using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;


namespace _belleno.View.Commercial.Report
{
    public partial class ReportCommission : ViewBase
    {
        /// <summary>
        /// One salesman per row: name, then sales, invoiced, commission and average commission (%).
        /// </summary>
        private object LoadItemTemplate()
        {
            // Column 0 takes the remaining width for the salesman's name. Columns 1–3 are 65 units
            // each, and the last, for the percentage, gets only 25.
            var grid = new Grid { Margin = new Thickness(5, 5, 0, 5), RowSpacing = 0 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });

            var salesmanLabel = new Label { FontFamily = "Oxygen-Regular", FontSize = 14, LineBreakMode = LineBreakMode.WordWrap };
            salesmanLabel.SetBinding(Label.TextProperty, "Salesman");
            salesmanLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            // Added without a position, so it lands in column 0, row 0.
            grid.Children.Add(salesmanLabel);
            grid.Children.Add(CreateItemColumn("Vendas", "QuantitySales"), 1, 0);
            grid.Children.Add(CreateItemColumn("Faturado", "ValueSalesDetail"), 2, 0);
            grid.Children.Add(CreateItemColumn("Comissão", "ValueCommissionDetail"), 3, 0);
            // Add(view, left, top) puts the four value columns in columns 1 to 4 of row 0.
            grid.Children.Add(CreateItemColumn("%", "AverageCommissionDetail"), 4, 0);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// The caption is fixed text. Only the value label binds, to a path on the row's item. Both
        /// labels are single-line, so long text does not wrap within the column width.
        /// </summary>
        private static StackLayout CreateItemColumn(string caption, string path)
        {
            var captionLabel = new Label { FontFamily = "Oswald-Regular", FontSize = 10, HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.NoWrap, Text = caption };
            captionLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            var valueLabel = new Label { FontFamily = "Oswald-Regular", FontSize = 10, HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.NoWrap };
            valueLabel.SetBinding(Label.TextProperty, path);
            valueLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            return new StackLayout { Orientation = StackOrientation.Vertical, Children = { captionLabel, valueLabel } };
        }
    }
}
