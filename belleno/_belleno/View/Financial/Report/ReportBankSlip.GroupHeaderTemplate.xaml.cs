using Xamarin.Forms;
using _belleno.Common;

namespace _belleno.View.Financial.Report
{
    public partial class ReportBankSlip : ViewBase
    {
        /// <summary>
        /// Group header of the slip list: the client (Header1) and the sum of its slips (Header2).
        /// The expense report uses it too.
        /// </summary>
        internal sealed class GroupHeaderTemplateLoader
        {
            internal ReportBankSlip root;

            /// <summary>
            /// Passed to a DataTemplate as its factory, so each call must build a new ViewCell
            /// rather than return a shared one.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid { Margin = new Thickness(0, 5, 0, 0), RowSpacing = 0 };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Header2 gets a fixed 100-unit column and Header1 takes the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

                var header1 = new Label { FontFamily = "Oxygen-Bold", FontSize = 14, LineBreakMode = LineBreakMode.WordWrap };
                // Resolved against each group object; the list's GroupDisplayBinding also reads
                // Header1.
                header1.SetBinding(Label.TextProperty, "Header1");
                header1.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                grid.Children.Add(header1);

                // Header2 truncates at the tail rather than wrapping, so long sums stay inside the
                // 100-unit column.
                var header2 = new Label { FontFamily = "Oxygen-Bold", FontSize = 14, HorizontalOptions = LayoutOptions.EndAndExpand, LineBreakMode = LineBreakMode.TailTruncation };
                Grid.SetColumn(header2, 1);
                header2.SetBinding(Label.TextProperty, "Header2");
                header2.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                grid.Children.Add(header2);

                return new ViewCell { View = grid };
            }
        }
    }
}
