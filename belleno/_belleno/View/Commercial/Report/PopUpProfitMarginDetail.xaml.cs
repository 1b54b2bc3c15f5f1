/*
 * Builds a modal popup's whole visual tree in code: a dark translucent overlay around a centered
 * rounded frame that holds a title with a close icon, caption-over-value rows bound to
 * BindingContext properties, a cost row, a gross-profit row composed from bound spans, and a
 * per-product margin list. Small factories produce each piece: CreateDetailRow combines
 * CreateCaptionLabel and CreateValueLabel through CreateRow, and CreateSeparator supplies the thin
 * line placed after each row.
 */
using System;
using _belleno.Common;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpProfitMarginDetail : ViewBasePopUp
    {
        /// <summary>
        /// Color with an alpha prefix: the first byte is opacity, so the separator line is drawn
        /// semi-transparent over the frame background.
        /// </summary>
        private static readonly Color SeparatorColor = Color.FromHex("#438B8E91");

        private StackLayout StacklayoutPopUp;
        /// <summary>
        /// Recycling reuses cells while scrolling, so each row template must rely on bindings;
        /// uneven rows let each item size itself.
        /// </summary>
        private Xamarin.Forms.ListView LW;

        public PopUpProfitMarginDetail()
        {
            // LW and StacklayoutPopUp stay null until this call returns.
            InitializeComponent();
        }

        /// <summary>
        /// Built in code rather than loaded from XAML; the layout is created once, when the
        /// constructor runs.
        /// </summary>
        private void InitializeComponent()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            BackgroundColor = Color.FromHex("#D1000000");

            var content = new StackLayout();
            content.SetDynamicResource(Xamarin.Forms.VisualElement.BackgroundColorProperty, "BackgroundColorResume");

            var title = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "Detalhes"
            };
            title.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var close = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            close.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += TapGestureRecognizerCancel_Tapped;
            close.GestureRecognizers.Add(closeTap);

            content.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { title, close }
            });
            content.Children.Add(CreateSeparator());

            content.Children.Add(CreateDetailRow("Cliente", "Client"));
            content.Children.Add(CreateSeparator());
            content.Children.Add(CreateDetailRow("Data", "CreatedAtDetail"));
            content.Children.Add(CreateSeparator());
            content.Children.Add(CreateDetailRow("Forma de pagamento", "FormPayment"));
            content.Children.Add(CreateSeparator());
            content.Children.Add(CreateDetailRow("Valor", "ValueFinalSaleDetail"));
            content.Children.Add(CreateSeparator());
            content.Children.Add(CreateDetailRow("Desconto sobre o pedido", "PercentDiscountSaleDetail"));
            content.Children.Add(CreateSeparator());

            var costValue = CreateValueLabel("Oxygen-Bold");
            costValue.SetBinding(Label.TextProperty, "CostDetail");
            costValue.TextColor = Color.FromHex("#FF3730");
            content.Children.Add(CreateRow(CreateCaptionLabel("Custo", "Oxygen-Bold"), costValue));
            content.Children.Add(CreateSeparator());

            var profitValueSpan = new Span();
            profitValueSpan.SetBinding(Span.TextProperty, "ProfitMarginValueDetail");
            var profitPercentageSpan = new Span();
            profitPercentageSpan.SetBinding(Span.TextProperty, "ProfitMarginPercentageDetail");
            var profitText = new FormattedString();
            profitText.Spans.Add(profitValueSpan);
            profitText.Spans.Add(new Span { Text = " (" });
            profitText.Spans.Add(profitPercentageSpan);
            profitText.Spans.Add(new Span { Text = " %)" });

            var profitValue = CreateValueLabel("Oxygen-Bold");
            profitValue.SetBinding(Label.TextColorProperty, "ColorProfit");
            profitValue.FormattedText = profitText;
            content.Children.Add(CreateRow(CreateCaptionLabel("Lucro bruto", "Oxygen-Bold"), profitValue));
            content.Children.Add(CreateSeparator());

            var productHeader = new Label
            {
                Margin = new Thickness(0, 15, 10, 10),
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Margem  por produto"
            };
            productHeader.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            content.Children.Add(productHeader);

            LW = new Xamarin.Forms.ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            LW.SetDynamicResource(Xamarin.Forms.VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
            LW.SetDynamicResource(Xamarin.Forms.ListView.SeparatorColorProperty, "LabelGray");
            LW.ItemTapped += LW_ItemTapped;
            LW.ItemTemplate = new DataTemplate(new ProfitRowTemplate().LoadDataTemplate);
            content.Children.Add(LW);

            var frame = new Frame
            {
                CornerRadius = 8,
                Content = content
            };
            frame.SetDynamicResource(Xamarin.Forms.VisualElement.BackgroundColorProperty, "BackgroundColorResume");

            StacklayoutPopUp = new StackLayout
            {
                Margin = new Thickness(15),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { frame }
            };

            Content = StacklayoutPopUp;
        }

        /// <summary>
        /// A new BoxView is needed on each call because one view instance can sit in only one
        /// parent.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                BackgroundColor = SeparatorColor,
                HeightRequest = 1
            };
        }

        /// <summary>
        /// Captions are small 10-point gray text that never wraps.
        /// </summary>
        private static Label CreateCaptionLabel(string text, string fontFamily)
        {
            var label = new Label
            {
                FontFamily = fontFamily,
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = text
            };
            label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            return label;
        }

        /// <summary>
        /// Text and color are left to callers, which bind the text and set either a resource or a
        /// fixed color.
        /// </summary>
        private static Label CreateValueLabel(string fontFamily)
        {
            return new Label
            {
                FontFamily = fontFamily,
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation
            };
        }

        /// <summary>
        /// The binding path resolves against the popup's BindingContext, so the row stays empty
        /// until a context exposing that property is set.
        /// </summary>
        private static StackLayout CreateDetailRow(string caption, string bindingPath)
        {
            var value = CreateValueLabel("Oxygen-Regular");
            // For example, the "Cliente" row shows the BindingContext's Client property.
            value.SetBinding(Label.TextProperty, bindingPath);
            value.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            return CreateRow(CreateCaptionLabel(caption, "Oxygen-Regular"), value);
        }

        /// <summary>
        /// The caption sits above the value inside a vertical stack.
        /// </summary>
        private static StackLayout CreateRow(Label caption, Label value)
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new StackLayout
                    {
                        // StartAndExpand lets the caption/value column take the row's spare width,
                        // so long values truncate at the tail instead of pushing past the frame.
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { caption, value }
                    }
                }
            };
        }
    }
}
