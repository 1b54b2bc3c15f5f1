/*
 * Builds the payment-condition popup in code: a dimmed overlay holding a scrollable card with an
 * active checkbox, a name entry, type and installment selectors, an interval-days entry with help
 * text, and a save button. Fields bind by path to the BindingContext. The same BindingContext
 * shows or hides the installments and interval-days sections and enables the save frame.
 */
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    public partial class PopUpDetailPaymentCondition : ViewBasePopUp
	{
        StackLayout StacklayoutPopUp;
        CheckBox CheckBoxActives;
        Label LabelSelectTypePaymentCondiction;
        StackLayout StackLayoutInstallments;
        Label LabelSelectInstallments;
        StackLayout StackLayoutIntervalDays;
        /// <summary>
        /// Interval-days entry. _08_ConfigureRegraEntry reads its text and writes the cleaned value
        /// back.
        /// </summary>
        EntrySystem EntrySystemPlaceHolder;
        Frame FrameIntervalDays;
        Label LabelSave;
        FFImageLoading.Forms.CachedImage ImageLoading;

        private void InitializeComponent()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 209);

            StacklayoutPopUp = new StackLayout
            {
                Margin = new Thickness(15),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var FramePopUp = new Frame { CornerRadius = 8 };
            FramePopUp.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResume");

            var StackLayoutFrame = new StackLayout();

            // Header
            var StackLayoutHeader = new StackLayout { Orientation = StackOrientation.Horizontal };

            var LabelTitle = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Condição de pagamento"
            };
            LabelTitle.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            StackLayoutHeader.Children.Add(LabelTitle);

            var LabelClose = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            LabelClose.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var TapGestureRecognizerClose = new TapGestureRecognizer();
            TapGestureRecognizerClose.Tapped += Back_Clicked;
            LabelClose.GestureRecognizers.Add(TapGestureRecognizerClose);
            StackLayoutHeader.Children.Add(LabelClose);

            StackLayoutFrame.Children.Add(StackLayoutHeader);

            var ScrollViewContent = new ScrollView();
            var StackLayoutContent = new StackLayout();

            // Active
            var StackLayoutActive = new StackLayout { Orientation = StackOrientation.Horizontal };

            CheckBoxActives = new CheckBox { Margin = new Thickness(-5, 0) };
            CheckBoxActives.SetBinding(CheckBox.IsCheckedProperty, "Active");
            CheckBoxActives.SetDynamicResource(CheckBox.ColorProperty, "LabelColorSystem");
            StackLayoutActive.Children.Add(CheckBoxActives);

            var LabelActive = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                Text = "Ativo"
            };
            LabelActive.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            StackLayoutActive.Children.Add(LabelActive);

            StackLayoutContent.Children.Add(StackLayoutActive);

            // Name
            var LabelName = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Condição de pagamento"
            };
            LabelName.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            StackLayoutContent.Children.Add(LabelName);

            var EntryName = new EntrySystem
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                Placeholder = "nome da condição de pagamento"
            };
            EntryName.SetDynamicResource(Entry.PlaceholderColorProperty, "LabelPlaceHolder");
            EntryName.SetBinding(Entry.TextProperty, "Name");
            EntryName.SetDynamicResource(Entry.TextColorProperty, "LabelTextColorDefault");
            StackLayoutContent.Children.Add(EntryName);

            // Type of condition
            var LabelTypeCondition = new Label
            {
                Margin = new Thickness(0, 0, 0, 5),
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Tipo de condição"
            };
            LabelTypeCondition.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            StackLayoutContent.Children.Add(LabelTypeCondition);

            var StackLayoutTypeCondition = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            var TapGestureRecognizerSelectTypeCondiction = new TapGestureRecognizer();
            TapGestureRecognizerSelectTypeCondiction.Tapped += TapGestureRecognizerSelectTypeCondiction_Tapped;
            StackLayoutTypeCondition.GestureRecognizers.Add(TapGestureRecognizerSelectTypeCondiction);

            var StackLayoutTypeConditionSelect = new StackLayout { Orientation = StackOrientation.Horizontal };

            LabelSelectTypePaymentCondiction = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            LabelSelectTypePaymentCondiction.SetBinding(Label.TextProperty, "TypePaymentConditionDescription");
            LabelSelectTypePaymentCondiction.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            StackLayoutTypeConditionSelect.Children.Add(LabelSelectTypePaymentCondiction);

            var LabelTypeConditionArrow = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = "\uE5C5"
            };
            LabelTypeConditionArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            StackLayoutTypeConditionSelect.Children.Add(LabelTypeConditionArrow);

            StackLayoutTypeCondition.Children.Add(StackLayoutTypeConditionSelect);

            var BoxViewTypeCondition = new BoxView { HeightRequest = 1, WidthRequest = 1 };
            BoxViewTypeCondition.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");
            StackLayoutTypeCondition.Children.Add(BoxViewTypeCondition);

            StackLayoutContent.Children.Add(StackLayoutTypeCondition);

            // Installments
            StackLayoutInstallments = new StackLayout();
            StackLayoutInstallments.SetBinding(VisualElement.IsVisibleProperty, "IsInstallments");

            var LabelInstallments = new Label
            {
                Margin = new Thickness(0, 0, 0, 5),
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Parcelas"
            };
            LabelInstallments.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            StackLayoutInstallments.Children.Add(LabelInstallments);

            var StackLayoutInstallmentsSelect = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            var TapGestureRecognizerSelectInstallments = new TapGestureRecognizer();
            TapGestureRecognizerSelectInstallments.Tapped += TapGestureRecognizerSelectInstallments_Tapped;
            StackLayoutInstallmentsSelect.GestureRecognizers.Add(TapGestureRecognizerSelectInstallments);

            var StackLayoutInstallmentsRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            LabelSelectInstallments = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            LabelSelectInstallments.SetBinding(Label.TextProperty, "TypePaymentConditionDetailInstallmens");
            LabelSelectInstallments.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            StackLayoutInstallmentsRow.Children.Add(LabelSelectInstallments);

            var LabelInstallmentsArrow = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 22,
                Text = "\uE5C5"
            };
            LabelInstallmentsArrow.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            StackLayoutInstallmentsRow.Children.Add(LabelInstallmentsArrow);

            StackLayoutInstallmentsSelect.Children.Add(StackLayoutInstallmentsRow);

            var BoxViewInstallments = new BoxView { HeightRequest = 1, WidthRequest = 1 };
            BoxViewInstallments.SetDynamicResource(BoxView.ColorProperty, "LabelColorSystem");
            StackLayoutInstallmentsSelect.Children.Add(BoxViewInstallments);

            StackLayoutInstallments.Children.Add(StackLayoutInstallmentsSelect);

            StackLayoutContent.Children.Add(StackLayoutInstallments);

            // Interval days
            StackLayoutIntervalDays = new StackLayout();
            StackLayoutIntervalDays.SetBinding(VisualElement.IsVisibleProperty, "IsIntervalDays");

            var LabelIntervalDays = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 10,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Qual o intervalo para pagamento"
            };
            LabelIntervalDays.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            StackLayoutIntervalDays.Children.Add(LabelIntervalDays);

            EntrySystemPlaceHolder = new EntrySystem
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                Placeholder = "Informe o intervalo de dias"
            };
            EntrySystemPlaceHolder.SetDynamicResource(Entry.PlaceholderColorProperty, "LabelPlaceHolder");
            EntrySystemPlaceHolder.SetBinding(Entry.TextProperty, "IntervalDays");
            EntrySystemPlaceHolder.SetDynamicResource(Entry.TextColorProperty, "LabelTextColorDefault");
            StackLayoutIntervalDays.Children.Add(EntrySystemPlaceHolder);

            FrameIntervalDays = new Frame { CornerRadius = 15 };
            FrameIntervalDays.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelWarning");

            var StackLayoutIntervalDaysInfo = new StackLayout { Orientation = StackOrientation.Horizontal };

            var LabelInfoIcon = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 20,
                Text = "\uE002",
                VerticalOptions = LayoutOptions.Center
            };
            LabelInfoIcon.SetDynamicResource(Label.TextColorProperty, "LabelWarning");
            StackLayoutIntervalDaysInfo.Children.Add(LabelInfoIcon);

            var StackLayoutIntervalDaysTexts = new StackLayout { Orientation = StackOrientation.Vertical };

            var LabelInfoSeparator = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "Para intervalo em dias, separe os dias por ponto Ex.: 7.14.21"
            };
            LabelInfoSeparator.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            StackLayoutIntervalDaysTexts.Children.Add(LabelInfoSeparator);

            var LabelInfoExample = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "Nesse tipo será gerados, boleto pra 7, 14 e 21 dias - contando da data de emissão do pedido"
            };
            LabelInfoExample.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            StackLayoutIntervalDaysTexts.Children.Add(LabelInfoExample);

            var LabelInfoDates = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 12,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "As datas podem ser alteradas na emissão dos boletos"
            };
            LabelInfoDates.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            StackLayoutIntervalDaysTexts.Children.Add(LabelInfoDates);

            StackLayoutIntervalDaysInfo.Children.Add(StackLayoutIntervalDaysTexts);
            FrameIntervalDays.Content = StackLayoutIntervalDaysInfo;
            StackLayoutIntervalDays.Children.Add(FrameIntervalDays);

            StackLayoutContent.Children.Add(StackLayoutIntervalDays);

            // Save
            var FrameSave = new Frame
            {
                Margin = new Thickness(0, 10, 0, 10),
                Padding = new Thickness(8),
                CornerRadius = 15,
                HasShadow = false,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            FrameSave.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelCurvedBackgroundColor");
            FrameSave.SetBinding(VisualElement.IsEnabledProperty, "ChangePermitted");
            var TapGestureRecognizerSave = new TapGestureRecognizer();
            TapGestureRecognizerSave.Tapped += TapGestureRecognizerSave_Tapped;
            FrameSave.GestureRecognizers.Add(TapGestureRecognizerSave);

            var StackLayoutSave = new StackLayout();

            LabelSave = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Salvar",
                VerticalOptions = LayoutOptions.Center
            };
            LabelSave.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            StackLayoutSave.Children.Add(LabelSave);

            ImageLoading = new FFImageLoading.Forms.CachedImage
            {
                HeightRequest = 12,
                IsVisible = false,
                Source = "loading_white",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 12
            };
            StackLayoutSave.Children.Add(ImageLoading);

            FrameSave.Content = StackLayoutSave;
            StackLayoutContent.Children.Add(FrameSave);

            ScrollViewContent.Content = StackLayoutContent;
            StackLayoutFrame.Children.Add(ScrollViewContent);

            FramePopUp.Content = StackLayoutFrame;
            StacklayoutPopUp.Children.Add(FramePopUp);

            Content = StacklayoutPopUp;
        }

        /// <summary>
        /// Turns the interval-days text into a whole number from 0 to 29 and writes it back into
        /// the entry.
        /// </summary>
        private void _08_ConfigureRegraEntry(int nIndice)
        {
            string TextCaptured = string.Empty;
            switch (nIndice)
            {
                case 1:
                    // Only index 1, the interval-days entry, is handled. Any other index leaves
                    // the text empty, which later becomes "0".
                    TextCaptured = EntrySystemPlaceHolder.Text.Replace('¨', '.');
                    break;
            }

            // Keeps the leading number plus at most two decimals and drops the rest. For example,
            // "12abc" becomes "12" and "7.14.21" becomes "7.14".
            TextCaptured = Regex.Match(TextCaptured, @"\d+(\.\d{0,2})?").Value;

            int OutInt = 0;
            switch (nIndice)
            {
                case 1:
                    // Empty input counts as valid, so OutInt stays 0 and the field shows "0".
                    if (int.TryParse(TextCaptured, out OutInt) || string.IsNullOrEmpty(TextCaptured))
                    {
                        TextCaptured = OutInt.ToString();
                        // The value is capped at 29. For example, "45" becomes "29".
                        if (int.Parse(TextCaptured) > 29)
                            TextCaptured = "29";

                        EntrySystemPlaceHolder.Text = TextCaptured;
                    }
                    else
                    {
                        // Reached when the match keeps decimals, as "7.14" does. The failed
                        // TryParse leaves OutInt at 0, so the entry resets to "0" with the cursor
                        // at its end.
                        EntrySystemPlaceHolder.Text = OutInt.ToString();
                        EntrySystemPlaceHolder.CursorPosition = OutInt.ToString().Length;
                    }

                    // Dots are shown as '¨'. This reverses the swap at the start, so each call
                    // turns them back into dots before matching.
                    EntrySystemPlaceHolder.Text = EntrySystemPlaceHolder.Text.Replace('.', '¨');
                    break;
            }
        }

        private void _09_ConfigureGesture()
        {

        }
    }
}
