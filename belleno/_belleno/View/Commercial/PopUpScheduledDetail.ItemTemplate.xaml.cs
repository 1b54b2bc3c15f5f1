/*
 * Builds, in code, the view for one scheduled item of the popup's list: a frame holding a
 * five-column grid whose labels bind to the item's properties and whose icon labels raise the
 * popup's tap handlers. Colors come from dynamic resources, except the status text, whose color is
 * bound per item. In three cells a small loading image and an icon label share one cell, and
 * bindings decide which of them shows. The invert-bool converter is looked up once per build,
 * first in the popup's resources, then in the application's.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using _belleno.Common;

namespace _belleno.View.Commercial
{
    public partial class PopUpScheduledDetail : ViewBasePopUp
    {
        private Frame LoadDataTemplate()
        {
            // Fetched once and reused by both inverted bindings below; if neither dictionary holds
            // it, this is null and those bindings pass the flag through unconverted.
            IValueConverter invertBoolConverter = GetInvertBoolConverter();

            // The two star columns split whatever width the three 30-unit icon columns leave: with
            // 300 units, 300 - 90 = 210, so 105 each. No rows are declared; the SetRow calls below
            // place views in rows 0 to 3.
            var grid = new Grid {
                Margin = new Thickness (0.0, 10.0, 0.0, 10.0),
                RowSpacing = 0.0,
                ColumnDefinitions = {
                    new ColumnDefinition {
                        Width = new GridLength (1.0, GridUnitType.Star)
                    },
                    new ColumnDefinition {
                        Width = new GridLength (1.0, GridUnitType.Star)
                    },
                    new ColumnDefinition {
                        Width = new GridLength (30.0, GridUnitType.Absolute)
                    },
                    new ColumnDefinition {
                        Width = new GridLength (30.0, GridUnitType.Absolute)
                    },
                    new ColumnDefinition {
                        Width = new GridLength (30.0, GridUnitType.Absolute)
                    }
                }
            };

            var detailsLabel = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 12.0,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // Spanning only the two star columns keeps the text out of the icon cells, and tail
            // truncation holds it to one line.
            Grid.SetColumnSpan (detailsLabel, 2);
            detailsLabel.SetBinding (Label.TextProperty, "ScheduledDetails");
            // A dynamic resource, unlike a fixed color, follows later changes to the resource
            // dictionaries.
            detailsLabel.SetDynamicResource (Label.TextColorProperty, "LabelHeaderFlow");
            grid.Children.Add (detailsLabel);

            var editLabel = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22.0,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\ue3c9"
            };
            Grid.SetColumn (editLabel, 3);
            // Sits in column 3 of row 0 and shows only while the item's AllowScheduled is true;
            // column 2 of row 0 stays empty.
            editLabel.SetBinding (VisualElement.IsVisibleProperty, "AllowScheduled");
            editLabel.SetDynamicResource (Label.TextColorProperty, "LabelHeaderFlow");
            var editTap = new TapGestureRecognizer ();
            // The same handler method is attached for every item this builds.
            editTap.Tapped += TapGestureRecognizerEdit_Tapped;
            editLabel.GestureRecognizers.Add (editTap);
            grid.Children.Add (editLabel);

            var deleteLoadingImage = CreateLoadingImage ();
            Grid.SetColumn (deleteLoadingImage, 4);
            // This image and the delete label share column 4 of row 0 but are toggled by two
            // separate item properties rather than one inverted flag, so the item alone decides
            // which of them, if either, is visible.
            deleteLoadingImage.SetBinding (VisualElement.IsVisibleProperty, "IsVisibleLoadingAllowScheduledLoading");
            grid.Children.Add (deleteLoadingImage);

            var deleteLabel = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22.0,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uea4c"
            };
            Grid.SetColumn (deleteLabel, 4);
            deleteLabel.SetBinding (VisualElement.IsVisibleProperty, "IsVisibleLoadingAllowScheduledDelete");
            deleteLabel.SetDynamicResource (Label.TextColorProperty, "LabelRed");
            var deleteTap = new TapGestureRecognizer ();
            deleteTap.Tapped += TapGestureRecognizerDelete_Tapped;
            deleteLabel.GestureRecognizers.Add (deleteTap);
            grid.Children.Add (deleteLabel);

            var clientLabel = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 14.0,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow (clientLabel, 1);
            // Spans columns 0 to 3, leaving only column 4 of row 1 free.
            Grid.SetColumnSpan (clientLabel, 4);
            clientLabel.SetBinding (Label.TextProperty, "Client");
            clientLabel.SetDynamicResource (Label.TextColorProperty, "LabelTextColorDefault");
            grid.Children.Add (clientLabel);

            // Only this span is bound, so the fixed prefix in the first span stays while the
            // salesman value changes.
            var salesmanSpan = new Span ();
            salesmanSpan.SetBinding (Span.TextProperty, "Salesman");
            var salesmanLabel = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 12.0,
                LineBreakMode = LineBreakMode.TailTruncation,
                FormattedText = new FormattedString {
                    Spans = {
                        new Span {
                            Text = "Vendedor: "
                        },
                        salesmanSpan
                    }
                }
            };
            Grid.SetRow (salesmanLabel, 2);
            Grid.SetColumnSpan (salesmanLabel, 2);
            salesmanLabel.SetDynamicResource (Label.TextColorProperty, "LabelTextColorDefault");
            grid.Children.Add (salesmanLabel);

            var statusLabel = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 12.0,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow (statusLabel, 3);
            Grid.SetColumnSpan (statusLabel, 2);
            statusLabel.SetBinding (Label.TextProperty, "StatusScheduledDescription");
            // Text color comes from the item instead of a resource, so each status can carry its
            // own color.
            statusLabel.SetBinding (Label.TextColorProperty, "ColorScheduledStatusDetails");
            grid.Children.Add (statusLabel);

            var visitedLoadingImage = CreateLoadingImage ();
            Grid.SetRow (visitedLoadingImage, 3);
            Grid.SetColumn (visitedLoadingImage, 2);
            // The image and the visited label share column 2 of row 3 and both read
            // IsVisibleLoading2: the image shows while it is true, and the label, through the
            // inverted binding, while it is false.
            visitedLoadingImage.SetBinding (VisualElement.IsVisibleProperty, "IsVisibleLoading2");
            grid.Children.Add (visitedLoadingImage);

            var visitedLabel = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22.0,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\ue177"
            };
            Grid.SetRow (visitedLabel, 3);
            Grid.SetColumn (visitedLabel, 2);
            visitedLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsVisibleLoading2", converter: invertBoolConverter));
            visitedLabel.SetDynamicResource (Label.TextColorProperty, "LabelHeaderFlow");
            var visitedTap = new TapGestureRecognizer ();
            visitedTap.Tapped += TapGestureRecognizerVisited_Tapped;
            visitedLabel.GestureRecognizers.Add (visitedTap);
            grid.Children.Add (visitedLabel);

            var navigationLabel = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22.0,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\ue55d"
            };
            Grid.SetRow (navigationLabel, 3);
            // Has no visibility binding, so it shows for every item.
            Grid.SetColumn (navigationLabel, 3);
            navigationLabel.SetDynamicResource (Label.TextColorProperty, "LabelHeaderFlow");
            var navigationTap = new TapGestureRecognizer ();
            navigationTap.Tapped += TapGestureRecognizerNavigation_Tapped;
            navigationLabel.GestureRecognizers.Add (navigationTap);
            grid.Children.Add (navigationLabel);

            var newSaleLoadingImage = CreateLoadingImage ();
            Grid.SetRow (newSaleLoadingImage, 3);
            Grid.SetColumn (newSaleLoadingImage, 4);
            // Same swap as the visited cell, driven by IsVisibleLoading in column 4: the image
            // shows while it is true, the new-sale label while it is false.
            newSaleLoadingImage.SetBinding (VisualElement.IsVisibleProperty, "IsVisibleLoading");
            grid.Children.Add (newSaleLoadingImage);

            var newSaleLabel = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22.0,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\ue854"
            };
            Grid.SetRow (newSaleLabel, 3);
            Grid.SetColumn (newSaleLabel, 4);
            newSaleLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsVisibleLoading", converter: invertBoolConverter));
            newSaleLabel.SetDynamicResource (Label.TextColorProperty, "LabelHeaderFlow");
            var newSaleTap = new TapGestureRecognizer ();
            newSaleTap.Tapped += TapGestureRecognizerNewSale_Tapped;
            newSaleLabel.GestureRecognizers.Add (newSaleTap);
            grid.Children.Add (newSaleLabel);

            var frame = new Frame {
                Margin = new Thickness (0.0, 5.0, 0.0, 5.0),
                Padding = new Thickness (5.0),
                CornerRadius = 10,
                HasShadow = false,
                Content = grid
            };
            // The frame's padding and corner radius wrap the whole grid, so the background
            // resource colors the card around all four rows.
            frame.SetDynamicResource (VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");
            return frame;
        }

        /// <summary>
        /// Returns a new image per call, because a view can have only one parent and the template
        /// places three of them. The source string goes through FFImageLoading's own converter, as
        /// a XAML attribute would, and 12 by 12 keeps the image well inside a 30-unit icon column.
        /// </summary>
        private CachedImage CreateLoadingImage()
        {
            return new CachedImage {
                HeightRequest = 12.0,
                HorizontalOptions = LayoutOptions.Center,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter ().ConvertFromInvariantString ("loading"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 12.0
            };
        }

        /// <summary>
        /// The popup's own resources win over the application's. A key that is missing from both,
        /// or that holds something other than an IValueConverter, yields null.
        /// </summary>
        private IValueConverter GetInvertBoolConverter()
        {
            object converter;
            if (Resources != null && Resources.TryGetValue ("invertBoolConverter", out converter))
                return converter as IValueConverter;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue ("invertBoolConverter", out converter))
                return converter as IValueConverter;
            return null;
        }
    }
}
