/*
 * Builds, in code, the view for one plan item: a rounded frame holding three badge rows, a
 * name-and-price row and a description, each bound to properties of the item's binding context.
 * The frame's IsEnabled is bound to CurrentPlan through the converter found under
 * invertBoolConverter, and taps go to LW_ItemTapped. Badge rows come from CreateBadgeRow.
 * FindConverter looks up converters in the page's resources first, then in the application's.
 */
using System;
using _belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    public partial class PlansSignature : ViewBase
    {
        private object LoadPlanItemTemplate()
        {
            var frame = new Frame { CornerRadius = 12f };
            // Dynamic resources follow later changes to the resource dictionary entry, so theme
            // switches restyle items already on screen.
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");
            // If FindConverter returns null, the binding has no converter and passes CurrentPlan
            // through unchanged.
            frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("CurrentPlan", converter: FindConverter("invertBoolConverter")));

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += LW_ItemTapped;
            frame.GestureRecognizers.Add(tapGesture);

            var content = new StackLayout();

            // Each badge row is visible only while its bound property is true. This first row
            // passes null and keeps the default horizontal options, while the next two are
            // centered.
            content.Children.Add(CreateBadgeRow("CurrentPlan", "\uE865", "meu plano atual ", "LabelWarning", null));
            content.Children.Add(CreateBadgeRow("IsDefault", "\uE599", "melhor escolha ", "LabelHeaderFlow", LayoutOptions.Center));
            content.Children.Add(CreateBadgeRow("ChampionSales", "\uF0EC", "campeão de vendas ", "LabelHeaderFlow", LayoutOptions.Center));

            var priceRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            var nameLabel = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 18,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            nameLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            priceRow.Children.Add(nameLabel);

            var priceLabel = new Label { FontFamily = "Oswald-Regular" };
            priceLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var formattedPrice = new FormattedString();

            // The original price is drawn smaller and struck through, ahead of the current price
            // and separated from it by an 18-point space span.
            var originalPriceSpan = new Span
            {
                FontSize = 12,
                TextDecorations = TextDecorations.Strikethrough
            };
            originalPriceSpan.SetBinding(Span.TextProperty, new Binding("ValuePlanDetailOrigin"));
            formattedPrice.Spans.Add(originalPriceSpan);

            formattedPrice.Spans.Add(new Span { FontSize = 18, Text = " " });

            var priceSpan = new Span { FontSize = 18 };
            priceSpan.SetBinding(Span.TextProperty, new Binding("ValuePlanDetail"));
            priceSpan.SetDynamicResource(Span.TextColorProperty, "LabelTextColorDefault");
            formattedPrice.Spans.Add(priceSpan);

            priceLabel.FormattedText = formattedPrice;
            priceRow.Children.Add(priceLabel);
            content.Children.Add(priceRow);

            var descriptionLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 12
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
            descriptionLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            content.Children.Add(descriptionLabel);

            frame.Content = content;
            return frame;
        }

        /// <summary>
        /// The icon string is drawn as text in the MaterialIconsRegular font. Both labels take
        /// their color from the same colorKey, so they change color together.
        /// </summary>
        private static StackLayout CreateBadgeRow(string visibilityPath, string icon, string text, string colorKey, LayoutOptions? horizontalOptions)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            // A null argument leaves the row's HorizontalOptions at the StackLayout default.
            if (horizontalOptions.HasValue)
                row.HorizontalOptions = horizontalOptions.Value;
            row.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));

            var iconLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = icon
            };
            iconLabel.SetDynamicResource(Label.TextColorProperty, colorKey);
            row.Children.Add(iconLabel);

            var textLabel = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 22,
                Text = text
            };
            textLabel.SetDynamicResource(Label.TextColorProperty, colorKey);
            row.Children.Add(textLabel);

            return row;
        }

        /// <summary>
        /// Returns null when neither dictionary holds the key.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            // Page resources win over application resources for the same key. A local value that
            // is not an IValueConverter yields null and does not fall back to the application
            // dictionary.
            if (Resources != null && Resources.TryGetValue(key, out var local))
                return local as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var global))
                return global as IValueConverter;
            return null;
        }
    }
}
