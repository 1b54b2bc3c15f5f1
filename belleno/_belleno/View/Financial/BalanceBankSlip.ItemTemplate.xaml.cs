/*
 * Builds in code the list cell for one transfer row: a two-column grid with the status image,
 * date, description and status text on the left, and on the right the currency label over either
 * the value or a loading image. Each field is bound by property name to the row's binding context.
 * Text colors come from dynamic resources, so theme changes reach existing rows. The converter
 * that swaps the value for the loading image is found first among the elements in parentValues,
 * then in the application resources.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace _belleno.View.Financial
{
    public partial class BalanceBankSlip
    {
        private sealed partial class TransferRowTemplate
        {
            internal BalanceBankSlip root;

            /// <summary>
            /// Searched in order by FindStaticResource. It must be set before LoadDataTemplate
            /// runs, because a null array makes the foreach there throw.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a new cell and control tree, so no row shares controls with
            /// another.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var grid = new Grid
                {
                    Margin = new Thickness(15, 10, 15, 10),
                    RowSpacing = 0
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The star column takes the remaining width. The fixed 60-unit column holds the
                // currency label and either the value or the loading image.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

                var statusLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

                var statusImage = new Image();
                statusImage.SetBinding(Image.SourceProperty, "StatusCircle");
                statusLayout.Children.Add(statusImage);

                var dateLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                dateLabel.SetBinding(Label.TextProperty, "DateTransferDetail");
                dateLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                statusLayout.Children.Add(dateLabel);

                // No row or column is set, so the status layout sits in row 0, column 0.
                grid.Children.Add(statusLayout);

                // If no source holds the key, the cast yields null and the bindings below pass
                // IsVisibleLoading through without inverting it.
                var invertBoolConverter = FindStaticResource("invertBoolConverter") as IValueConverter;

                var currencyLabel = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "R$"
                };
                Grid.SetColumn(currencyLabel, 1);
                // The inverted binding hides the currency label while IsVisibleLoading is true,
                // which leaves the loading image alone in column 1.
                currencyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleLoading", converter: invertBoolConverter));
                currencyLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                grid.Children.Add(currencyLabel);

                var descriptionLabel = new Label
                {
                    Margin = new Thickness(0, 5, 0, 0),
                    FontFamily = "Oxygen-Regular",
                    FontSize = 10,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(descriptionLabel, 1);
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");

                // The spans read, for example, "Description | Status" as one line, cut at the tail
                // when too long.
                var formattedText = new FormattedString();
                var descriptionSpan = new Span();
                descriptionSpan.SetBinding(Span.TextProperty, "Description");
                formattedText.Spans.Add(descriptionSpan);
                formattedText.Spans.Add(new Span { Text = " | " });
                var statusSpan = new Span();
                statusSpan.SetBinding(Span.TextProperty, "StatusTransferToOwnerDescription");
                formattedText.Spans.Add(statusSpan);
                descriptionLabel.FormattedText = formattedText;
                grid.Children.Add(descriptionLabel);

                var loadingImage = new CachedImage
                {
                    HeightRequest = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = "loading",
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 12
                };
                // This cell is shared with valueLabel. Its visibility binding is the opposite of
                // the value's, so only one of them shows at a time.
                Grid.SetRow(loadingImage, 1);
                Grid.SetColumn(loadingImage, 1);
                loadingImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleLoading");
                grid.Children.Add(loadingImage);

                var valueLabel = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(valueLabel, 1);
                Grid.SetColumn(valueLabel, 1);
                valueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleLoading", converter: invertBoolConverter));
                valueLabel.SetBinding(Label.TextProperty, "ValueDetail");
                valueLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                grid.Children.Add(valueLabel);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Returns the value from the first element in parentValues whose Resources holds the
            /// key. Entries that are not VisualElements are skipped. If none match, it falls back
            /// to the application resources.
            /// </summary>
            object FindStaticResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                object appValue = null;
                // When there is no current application, the lookup is skipped and null is
                // returned.
                Application.Current?.Resources.TryGetValue(key, out appValue);
                return appValue;
            }
        }
    }
}
