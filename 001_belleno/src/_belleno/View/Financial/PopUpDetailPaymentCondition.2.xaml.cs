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
        /// <summary>
        /// Condition being edited. The pickers write straight into this object, so the changes live
        /// on it until it is saved.
        /// </summary>
        private PaymentCondition OPaymentCondition;

        /// <summary>
        /// Passing null leaves the form empty and skips filling it in.
        /// </summary>
        public PopUpDetailPaymentCondition (PaymentCondition OPaymentCondition = null)
		{
            this.OPaymentCondition = OPaymentCondition;

            // Must run before _02_MountScreenData, because that method writes into controls that
            // are only created here.
            InitializeComponent();

            _09_ConfigureGesture();

            _02_MountScreenData();
        }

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
                        EntrySystemPlaceHolder.Text = OutInt.ToString();
                        EntrySystemPlaceHolder.CursorPosition = OutInt.ToString().Length;
                    }

                    EntrySystemPlaceHolder.Text = OutInt.ToString().Replace('.', '¨');
                    break;
            }
        }

        private void TapGestureRecognizerSelectInstallments_Tapped(object sender, EventArgs e)
        {
            // Hides the current value while the picker is open.
            LabelSelectInstallments.TextColor = Color.Transparent;

            int Index;
            string Result = string.Empty;
            string PickTitle = "Parcelas";

            List<string> Lst = new List<string>();

            // The choices are "1" to "4", with "Demais parcelas" as a fifth entry.
            for (var i = 1; i <= 4; i++)
            {
                Lst.Add(i.ToString());
            }
            Lst.Add("Demais parcelas");
            Result = AuxiliaryFunctions.GetHelperPopUp.GetSelectPopUpPicker(null, Lst, PickTitle);

            // IndexOf returns -1 when the picker gives back nothing from the list, such as on
            // cancel. That case falls back to the first choice.
            Index = Lst.IndexOf(Result);
            if (Index < 0)
                Index = 0;

            // Stored 1-based, so 1 to 4 are the counts shown and 5 is "Demais parcelas".
            OPaymentCondition.IndexSelectIntallments = Index + 1;

            // Cases 1 to 5 match the list positions above. The label shows the matching
            // TypeIntallmentsN text.
            switch (OPaymentCondition.IndexSelectIntallments)
            {
                case 1:
                    LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments1;
                    break;
                case 2:
                    LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments2;
                    break;
                case 3:
                    LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments3;
                    break;
                case 4:
                    LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments4;
                    break;
                case 5:
                    LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments5;
                    break;
                default:
                    LabelSelectInstallments.Text = string.Empty;
                    LabelSelectInstallments.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["LabelGray"];
                    break;
            }
        }

        private void TapGestureRecognizerSelectTypeCondiction_Tapped(object sender, EventArgs e)
        {
            // Hides the current value while the picker is open.
            LabelSelectTypePaymentCondiction.TextColor = Color.Transparent;

            int Index;
            string Result = string.Empty;
            string PickTitle = "" as string;

            List<string> Lst = new List<string>();
            Lst.Add("À vista");
            Lst.Add("À prazo");
            Result = AuxiliaryFunctions.GetHelperPopUp.GetSelectPopUpPicker(null, Lst, PickTitle);

            // A cancelled or unknown pick gives -1, which is treated as the first entry, "À
            // vista".
            Index = Lst.IndexOf(Result);
            if (Index < 0)
                Index = 0;

            // List position 0 maps to type 1 ("À vista") and position 1 maps to type 2 ("À
            // prazo").
            if (Index == 0)
                OPaymentCondition.TypePaymentCondition = 1;
            else
                OPaymentCondition.TypePaymentCondition = 2;

            switch (OPaymentCondition.TypePaymentCondition)
            {
                case 1:
                    LabelSelectTypePaymentCondiction.Text = "À vista";
                    break;
                case 2:
                    LabelSelectTypePaymentCondiction.Text = "À prazo";
                    break;
                default:
                    LabelSelectTypePaymentCondiction.Text = string.Empty;
                    LabelSelectTypePaymentCondiction.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["LabelGray"];
                    break;
            }

            // Only the A_Prazo type shows the installment selector.
            if (OPaymentCondition.TypePaymentCondition == (int)PaymentCondition.EnumTypePaymentCondition.A_Prazo)
            {
                StackLayoutInstallments.IsVisible = true;
            }
            else
            {
                // Any other type clears every installment field. This keeps an earlier instalment
                // choice from staying on a cash condition.
                OPaymentCondition.IsInstallments = false;
                OPaymentCondition.IndexSelectIntallments = 0;
                OPaymentCondition.TypeIntallments1 = string.Empty;
                OPaymentCondition.TypeIntallments2 = string.Empty;
                OPaymentCondition.TypeIntallments3 = string.Empty;
                OPaymentCondition.TypeIntallments4 = string.Empty;
                OPaymentCondition.TypeIntallments5 = string.Empty;

                StackLayoutInstallments.IsVisible = false;
            }           
        }

        private void _09_ConfigureGesture()
        {

        }

        public object _02_MountScreenData()
        {
            if (OPaymentCondition != null)
            {
                CheckBoxActives.IsChecked = OPaymentCondition.Active;
                EntrySystemPlaceHolder.Text = OPaymentCondition.Name;

                // Types other than 1 and 2 leave the label as it is.
                switch (OPaymentCondition.TypePaymentCondition)
                {
                    case 1:
                        LabelSelectTypePaymentCondiction.Text = "À vista";
                        break;
                    case 2:
                        LabelSelectTypePaymentCondiction.Text = "À prazo";
                        break;
                    default:
                        break;
                }

                // Installment text is filled in only for A_Prazo. IndexSelectIntallments outside 1
                // to 5 leaves the label as it is.
                if (OPaymentCondition.TypePaymentCondition == (int)PaymentCondition.EnumTypePaymentCondition.A_Prazo)
                {
                    switch (OPaymentCondition.IndexSelectIntallments)
                    {
                        case 1:
                            LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments1;
                            break;
                        case 2:
                            LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments2;
                            break;
                        case 3:
                            LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments3;
                            break;
                        case 4:
                            LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments4;
                            break;
                        case 5:
                            LabelSelectInstallments.Text = OPaymentCondition.TypeIntallments5;
                            break;
                        default:
                            break;
                    }
                    
                }

                StackLayoutInstallments.IsVisible = true;
            }

            return false;
        }

        private void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            // The loading image doubles as a busy flag. Taps made while a save is running are
            // ignored.
            if (!ImageLoading.IsVisible)
            {
                PopUInformation(true);

                // The save runs on a worker thread so the popup stays responsive. The task is not
                // awaited, so this handler returns at once.
                var TaskAux = Task.Run(() =>
                {
                    LoadRequestSavePaymentConditionPopUPAsync();
                });
            }                
        }
    }
}
