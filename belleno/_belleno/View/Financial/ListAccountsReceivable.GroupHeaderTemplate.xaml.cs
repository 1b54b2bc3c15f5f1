/*
 * Builds in code the cell shown above each group of the accounts-receivable list. LoadDataTemplate
 * creates a fresh ViewCell holding a grid with three rows: two text rows bound to the group item,
 * then a row of fixed captions. CreateColumnLabel builds each single-column caption. Bindings read
 * the group object's Header1, Header2 and Header3 properties. Colours and background come from
 * dynamic resource keys, so they follow resource changes at runtime.
 */
using _belleno.Common;
using Xamarin.Forms;
using iOSCell = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Cell;

namespace _belleno.View.Financial
{
    public partial class ListAccountsReceivable : ViewBase
    {
        private sealed partial class GroupHeaderTemplate
        {
            internal object LoadDataTemplate()
            {
                // Every call returns a new cell and controls, so group headers never share label
                // instances.
                ViewCell viewCell = new ViewCell();
                // The iOS-specific default background is tied to a resource key rather than a
                // fixed colour, so it tracks the app's resources.
                viewCell.SetDynamicResource(iOSCell.DefaultBackgroundColorProperty, "BackgroundColorDefault");

                //Group header
                Grid grid = new Grid
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    RowSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
                };

                Label header1 = new Label
                {
                    FontFamily = "Oxygen-Bold",
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                // Stays in row 0 by default and spans all seven columns, so the bound title uses
                // the full width.
                Grid.SetColumnSpan(header1, 7);
                header1.SetBinding(Label.TextProperty, "Header1");
                header1.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                grid.Children.Add(header1);

                Label header2 = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                Grid.SetRow(header2, 1);
                Grid.SetColumnSpan(header2, 7);
                header2.SetBinding(Label.TextProperty, "Header2");
                // Text colour is bound to Header3, so the group object's Header3 must supply a
                // value the TextColor property can take.
                header2.SetBinding(Label.TextColorProperty, "Header3");
                grid.Children.Add(header2);

                // Spans columns 0 and 1 (the 5-unit column plus the first star column) and is
                // centred there, leaving columns 2 to 6 for the other captions.
                Label scheduled = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "Agendado p/",
                };
                Grid.SetRow(scheduled, 2);
                Grid.SetColumnSpan(scheduled, 2);
                scheduled.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(scheduled);

                // Captions fill the five equal star columns 2 to 6 of row 2, one per column,
                // beside the scheduled caption.
                grid.Children.Add(CreateColumnLabel("Valor", 2));
                grid.Children.Add(CreateColumnLabel("Data pgto", 3));
                grid.Children.Add(CreateColumnLabel("Valor pago", 4));
                grid.Children.Add(CreateColumnLabel("Valor pend.", 5));
                grid.Children.Add(CreateColumnLabel("Nº Doc", 6));

                viewCell.View = grid;
                return viewCell;
            }

            /// <summary>
            /// Sets no horizontal alignment, unlike the centred scheduled caption, so these
            /// captions take the label's default alignment inside their column.
            /// </summary>
            private static Label CreateColumnLabel(string text, int column)
            {
                Label label = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 10,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = text,
                };
                Grid.SetRow(label, 2);
                Grid.SetColumn(label, column);
                label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                return label;
            }
        }
    }
}
