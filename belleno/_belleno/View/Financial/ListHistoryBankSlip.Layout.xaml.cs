/*
 * Builds the bank slip history page in code, with a floating add button.
 */
namespace _belleno.View.Financial {
    using FFImageLoading.Forms;
    using Xamarin.Forms;

    public partial class ListHistoryBankSlip : _belleno.Common.ViewBase {

        /// <summary>
        /// The header, empty state, list and footer start hidden; the fields set at the end expose
        /// them.
        /// </summary>
        private void InitializeComponent() {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");

            var relativeLayout = new RelativeLayout {
                Margin = new Thickness(10)
            };

            var contentView = new ContentView();
            RelativeLayout.SetHeightConstraint(contentView, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(contentView, Constraint.RelativeToParent(parent => parent.Width));

            var stackLayout = new StackLayout();

            var stackLayoutTaskButton = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };
            CompressedLayout.SetIsHeadless(stackLayoutTaskButton, true);

            var labelHistory = new Label {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Boletos",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            labelHistory.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            stackLayoutTaskButton.Children.Add(labelHistory);

            var labelFilter = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE8B6"
            };
            labelFilter.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var tapGestureRecognizerFilter = new TapGestureRecognizer();
            tapGestureRecognizerFilter.Tapped += TapGestureRecognizerFilter_Tapped;
            labelFilter.GestureRecognizers.Add(tapGestureRecognizerFilter);
            stackLayoutTaskButton.Children.Add(labelFilter);

            var labelClose = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            labelClose.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var tapGestureRecognizerClose = new TapGestureRecognizer();
            tapGestureRecognizerClose.Tapped += Back_Clicked;
            labelClose.GestureRecognizers.Add(tapGestureRecognizerClose);
            stackLayoutTaskButton.Children.Add(labelClose);

            stackLayout.Children.Add(stackLayoutTaskButton);

            var stackLayoutHeader = new StackLayout {
                IsVisible = false
            };

            var labelTotal = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 12
            };
            labelTotal.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackLayoutHeader.Children.Add(labelTotal);

            stackLayout.Children.Add(stackLayoutHeader);

            var stackLayoutEmpty = new StackLayout {
                IsVisible = false,
                Spacing = 25,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var labelEmptyIcon = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            labelEmptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackLayoutEmpty.Children.Add(labelEmptyIcon);

            var labelEmptyText = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            labelEmptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            stackLayoutEmpty.Children.Add(labelEmptyText);

            stackLayout.Children.Add(stackLayoutEmpty);

            var imageLoading = new CachedImage {
                CacheType = FFImageLoading.Cache.CacheType.All,
                HeightRequest = 12,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("loading"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 12
            };
            stackLayout.Children.Add(imageLoading);

            var listView = new ListView(ListViewCachingStrategy.RecycleElement) {
                HasUnevenRows = true,
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None
            };
            listView.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
            listView.ItemAppearing += LW_ItemAppearing;

            var itemTemplateLoader = new BankSlipRowTemplate();
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, listView, stackLayout, contentView, relativeLayout, this };
            itemTemplateLoader.root = this;
            listView.ItemTemplate = itemTemplate;
            stackLayout.Children.Add(listView);

            var stackLayoutFooter = new StackLayout {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End
            };

            var spanRegisteredBullet = new Span { Text = "•" };
            spanRegisteredBullet.SetDynamicResource(Span.TextColorProperty, "LabelHeaderFlow");
            var spanRegistered = new Span { Text = " Registrado" };
            spanRegistered.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            var formattedRegistered = new FormattedString();
            formattedRegistered.Spans.Add(spanRegisteredBullet);
            formattedRegistered.Spans.Add(spanRegistered);
            var labelRegistered = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                FormattedText = formattedRegistered
            };
            stackLayoutFooter.Children.Add(labelRegistered);

            var spanWaitingBullet = new Span { Text = "•" };
            spanWaitingBullet.SetDynamicResource(Span.TextColorProperty, "LabelWarning");
            var spanWaiting = new Span { Text = " Aguardando pagamento" };
            spanWaiting.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            var formattedWaiting = new FormattedString();
            formattedWaiting.Spans.Add(spanWaitingBullet);
            formattedWaiting.Spans.Add(spanWaiting);
            var labelWaiting = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                FormattedText = formattedWaiting
            };
            stackLayoutFooter.Children.Add(labelWaiting);

            var spanNotRegisteredBullet = new Span { Text = "•" };
            spanNotRegisteredBullet.SetDynamicResource(Span.TextColorProperty, "LabelRed");
            var spanNotRegistered = new Span { Text = " Não registrado / erro" };
            spanNotRegistered.SetDynamicResource(Span.TextColorProperty, "LabelGray");
            var formattedNotRegistered = new FormattedString();
            formattedNotRegistered.Spans.Add(spanNotRegisteredBullet);
            formattedNotRegistered.Spans.Add(spanNotRegistered);
            var labelNotRegistered = new Label {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                FormattedText = formattedNotRegistered
            };
            stackLayoutFooter.Children.Add(labelNotRegistered);

            stackLayout.Children.Add(stackLayoutFooter);

            contentView.Content = stackLayout;
            ((System.Collections.Generic.ICollection<View>)relativeLayout.Children).Add(contentView);

            var frameNew = new Frame {
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                WidthRequest = 40
            };
            frameNew.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelHeaderFlow");
            RelativeLayout.SetXConstraint(frameNew, Constraint.RelativeToParent(parent => parent.Width - 55));
            RelativeLayout.SetYConstraint(frameNew, Constraint.RelativeToParent(parent => parent.Height - 55));
            var tapGestureRecognizerNew = new TapGestureRecognizer();
            tapGestureRecognizerNew.Tapped += TapGestureRecognizernewLoose_Tapped;
            frameNew.GestureRecognizers.Add(tapGestureRecognizerNew);
            frameNew.Clip = new Xamarin.Forms.Shapes.EllipseGeometry {
                Center = new Point(20, 20),
                RadiusX = 20,
                RadiusY = 20
            };

            var labelNew = new Label {
                FontFamily = "MaterialIconsRegular",
                FontSize = 28,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE145",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            frameNew.Content = labelNew;
            ((System.Collections.Generic.ICollection<View>)relativeLayout.Children).Add(frameNew);

            StackLayoutHeader = stackLayoutHeader;
            LabelTotal = labelTotal;
            LabelEmpty = stackLayoutEmpty;
            ImageLoading = imageLoading;
            LW = listView;
            StackLayoutFooter = stackLayoutFooter;
            ImageNew = frameNew;

            Content = relativeLayout;
        }
    }
}
