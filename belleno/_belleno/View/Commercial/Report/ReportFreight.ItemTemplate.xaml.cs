/*
 * Builds the row cell for the freight report list. It is a two-column grid whose two small gray
 * labels show the ItemGroup1 and ItemGroup2 values of whatever object the cell is bound to.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using _belleno.Common;

using Newtonsoft.Json;

using FFImageLoading;
using _belleno.View.Commercial;
using _belleno.Fonts;
using RestSharp;

namespace _belleno.View.Commercial.Report
{
    public partial class ReportFreight : ViewBase
    {
        /// <summary>
        /// Creates a fresh cell and grid on every call, so no two rows share controls.
        /// </summary>
        internal object LoadDataTemplate()
        {

            var viewCell = new ViewCell();
            // The star column takes the width left after the fixed 60-unit column. For example,
            // 290 units of content width leaves 230, less any column spacing.
            var grid = new Grid()
            {
                Margin = new Thickness(5),
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) },
                    }
            };

            var lbItemGroup1 = new Label()
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.WordWrap,

            };
            // The path is resolved against the cell's BindingContext, so the label fills in only
            // once a row object is assigned.
            lbItemGroup1.SetBinding(Label.TextProperty, new Binding(path: "ItemGroup1"));

            // A dynamic resource, unlike a fixed color, follows later replacement of the LabelGray
            // entry.
            lbItemGroup1.SetDynamicResource(Label.TextColorProperty, key: "LabelGray");
            // With no column or row set, this label sits in column 0, row 0.
            grid.Children.Add(lbItemGroup1);

            var lbItemGroup2 = new Label()
            {
                FontFamily = "Oswald-Regular",

                FontSize = 10,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
            };
            // Only the column is set, so both labels share row 0 side by side.
            Grid.SetColumn(lbItemGroup2, 1);
            lbItemGroup2.SetBinding(Label.TextProperty, new Binding(path: "ItemGroup2"));
            lbItemGroup2.SetDynamicResource(Label.TextColorProperty, key: "LabelGray");
            grid.Children.Add(lbItemGroup2);


            viewCell.View = grid;
            return viewCell;
        }
    }
}
