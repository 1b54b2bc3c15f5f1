/*
 * Builds a guided welcome tour as a popup entirely in code, over a dark translucent backdrop. A
 * carousel bound to Steps shows one page per item, and its linked indicator shows the current
 * position. Back, next and finish buttons sit below the carousel, with the indicator placed after
 * them. Each button's visibility binds to a flag on the binding context, and its tap goes to one
 * of the class's handlers. Colours come from dynamic resources, so a theme change restyles the
 * popup while it is open.
 */
using _belleno.Common;
using _belleno.Converters;
using _belleno.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
    public partial class PopWelcomGuest : ViewBasePopUp
    {
        private StackLayout StacklayoutPopUp;
        /// <summary>
        /// Created before the carousel but added to the layout last, so it sits under the buttons.
        /// </summary>
        private IndicatorView IndicatorView;
        /// <summary>
        /// Linked to the IndicatorView so the indicator follows the carousel's position.
        /// </summary>
        private CarouselView CarouselView;

        #region [ LAYOUT ]
        /// <summary>
        /// Builds the popup in code; bindings expect a context exposing Steps, ShowBack, ShowNext
        /// and ShowFinish.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("invertBoolConverter", new InvertBoolConverter());
            BackgroundColor = new Color(0d, 0d, 0d, 0.8196078538894653);

            StacklayoutPopUp = new StackLayout
            {
                Margin = new Thickness(15d),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var frame = new Frame { CornerRadius = 8f };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResume");

            var content = new StackLayout();

            IndicatorView = new IndicatorView
            {
                Margin = new Thickness(0d, 10d, 0d, 10d),
                HorizontalOptions = LayoutOptions.Center
            };
            IndicatorView.SetDynamicResource(IndicatorView.IndicatorColorProperty, "LabelHeaderFlow");
            IndicatorView.SetDynamicResource(IndicatorView.SelectedIndicatorColorProperty, "LabelColorSystem");

            CarouselView = new CarouselView();
            CarouselView.IndicatorView = IndicatorView;
            CarouselView.SetBinding(ItemsView.ItemsSourceProperty, "Steps");
            CarouselView.PositionChanged += CarouselView_PositionChanged;
            CarouselView.ItemTemplate = new DataTemplate(CreateStepTemplate);
            content.Children.Add(CarouselView);

            var buttons = new StackLayout
            {
                Margin = new Thickness(10d, 10d, 10d, 0d),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            // Back
            var backFrame = new FrameRendererCustom
            {
                Padding = new Thickness(8d),
                CornerRadius = 12f,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 80d
            };
            backFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelTextColorDefault");
            backFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowBack");
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += TapGestureRecognizerBack_Tapped;
            backFrame.GestureRecognizers.Add(backTap);

            var backContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };

            var backIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 15d,
                Text = "\uE314",
                VerticalOptions = LayoutOptions.Center
            };
            backIcon.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            backContent.Children.Add(backIcon);

            var backText = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 12d,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Voltar",
                VerticalOptions = LayoutOptions.Center
            };
            backText.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            backContent.Children.Add(backText);

            backFrame.Content = backContent;
            buttons.Children.Add(backFrame);

            // Next
            var nextFrame = new FrameRendererCustom
            {
                Padding = new Thickness(8d),
                CornerRadius = 12f,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 80d
            };
            nextFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelColorSystem");
            nextFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowNext");
            var nextTap = new TapGestureRecognizer();
            nextTap.Tapped += TapGestureRecognizerNext_Tapped;
            nextFrame.GestureRecognizers.Add(nextTap);

            var nextContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };

            var nextText = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 12d,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Próximo",
                VerticalOptions = LayoutOptions.Center
            };
            nextText.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            nextContent.Children.Add(nextText);

            var nextIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 15d,
                Text = "\uE315",
                VerticalOptions = LayoutOptions.Center
            };
            nextIcon.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            nextContent.Children.Add(nextIcon);

            nextFrame.Content = nextContent;
            buttons.Children.Add(nextFrame);

            // Finish
            var finishFrame = new FrameRendererCustom
            {
                Padding = new Thickness(8d),
                CornerRadius = 12f,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 120d
            };
            finishFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelColorSystem");
            finishFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowFinish");
            var finishTap = new TapGestureRecognizer();
            finishTap.Tapped += TapGestureRecognizerFinish_Tapped;
            finishFrame.GestureRecognizers.Add(finishTap);

            var finishContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var finishText = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 12d,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Explorar o 360",
                VerticalOptions = LayoutOptions.Center
            };
            finishText.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            finishContent.Children.Add(finishText);

            var finishIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 15d,
                Text = "\uE315",
                VerticalOptions = LayoutOptions.Center
            };
            finishIcon.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            finishContent.Children.Add(finishIcon);

            finishFrame.Content = finishContent;
            buttons.Children.Add(finishFrame);

            content.Children.Add(buttons);
            content.Children.Add(IndicatorView);

            frame.Content = content;
            StacklayoutPopUp.Children.Add(frame);
            Content = StacklayoutPopUp;
        }

        /// <summary>
        /// One page of the tour, bound to a Steps item: its title and the section its ShowStep flag
        /// turns on. The contact page also shows the trial expiry and the WhatsApp contacts.
        /// </summary>
        private object CreateStepTemplate()
        {
            // The DataTemplate calls this for each realized item, so the bindings below resolve
            // against that Steps item.
            var page = new StackLayout { Margin = new Thickness(10d) };

            var title = new Label { FontFamily = "Oxygen-Bold", FontSize = 18d, HorizontalTextAlignment = TextAlignment.Center };
            title.SetBinding(Label.TextProperty, "Title");
            title.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            page.Children.Add(title);

            // All five texts are built on every page, and their ShowStepN flags decide which ones
            // appear. If an item sets several flags to true, several texts show at once.
            page.Children.Add(CreateStepText("ShowStep0", "Obrigado por escolher o 360. Em poucos passos mostramos como tirar o melhor proveito do app."));
            page.Children.Add(CreateStepText("ShowStep1", "Toque sobre a logo na tela inicial e complete os dados da sua empresa: documento, endereço e foto."));
            page.Children.Add(CreateStepText("ShowStep2", "Cadastre clientes e produtos, registre suas vendas e acompanhe tudo pelos relatórios."));
            page.Children.Add(CreateStepText("ShowStep3", "Emita NF-e das suas vendas e envie os XMLs e DANFEs para a sua contabilidade."));
            page.Children.Add(CreateStepText("ShowStep4", "Gere boletos para seus clientes, acompanhe os pagamentos e resgate o saldo."));

            var contact = new StackLayout();
            // Both the container and its first text bind to ShowStep5, so the expiry line and the
            // contacts hide together with it.
            contact.SetBinding(VisualElement.IsVisibleProperty, "ShowStep5");
            contact.Children.Add(CreateStepText("ShowStep5", "Ficou com alguma dúvida? Fale com a gente."));

            var expiration = new Label { FontFamily = "Oxygen-Regular", FontSize = 14d, HorizontalTextAlignment = TextAlignment.Center };
            // The string format fills {0} with DateExpirationDetail. A separate flag,
            // ShowDateExpiration, controls whether the line shows.
            expiration.SetBinding(Label.TextProperty, "DateExpirationDetail", stringFormat: "Seu período de testes vai até {0}");
            expiration.SetBinding(VisualElement.IsVisibleProperty, "ShowDateExpiration");
            expiration.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            contact.Children.Add(expiration);

            contact.Children.Add(CreateContact("Fale com o comercial", TapGestureRecognizerSendMessage_Tapped));
            contact.Children.Add(CreateContact("Fale com o suporte", TapGestureRecognizerSendMessageSupport_Tapped));
            page.Children.Add(contact);

            return page;
        }

        /// <summary>
        /// Returns a label that is visible only while the bound flag is true.
        /// </summary>
        private static Label CreateStepText(string visibilityPath, string text)
        {
            var label = new Label { FontFamily = "Oxygen-Regular", FontSize = 14d, HorizontalTextAlignment = TextAlignment.Center, Text = text };
            label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            label.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            return label;
        }

        /// <summary>
        /// Each call creates a new tap recognizer, and every contact frame built from a page uses
        /// the same instance handler.
        /// </summary>
        private static Frame CreateContact(string text, System.EventHandler handler)
        {
            var label = new Label { FontFamily = "Oxygen-Bold", FontSize = 14d, HorizontalOptions = LayoutOptions.Center, Text = text };
            label.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            var frame = new Frame { Padding = new Thickness(8d), CornerRadius = 15f, HasShadow = false, Content = label };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelColorSystem");
            var tap = new TapGestureRecognizer();
            tap.Tapped += handler;
            frame.GestureRecognizers.Add(tap);
            return frame;
        }
        #endregion
    }
}
