/*
 * Builds the plans screen in code: a header with a close icon, a hidden expiry notice, a loading
 * indicator, a hidden plan list and a tappable frame for contacting sales.
 */
using System.Runtime.CompilerServices;
using _belleno.Converters;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    public partial class PlansSignature : _belleno.Common.ViewBase
    {
        private Label ImagemClose;
        private Label LabelExpired;
        private AbsoluteLayout ImageLoading;
        private CachedImage ImageLoadingPlan;
        private Label LabelLoading;
        /// <summary>
        /// Hidden at first; each item's view comes from LoadPlanItemTemplate.
        /// </summary>
        private CollectionView LW;

        public PlansSignature()
        {
            InitializeComponent();
            // Keeps content inside the iOS safe area; other platforms ignore it.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "invertBoolConverter", new InvertBoolConverter() }
            };
            this.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");

            var mainLayout = new StackLayout
            {
                Margin = new Thickness(10)
            };

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            CompressedLayout.SetIsHeadless(headerLayout, true);

            var titleLabel = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Planos",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            headerLayout.Children.Add(titleLabel);

            ImagemClose = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            ImagemClose.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += Back_Clicked;
            ImagemClose.GestureRecognizers.Add(closeTap);
            headerLayout.Children.Add(ImagemClose);
            mainLayout.Children.Add(headerLayout);

            LabelExpired = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
                Text = "Seu período de testes no 360 expirou"
            };
            LabelExpired.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            mainLayout.Children.Add(LabelExpired);

            var choosePlanLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Para continuar, escolha o melhor plano para o seu negócio"
            };
            choosePlanLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            mainLayout.Children.Add(choosePlanLabel);

            var dataKeptLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Suas vendas, produtos, clientes já cadastrados não serão perdidos"
            };
            dataKeptLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            mainLayout.Children.Add(dataKeptLabel);

            ImageLoading = new AbsoluteLayout
            {
                HeightRequest = 12,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 12
            };

            var loadingLayout = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(loadingLayout, new Rectangle(0.5, 1, -1, 1));
            AbsoluteLayout.SetLayoutFlags(loadingLayout, AbsoluteLayoutFlags.PositionProportional);

            ImageLoadingPlan = new CachedImage
            {
                Margin = new Thickness(0, 5, 20, 0),
                HeightRequest = 12,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("loading"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 12
            };
            loadingLayout.Children.Add(ImageLoadingPlan);

            LabelLoading = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Carregando planos"
            };
            LabelLoading.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            loadingLayout.Children.Add(LabelLoading);

            ImageLoading.Children.Add(loadingLayout);
            mainLayout.Children.Add(ImageLoading);

            LW = new CollectionView
            {
                IsVisible = false,
                SelectionMode = SelectionMode.None,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    ItemSpacing = 5
                }
            };
            LW.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");

            var planTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)planTemplate).LoadTemplate = LoadPlanItemTemplate;
            LW.ItemTemplate = planTemplate;
            mainLayout.Children.Add(LW);

            var commercialFrame = new Frame
            {
                Padding = new Thickness(8),
                CornerRadius = 15,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 40
            };
            commercialFrame.SetDynamicResource(BackgroundColorProperty, "BackgroundColorResumeDash");
            var commercialTap = new TapGestureRecognizer();
            commercialTap.Tapped += TapGestureRecognizerSendMessageCommercial_Tapped;
            commercialFrame.GestureRecognizers.Add(commercialTap);

            var commercialLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var commercialIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 16,
                Text = "\uEA9C"
            };
            commercialIcon.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            commercialLayout.Children.Add(commercialIcon);

            var commercialLabel = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Fale com o comercial"
            };
            commercialLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            commercialLayout.Children.Add(commercialLabel);

            commercialFrame.Content = commercialLayout;
            mainLayout.Children.Add(commercialFrame);

            Content = mainLayout;
        }
    }
}
