/*
 * Builds the row layouts for the expense report list: group headers reuse the bank slip report's
 * header template, and each item is a two-column cell bound to the ItemGroup1 to ItemGroup3
 * properties of its data item. LoadItemTemplate returns a new ViewCell with fresh controls on
 * every call.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial.Report
{
    public partial class ReportExpense : _belleno.Common.ViewBase
    {
        /// <summary>
        /// Group header of the expense list: the expense type (Header1) and its total (Header2), laid
        /// out as the bank slip report's.
        /// </summary>
        private sealed class GroupHeaderTemplateLoader
        {
            internal object[] parentValues;
            internal ReportExpense root;

            /// <summary>
            /// Creates a new bank slip loader on each call and returns its template, so any change
            /// to that header layout shows up here too.
            /// </summary>
            internal object LoadDataTemplate() => new ReportBankSlip.GroupHeaderTemplateLoader().LoadDataTemplate();
        }

        private static ViewCell LoadItemTemplate()
        {
            var grid = new Grid
            {
                Margin = new Thickness(5),
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The first column takes all remaining width; the second is fixed at 100 units for the
            // ItemGroup2 text.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

            var itemGroup1Label = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap
            };
            itemGroup1Label.SetBinding(Label.TextProperty, "ItemGroup1");
            // A dynamic resource, unlike a fixed color, updates the text color if the LabelGray
            // resource is replaced at runtime.
            itemGroup1Label.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            var itemGroup3Label = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.WordWrap
            };
            itemGroup3Label.SetBinding(Label.TextProperty, "ItemGroup3");
            itemGroup3Label.SetDynamicResource(Label.TextColorProperty, "LabelGray");

            var stackLayout = new StackLayout();
            stackLayout.Children.Add(itemGroup1Label);
            stackLayout.Children.Add(itemGroup3Label);
            // No column is set, so the stack goes in column 0.
            grid.Children.Add(stackLayout);

            var itemGroup2Label = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 10,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.NoWrap
            };
            // Puts ItemGroup2 in the fixed 100-unit column, aligned to its end edge.
            Grid.SetColumn(itemGroup2Label, 1);
            itemGroup2Label.SetBinding(Label.TextProperty, "ItemGroup2");
            itemGroup2Label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            grid.Children.Add(itemGroup2Label);

            return new ViewCell { View = grid };
        }
    }
}
