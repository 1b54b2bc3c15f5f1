/*
 * Builds, in code, the cell shown for each expense row of the ListExpense list: a tappable rounded
 * frame holding a two-column grid, with the creation date and a fixed "R$" label on top and the
 * expense type, user and value below. LoadDataTemplate reads the root field to send taps to the
 * page's LW_ItemTapped handler, so root must be set before it runs. Label texts come from bindings
 * on each cell's BindingContext. Colors come from dynamic resources, so a changed resource value
 * also reaches cells already built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;

namespace _belleno.View.Financial
{
    public partial class ListExpense : ViewBase
    {
        private sealed partial class ExpenseRowTemplate
        {
            /// <summary>
            /// Page that receives taps from every cell built here; if it is null when
            /// LoadDataTemplate runs, the subscription throws NullReferenceException.
            /// </summary>
            internal ListExpense root;

            internal object[] parentValues;

            /// <summary>
            /// Creates a fresh set of labels, layouts and gesture recognizer on each call, so no
            /// view instance is shared between two rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var createdAtLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Binding paths are resolved against the item the cell is bound to, not against
                // the page.
                createdAtLabel.SetBinding(Label.TextProperty, "CreatedAtDetailExpense");
                createdAtLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");

                var currencyLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "R$"
                };
                // Row is left at 0, so the currency sign sits in the top right cell, beside the
                // date.
                Grid.SetColumn(currencyLabel, 1);
                currencyLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");

                var typeLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                typeLabel.SetBinding(Label.TextProperty, "TypeExpense");
                typeLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

                var userLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                userLabel.SetBinding(Label.TextProperty, "ApplicationUserDetail");
                userLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

                var typeAndUserLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = { typeLabel, userLabel }
                };
                // Column is left at 0, so type and user stack under the date in the wide column.
                Grid.SetRow(typeAndUserLayout, 1);

                var valueLabel = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Row 1 and column 1 together place the amount under "R$" in the 80-unit right
                // column.
                Grid.SetRow(valueLabel, 1);
                Grid.SetColumn(valueLabel, 1);
                valueLabel.SetBinding(Label.TextProperty, "ValueDetail");
                valueLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");

                var tapGesture = new TapGestureRecognizer();
                // Every tap on the frame reaches the page handler with the frame as sender.
                tapGesture.Tapped += root.LW_ItemTapped;

                var frame = new Frame
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    Padding = new Thickness(5),
                    CornerRadius = 10,
                    HasShadow = false,

                    GestureRecognizers = { tapGesture },

                    Content = new StackLayout
                    {
                        Spacing = 0,
                        Children = {
                            new Grid{
                                 // The star column takes whatever width the 80-unit column leaves.
                                 // Only one Auto row is declared, yet two children sit in row 1,
                                 // so the grid adds that second row itself.
                                 Margin = new Thickness(0, 10, 0, 10),
                                 RowSpacing = 0,
                                 ColumnDefinitions = {
                                     new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                                     new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("80") }
                                 },
                                 RowDefinitions = {
                                     new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")}
                                 },
                                 Children = {
                                    createdAtLabel,
                                    currencyLabel,
                                    typeAndUserLayout,
                                    valueLabel
                                }
                            }

                        }

                    }
                };
                // Same resource approach as the labels, so the card background follows the current
                // theme value.
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");

                // Wrapped in a ViewCell because the list's data template must yield a cell rather
                // than a bare view.
                return new ViewCell
                {
                    View = frame
                };
            }
        }
    }
}
