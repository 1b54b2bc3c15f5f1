/*
 * Builds the expense page in code: a title bar with a close icon, a month switcher, a monthly
 * summary, an empty-state panel, a loading image, a list and an add button, several hidden at
 * first.
 */
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Service;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using System.Linq;
using Xamarin.Forms;


namespace _belleno.View.Financial
{
    public partial class ListExpense : ViewBase
    {
        StackLayout StackLayoutHeader;
        Label LabelMesPrev;
        Label LabelMesAtual;
        Label LabelMesNext;
        Frame FrameValueMonth;
        Label LabelValueMonth;
        Label LabelQuantityMonth;
        StackLayout LabelEmpty;
        global::FFImageLoading.Forms.CachedImage ImageLoading;
        ListView LW;
        Frame ImageNew;

        /// <summary>
        /// The add button is a 40-unit frame placed 55 units from the parent's right and bottom
        /// edges, and clipped to a circle of radius 20 centered at (20,20).
        /// </summary>
        private void InitializeComponent()
        {
            global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");

            var rootLayout = new RelativeLayout { Margin = new Thickness(10) };

            var contentView = new ContentView();
            RelativeLayout.SetHeightConstraint(contentView, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(contentView, Constraint.RelativeToParent(parent => parent.Width));

            var mainStack = new StackLayout();

            var titleStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var titleLabel = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Despesas"
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            titleStack.Children.Add(titleLabel);

            var closeLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            closeLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += Back_Clicked;
            closeLabel.GestureRecognizers.Add(closeTap);
            titleStack.Children.Add(closeLabel);
            mainStack.Children.Add(titleStack);

            StackLayoutHeader = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };

            var prevFrame = new FrameRendererCustom
            {
                Padding = new Thickness(8),
                CornerRadius = 12,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 55
            };
            prevFrame.SetDynamicResource(BackgroundColorProperty, "LabelColorSystem");
            var prevTap = new TapGestureRecognizer();
            prevTap.Tapped += TapGestureRecognizerPrev_Tapped;
            prevFrame.GestureRecognizers.Add(prevTap);

            var prevStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var prevIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 15,
                Text = "\uE314",
                VerticalOptions = LayoutOptions.Center
            };
            prevIcon.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            prevStack.Children.Add(prevIcon);

            LabelMesPrev = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 12,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center
            };
            LabelMesPrev.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            prevStack.Children.Add(LabelMesPrev);
            prevFrame.Content = prevStack;
            StackLayoutHeader.Children.Add(prevFrame);

            LabelMesAtual = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            LabelMesAtual.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            StackLayoutHeader.Children.Add(LabelMesAtual);

            var nextFrame = new FrameRendererCustom
            {
                Padding = new Thickness(8),
                CornerRadius = 12,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 55
            };
            nextFrame.SetDynamicResource(BackgroundColorProperty, "LabelColorSystem");
            var nextTap = new TapGestureRecognizer();
            nextTap.Tapped += TapGestureRecognizerNext_Tapped;
            nextFrame.GestureRecognizers.Add(nextTap);

            var nextStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal
            };
            LabelMesNext = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 12,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center
            };
            LabelMesNext.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            nextStack.Children.Add(LabelMesNext);

            var nextIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 15,
                Text = "\uE315",
                VerticalOptions = LayoutOptions.Center
            };
            nextIcon.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefaultInvert");
            nextStack.Children.Add(nextIcon);
            nextFrame.Content = nextStack;
            StackLayoutHeader.Children.Add(nextFrame);
            mainStack.Children.Add(StackLayoutHeader);

            FrameValueMonth = new Frame
            {
                Margin = new Thickness(0, 10, 10, 0),
                Padding = new Thickness(10),
                CornerRadius = 10,
                IsVisible = false
            };
            FrameValueMonth.SetDynamicResource(BackgroundColorProperty, "BackgroundColorResumeDash");
            FrameValueMonth.SetBinding(OpacityProperty, "HasToTransferOpacity");

            var summaryStack = new StackLayout { Spacing = 0 };

            var valueStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var valueCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Despesas do mês",
                VerticalOptions = LayoutOptions.Center
            };
            valueCaption.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            valueStack.Children.Add(valueCaption);

            LabelValueMonth = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                LineBreakMode = LineBreakMode.NoWrap
            };
            LabelValueMonth.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            valueStack.Children.Add(LabelValueMonth);
            summaryStack.Children.Add(valueStack);

            var quantityStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var quantityCaption = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Lançamentos",
                VerticalOptions = LayoutOptions.Center
            };
            quantityCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            quantityStack.Children.Add(quantityCaption);

            LabelQuantityMonth = new Label
            {
                FontFamily = "Oswald-Regular",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.End,
                LineBreakMode = LineBreakMode.NoWrap
            };
            LabelQuantityMonth.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            quantityStack.Children.Add(LabelQuantityMonth);
            summaryStack.Children.Add(quantityStack);
            FrameValueMonth.Content = summaryStack;
            mainStack.Children.Add(FrameValueMonth);

            LabelEmpty = new StackLayout
            {
                IsVisible = false,
                Spacing = 25,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var emptyIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE85A"
            };
            emptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelEmpty.Children.Add(emptyIcon);

            var emptyText = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Sem dados para exibir"
            };
            emptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            LabelEmpty.Children.Add(emptyText);
            mainStack.Children.Add(LabelEmpty);

            ImageLoading = new global::FFImageLoading.Forms.CachedImage
            {
                CacheType = global::FFImageLoading.Cache.CacheType.All,
                HeightRequest = 12,
                Source = "loading",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 12
            };
            mainStack.Children.Add(ImageLoading);

            LW = new ListView
            {
                HasUnevenRows = true,
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None
            };
            LW.SetDynamicResource(BackgroundColorProperty, "BackgroundColorDefault");
            LW.ItemAppearing += LW_ItemAppearing;

            var templateLoader = new ExpenseRowTemplate();
            var itemTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[] { itemTemplate, LW, mainStack, contentView, rootLayout, this };
            templateLoader.root = this;
            LW.ItemTemplate = itemTemplate;
            mainStack.Children.Add(LW);

            contentView.Content = mainStack;
            ((System.Collections.Generic.ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(contentView);

            ImageNew = new Frame
            {
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                IsVisible = false,
                WidthRequest = 40
            };
            ImageNew.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");
            RelativeLayout.SetXConstraint(ImageNew, Constraint.RelativeToParent(parent => parent.Width - 55));
            RelativeLayout.SetYConstraint(ImageNew, Constraint.RelativeToParent(parent => parent.Height - 55));
            var newExpenseTap = new TapGestureRecognizer();
            newExpenseTap.Tapped += TapGestureRecognizerNewExpense_Tapped;
            ImageNew.GestureRecognizers.Add(newExpenseTap);
            ImageNew.Clip = new global::Xamarin.Forms.Shapes.EllipseGeometry
            {
                Center = new Point(20, 20),
                RadiusX = 20,
                RadiusY = 20
            };

            var addIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 28,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uE145",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            ImageNew.Content = addIcon;
            ((System.Collections.Generic.ICollection<Xamarin.Forms.View>)rootLayout.Children).Add(ImageNew);

            Content = rootLayout;
        }

    }
}
