/*
 * Builds the page in code: a header of tappable icons, the company, plan and salesman block, the
 * balance, a list of recent bank slips with empty and loading placeholders, a new-slip button and
 * three shortcuts. The local AddTap helper gives each tappable view its own recognizer tied to one
 * of the page's handlers. List rows come from BankSlipRowTemplate, whose LoadDataTemplate is set
 * as the template's loader and which holds this page as root, so row taps reach LW_ItemTapped.
 * Romanize separately maps a currency symbol to a number.
 */
#pragma warning disable CA1060 // Mover pinvokes para a classe nativa
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Service;
using _belleno.Model;

namespace _belleno.View.Global
{
    /// <summary>
    /// Página principal após login
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageLooseBankSlip : ContentPage
    {
        #region layout fields

        private StackLayout StackLayoutContainer;
        private Label LabelVersionApp;
        private Label LabelNameFantasy;
        private Label LabelPlan;
        private Label LabelSalesman;
        private Label LabelBalanceBankSlip;
        private Image CachedImageLogo;
        /// <summary>
        /// Starts visible while LabelBalanceBankSlip starts hidden, so at first the spinner shows
        /// in place of the balance.
        /// </summary>
        private FFImageLoading.Forms.CachedImage ImageLoadingBalance;
        /// <summary>
        /// Starts hidden, and the list caption binds its visibility to this list's, so showing the
        /// list also shows the caption. RecycleElement reuses row views, so rows must take all data
        /// from bindings.
        /// </summary>
        private ListView LW;
        /// <summary>
        /// An AbsoluteLayout despite its name; it starts hidden and holds the empty-list icon and
        /// text.
        /// </summary>
        private AbsoluteLayout LabelEmpty;
        /// <summary>
        /// Sets no IsVisible, so it shows from the start.
        /// </summary>
        private AbsoluteLayout ImageLoading;

        #endregion
        #region layout

        /// <summary>
        /// Monta os componentes da tela
        /// </summary>
        private void InitializeComponent()
        {
            void AddTap(Xamarin.Forms.View view, EventHandler handler)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += handler;
                view.GestureRecognizers.Add(tap);
            }

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            this.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");
            Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 30, 5, 5) : new Thickness(0);

            StackLayoutContainer = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            /* Cabeçalho */
            var gridHeader = new Grid
            {
                Margin = new Thickness(10, 0, 5, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 25 },
                    new ColumnDefinition { Width = 25 },
                    new ColumnDefinition { Width = 25 }
                }
            };

            var labelTitle = new Label
            {
                FontFamily = "Oswald-Light",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "belleNo",
                VerticalOptions = LayoutOptions.Center
            };
            labelTitle.SetDynamicResource(Label.TextColorProperty, "LabelPrimaryColor");
            AddTap(labelTitle, TapGestureRecognizerAbout_TappedAsync);
            gridHeader.Children.Add(labelTitle);

            var labelTheme = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 18,
                Text = "\uEF5E",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(labelTheme, 1);
            labelTheme.SetDynamicResource(Label.TextColorProperty, "LabelColorSystem");
            AddTap(labelTheme, TapGestureRecognizerChangeDarkTheme_Tapped);
            gridHeader.Children.Add(labelTheme);

            var labelPrinter = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(labelPrinter, 2);
            labelPrinter.SetBinding(Label.TextProperty, "ImagePrinter");
            labelPrinter.SetBinding(Label.TextColorProperty, "ColorPrinterOnlineOffline");
            AddTap(labelPrinter, TapGestureRecognizerPrinters_TappedAsync);
            gridHeader.Children.Add(labelPrinter);

            var labelAlerts = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(labelAlerts, 3);
            labelAlerts.SetBinding(Label.TextProperty, "ImageSincronizeNotifier");
            labelAlerts.SetBinding(Label.TextColorProperty, "ColorImageSincronizeNotifier");
            AddTap(labelAlerts, TapGestureRecognizerAlerts_Tapped);
            gridHeader.Children.Add(labelAlerts);

            StackLayoutContainer.Children.Add(gridHeader);

            LabelVersionApp = new Label
            {
                Margin = new Thickness(12, -5, 0, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            LabelVersionApp.SetDynamicResource(Label.TextColorProperty, "LabelTitle");
            StackLayoutContainer.Children.Add(LabelVersionApp);

            /* Empresa, plano e usuário */
            var gridCompany = new Grid
            {
                Margin = new Thickness(10, 5, 10, 20),
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 55 },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            CachedImageLogo = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var frameLogo = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 60,
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                WidthRequest = 55,
                Content = CachedImageLogo
            };
            Grid.SetRowSpan(frameLogo, 2);
            frameLogo.SetDynamicResource(BackgroundColorProperty, "BackgroundColorResumeDashLight");
            frameLogo.SetDynamicResource(Frame.BorderColorProperty, "BackgroundColorResumeDashLight");
            AddTap(frameLogo, TapGestureRecognizerCompany_Tapped);
            gridCompany.Children.Add(frameLogo);

            var stackCompany = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(stackCompany, 1);
            CompressedLayout.SetIsHeadless(stackCompany, true);

            LabelNameFantasy = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            LabelNameFantasy.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            AddTap(LabelNameFantasy, TapGestureRecognizerCompany_Tapped);
            stackCompany.Children.Add(LabelNameFantasy);

            LabelPlan = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "  Mudar plano  ",
                VerticalTextAlignment = TextAlignment.Center
            };
            LabelPlan.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            AddTap(LabelPlan, TapGestureRecognizerPlansSignature_Tapped);

            var framePlan = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 15,
                HasShadow = false,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 120,
                Content = LabelPlan
            };
            framePlan.SetDynamicResource(BackgroundColorProperty, "LabelWarning");
            stackCompany.Children.Add(framePlan);

            gridCompany.Children.Add(stackCompany);

            LabelSalesman = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(LabelSalesman, 1);
            Grid.SetColumn(LabelSalesman, 1);
            LabelSalesman.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            AddTap(LabelSalesman, TapGestureRecognizerApplicationUser_Tapped);
            gridCompany.Children.Add(LabelSalesman);

            StackLayoutContainer.Children.Add(gridCompany);

            /* Saldo e boletos */
            var stackContent = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var labelBalanceTitle = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Saldo para resgate"
            };
            labelBalanceTitle.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackContent.Children.Add(labelBalanceTitle);

            LabelBalanceBankSlip = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 36,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                LineBreakMode = LineBreakMode.NoWrap
            };
            LabelBalanceBankSlip.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            stackContent.Children.Add(LabelBalanceBankSlip);

            ImageLoadingBalance = new FFImageLoading.Forms.CachedImage
            {
                Margin = new Thickness(0, 20, 0, 0),
                CacheType = FFImageLoading.Cache.CacheType.All,
                HeightRequest = 12,
                Source = ImageSource.FromFile("loading"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stackContent.Children.Add(ImageLoadingBalance);

            LW = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(20, 0, 20, 0),
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None
            };

            var labelLastBankSlips = new Label
            {
                Margin = new Thickness(20, 20, 0, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Últimos boletos emitidos"
            };
            labelLastBankSlips.SetBinding(IsVisibleProperty, new Binding("IsVisible", source: LW));
            labelLastBankSlips.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackContent.Children.Add(labelLastBankSlips);

            LabelEmpty = new AbsoluteLayout
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var stackEmpty = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(stackEmpty, new Rectangle(0.5, -1.7, -1, 1));
            AbsoluteLayout.SetLayoutFlags(stackEmpty, AbsoluteLayoutFlags.PositionProportional);

            var labelEmptyIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            labelEmptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackEmpty.Children.Add(labelEmptyIcon);

            var labelEmptyText = new Label
            {
                Margin = new Thickness(45, 0, 45, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "Sem boletos gerados"
            };
            labelEmptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackEmpty.Children.Add(labelEmptyText);

            LabelEmpty.Children.Add(stackEmpty);
            stackContent.Children.Add(LabelEmpty);

            ImageLoading = new AbsoluteLayout
            {
                HeightRequest = 12,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 12
            };

            var stackLoading = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(stackLoading, new Rectangle(0.5, -9, -1, 1));
            AbsoluteLayout.SetLayoutFlags(stackLoading, AbsoluteLayoutFlags.PositionProportional);

            stackLoading.Children.Add(new FFImageLoading.Forms.CachedImage
            {
                HeightRequest = 10,
                Source = ImageSource.FromFile("loading")
            });

            var labelWait = new Label
            {
                Text = "Aguarde"
            };
            labelWait.SetDynamicResource(Label.TextColorProperty, "BackgroundColorResume");
            stackLoading.Children.Add(labelWait);

            ImageLoading.Children.Add(stackLoading);
            stackContent.Children.Add(ImageLoading);

            LW.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");
            var bankSlipTemplate = new DataTemplate();
            var bankSlipTemplateLoader = new BankSlipRowTemplate
            {
                parentValues = new object[] { bankSlipTemplate, LW, stackContent, StackLayoutContainer, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)bankSlipTemplate).LoadTemplate = bankSlipTemplateLoader.LoadDataTemplate;
            LW.ItemTemplate = bankSlipTemplate;
            stackContent.Children.Add(LW);

            StackLayoutContainer.Children.Add(stackContent);

            /* Novo boleto */
            var labelNewBankSlip = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Gerar novo boleto",
                VerticalOptions = LayoutOptions.Center
            };
            labelNewBankSlip.SetDynamicResource(Label.TextColorProperty, "LabelFrame");

            var frameNewBankSlip = new Frame
            {
                Margin = new Thickness(20, 0, 20, 0),
                Padding = new Thickness(8),
                CornerRadius = 15,
                HasShadow = false,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = labelNewBankSlip
            };
            frameNewBankSlip.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");
            AddTap(frameNewBankSlip, TapGestureRecognizerNewBankSlip_TappedAsync);
            StackLayoutContainer.Children.Add(frameNewBankSlip);

            /* Atalhos */
            var gridShortcuts = new Grid
            {
                Margin = new Thickness(0, 5, 0, 10),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var stackMyBankSlip = CreateShortcut("\uE86F", "Meus boletos");
            AddTap(stackMyBankSlip, TapGestureRecognizerMyBankSlip_TappedAsync);
            gridShortcuts.Children.Add(stackMyBankSlip);

            var stackBalance = CreateShortcut("\uF1B6", "Saldo resgate");
            Grid.SetColumn(stackBalance, 1);
            AddTap(stackBalance, TapGestureRecognizerBalance_TappedAsync);
            gridShortcuts.Children.Add(stackBalance);

            var stackMenu = CreateShortcut("\uE5D3", "Mais");
            Grid.SetColumn(stackMenu, 2);
            AddTap(stackMenu, TapGestureRecognizerMenu_TappedAsync);
            gridShortcuts.Children.Add(stackMenu);

            StackLayoutContainer.Children.Add(gridShortcuts);

            Content = StackLayoutContainer;
        }

        /// <summary>
        /// Cria um atalho com ícone e descrição
        /// </summary>
        private static StackLayout CreateShortcut(string icon, string text)
        {
            // Zero spacing keeps the icon and its caption together.
            var stackShortcut = new StackLayout
            {
                Spacing = 0
            };

            var labelIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 28,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = icon
            };
            // The icon shows only when HasShortcuteAdministration is true in the inherited
            // BindingContext, and the caption stays visible either way.
            labelIcon.SetBinding(IsVisibleProperty, "HasShortcuteAdministration");
            labelIcon.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            // The width also comes from the inherited BindingContext, not from this shortcut.
            labelIcon.SetBinding(WidthRequestProperty, "WidthRequest");
            stackShortcut.Children.Add(labelIcon);

            var labelText = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = text
            };
            labelText.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            stackShortcut.Children.Add(labelText);

            // Callers attach the tap to this whole stack, so touching either the icon or the
            // caption triggers it.
            return stackShortcut;
        }

        #endregion
        #region gestures callback

        /// <summary>
        /// Converte o símbolo para numero romano
        /// </summary>
        /// <param name="number">R$ (Reais) ou US$ (Dólar), ou € (Euro)</param>
        /// <returns>Número em algarismo romano</returns>
        private int Romanize(string number)
        {
            // Returns 10, 11 or 12. Any other symbol, null included, falls back to 10, the same as
            // R$.
            switch (number)
            {
                case "R$":
                    return 10;
                case "US$":
                    return 11;
                case "€":
                    return 12;
                default:
                    return 10;
            }
        }

        #endregion
    }
}
