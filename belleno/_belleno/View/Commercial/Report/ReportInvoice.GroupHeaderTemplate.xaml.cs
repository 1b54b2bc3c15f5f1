/*
 * Builds, in code, a list cell for invoice group headers. The cell is a two-column grid: a bold
 * wrapping label bound to Header1 on the left, and a bold tail-truncating label bound to Header2
 * on the right. Colors come from dynamic resources, so they follow resource changes at runtime.
 */
using _belleno.Common;
using _belleno.Service;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Pages;
using System.Net.Http;
using System.Drawing;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    /// <summary>
    /// Report Invoice View
    /// </summary>
    public partial class ReportInvoice : ViewBase
    {
        /// <summary>
        /// Each call builds a new cell and grid. The labels read Header1 and Header2 from whatever
        /// binding context the cell receives.
        /// </summary>
        private static ViewCell CreateInvoiceRowCell()
        {
            var cell = new ViewCell();
            // Sets the iOS-specific cell background from the resource key.
            cell.SetDynamicResource(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Cell.DefaultBackgroundColorProperty, "BackgroundColorDefault");

            var grid = new Grid
            {
                Margin = new Thickness(0, 5, 0, 0),
                RowSpacing = 0
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The right column stays 100 units wide, so long Header2 text is cut at its end
            // instead of widening the column.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

            var header1 = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Start
            };
            header1.SetBinding(Label.TextProperty, "Header1");
            header1.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            // header1 is not given a column, so it stays in column 0.
            grid.Children.Add(header1);

            var header2 = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(header2, 1);
            header2.SetBinding(Label.TextProperty, "Header2");
            header2.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            grid.Children.Add(header2);

            cell.View = grid;
            return cell;
        }
    }
}
