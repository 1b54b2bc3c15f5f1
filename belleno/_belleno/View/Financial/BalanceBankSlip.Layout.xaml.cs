/*
 * Builds the balance and transfer page in code: a header with a close tap, an empty state, a
 * loading image, and a hidden balance section bound to the binding context. The fields keep the
 * panels and list made here.
 */
using System;
using _belleno.Common;
using _belleno.Converters;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace _belleno.View.Financial
{
	public partial class BalanceBankSlip : ViewBase
	{
		StackLayout LabelSearchLWEmpty;
		CachedImage ImageLoading;
		StackLayout StackLayoutBalance;
		StackLayout LabelTransferWEmpty;
		ListView LW;
		StackLayout StackLayoutLegend;
		
		void InitializeComponent()
		{
			Resources = new ResourceDictionary();
			Resources.Add("invertBoolConverter", new InvertBoolConverter());
			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");

			var mainLayout = new StackLayout { Margin = new Thickness(10) };

			// Header
			var titleLabel = new Label
			{
				FontFamily = "Oxygen-Bold",
				FontSize = 22,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				LineBreakMode = LineBreakMode.NoWrap,
				Text = "Saldo e transferência"
			};
			titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

			var backLabel = new Label
			{
				FontFamily = "MaterialIconsRegular",
				FontSize = 30,
				Text = "\uE5CD"
			};
			backLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			var backTap = new TapGestureRecognizer();
			backTap.Tapped += Back_Clicked;
			backLabel.GestureRecognizers.Add(backTap);

			var header = new StackLayout { Orientation = StackOrientation.Horizontal };
			header.Children.Add(titleLabel);
			header.Children.Add(backLabel);
			mainLayout.Children.Add(header);

			// Empty state
			LabelSearchLWEmpty = new StackLayout
			{
				IsVisible = false,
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
			LabelSearchLWEmpty.Children.Add(emptyIcon);
			var emptyText = new Label
			{
				FontFamily = "Oxygen-Regular",
				FontSize = 16,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.NoWrap,
				Text = "Sem dados para exibir"
			};
			emptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			LabelSearchLWEmpty.Children.Add(emptyText);
			mainLayout.Children.Add(LabelSearchLWEmpty);

			ImageLoading = new CachedImage
			{
				CacheType = FFImageLoading.Cache.CacheType.All,
				HeightRequest = 12,
				Source = "loading",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 12
			};
			mainLayout.Children.Add(ImageLoading);

			StackLayoutBalance = new StackLayout { IsVisible = false };

			// Balance card
			var balanceFrame = new Frame
			{
				Margin = new Thickness(5, 5, 5, 0),
				Padding = new Thickness(5),
				CornerRadius = 10f
			};
			balanceFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");
			balanceFrame.SetBinding(VisualElement.OpacityProperty, "HasToTransferOpacity");

			var balanceRow = new StackLayout { Orientation = StackOrientation.Horizontal };

			var balanceIcon = new Label
			{
				FontFamily = "MaterialIconsRegular",
				FontSize = 45,
				Text = "\uEF63",
				VerticalOptions = LayoutOptions.Center
			};
			balanceIcon.SetDynamicResource(Label.TextColorProperty, "LabelColorSystem");
			balanceRow.Children.Add(balanceIcon);

			var balanceInfo = new StackLayout
			{
				Margin = new Thickness(15, 0),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 5
			};
			var balanceCaption = new Label
			{
				FontFamily = "Oxygen-Regular",
				FontSize = 12,
				HorizontalOptions = LayoutOptions.Center,
				Text = "Seu saldo atual a receber"
			};
			balanceCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			balanceInfo.Children.Add(balanceCaption);
			var balanceValue = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontFamily = "Oxygen-Bold",
				FontSize = 16,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			balanceValue.SetBinding(Label.TextProperty, "BankSlipToTransferDetail");
			balanceValue.SetDynamicResource(Label.TextColorProperty, "LabelButtonColorDefault");
			balanceInfo.Children.Add(balanceValue);
			var detailsLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontFamily = "Oxygen-Regular",
				FontSize = 14,
				Text = "Ver detalhes"
			};
			detailsLabel.SetBinding(VisualElement.IsEnabledProperty, "HasToTransfer");
			detailsLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			var detailsTap = new TapGestureRecognizer();
			detailsTap.Tapped += TapGestureRecognizerDetails_Tapped;
			detailsLabel.GestureRecognizers.Add(detailsTap);
			balanceInfo.Children.Add(detailsLabel);
			balanceRow.Children.Add(balanceInfo);

			var requestFrame = new Frame
			{
				Margin = new Thickness(10),
				Padding = new Thickness(5),
				CornerRadius = 10f,
				WidthRequest = 100
			};
			requestFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "LabelButtonColorDefault");
			requestFrame.SetBinding(VisualElement.IsEnabledProperty, "HasToTransfer");
			var requestTap = new TapGestureRecognizer();
			requestTap.Tapped += TapGestureRecognizerRequest_Tapped;
			requestFrame.GestureRecognizers.Add(requestTap);
			var requestLabel = new Label
			{
				FontFamily = "Oxygen-Bold",
				FontSize = 14,
				HorizontalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
				Text = "Resgatar",
				VerticalOptions = LayoutOptions.Center
			};
			requestLabel.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
			requestFrame.Content = requestLabel;
			balanceRow.Children.Add(requestFrame);

			balanceFrame.Content = balanceRow;
			StackLayoutBalance.Children.Add(balanceFrame);

			// Tax per request
			var taxLabel = new Label
			{
				Margin = new Thickness(15, 5, 0, 5),
				FontFamily = "Oxygen-Bold",
				FontSize = 12
			};
			taxLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			var taxText = new FormattedString();
			taxText.Spans.Add(new Span { Text = "Valor por resgate " });
			var taxValueSpan = new Span();
			taxValueSpan.SetBinding(Span.TextProperty, "TaxDetail");
			taxText.Spans.Add(taxValueSpan);
			taxLabel.FormattedText = taxText;
			StackLayoutBalance.Children.Add(taxLabel);

			var requestMessageLabel = new Label
			{
				Margin = new Thickness(15, 0, 15, 0),
				FontFamily = "Oxygen-Bold",
				FontSize = 12
			};
			requestMessageLabel.SetBinding(Label.TextProperty, "RequestBalanceBankSlipMessage");
			requestMessageLabel.SetDynamicResource(Label.TextColorProperty, "LabelWarning");
			StackLayoutBalance.Children.Add(requestMessageLabel);

			StackLayoutBalance.Children.Add(new BoxView
			{
				BackgroundColor = new Color(0.545098066329956, 0.5568627715110779, 0.5686274766921997, 0.26274511218070984),
				HeightRequest = 1
			});

			// Transfers paid
			var paidLayout = new StackLayout { Margin = new Thickness(10, 5, 0, 0) };
			var paidCaption = new Label
			{
				FontFamily = "Oxygen-Regular",
				FontSize = 14,
				Text = "Acumulado de trasferências realizadas"
			};
			paidCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			paidLayout.Children.Add(paidCaption);
			var paidValue = new Label
			{
				FontFamily = "Oxygen-Bold",
				FontSize = 16
			};
			paidValue.SetBinding(Label.TextProperty, "TransfersPaidDetail");
			paidValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			paidLayout.Children.Add(paidValue);
			StackLayoutBalance.Children.Add(paidLayout);

			// Transfers waiting
			var waitingLayout = new StackLayout { Margin = new Thickness(10) };
			var waitingCaption = new Label
			{
				FontFamily = "Oxygen-Regular",
				FontSize = 14,
				Text = "Transferência aguardando confirmação"
			};
			waitingCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			waitingLayout.Children.Add(waitingCaption);
			var waitingValue = new Label
			{
				FontFamily = "Oxygen-Bold",
				FontSize = 16
			};
			waitingValue.SetBinding(Label.TextProperty, "BankSlipToTransferWaintingDetail");
			waitingValue.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
			waitingLayout.Children.Add(waitingValue);
			StackLayoutBalance.Children.Add(waitingLayout);

			var lastTransfersLabel = new Label
			{
				Margin = new Thickness(10, 0),
				FontFamily = "Oswald-Regular",
				FontSize = 14,
				Text = "Ultimas transferências"
			};
			lastTransfersLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			StackLayoutBalance.Children.Add(lastTransfersLabel);

			// No transfers
			LabelTransferWEmpty = new StackLayout
			{
				Margin = new Thickness(0, 80, 0, 0),
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			var transferEmptyIcon = new Label
			{
				FontFamily = "MaterialIconsRegular",
				FontSize = 50,
				HorizontalOptions = LayoutOptions.Center,
				Text = "\uE85A"
			};
			transferEmptyIcon.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			LabelTransferWEmpty.Children.Add(transferEmptyIcon);
			var transferEmptyText = new Label
			{
				FontFamily = "Oxygen-Regular",
				FontSize = 16,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.NoWrap,
				Text = "Sem transferências realizadas"
			};
			transferEmptyText.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			LabelTransferWEmpty.Children.Add(transferEmptyText);
			StackLayoutBalance.Children.Add(LabelTransferWEmpty);

			// Transfer list
			LW = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				HasUnevenRows = true,
				IsPullToRefreshEnabled = true,
				IsVisible = false
			};
			LW.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
			LW.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");
			LW.ItemTapped += LW_ItemTapped;
			LW.ItemTemplate = new DataTemplate(new TransferRowTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate);
			StackLayoutBalance.Children.Add(LW);

			// Legend
			StackLayoutLegend = new StackLayout
			{
				IsVisible = false,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.End
			};
			StackLayoutLegend.Children.Add(CreateLegendLabel("LabelHeaderFlow", " Transferência realizada"));
			StackLayoutLegend.Children.Add(CreateLegendLabel("LabelWarning", " Aguardando confirmação"));
			StackLayoutLegend.Children.Add(CreateLegendLabel("LabelRed", " Erro / cancelada"));
			StackLayoutBalance.Children.Add(StackLayoutLegend);

			mainLayout.Children.Add(StackLayoutBalance);
			Content = mainLayout;
		}

		/// <summary>
		/// Makes one legend entry: a bullet coloured by the given resource key, then gray
		/// description text.
		/// </summary>
		static Label CreateLegendLabel(string bulletColorKey, string text)
		{
			var label = new Label
			{
				FontFamily = "Oxygen-Regular",
				FontSize = 10,
				LineBreakMode = LineBreakMode.NoWrap
			};
			var formatted = new FormattedString();
			var bullet = new Span { Text = "•" };
			bullet.SetDynamicResource(Span.TextColorProperty, bulletColorKey);
			formatted.Spans.Add(bullet);
			var description = new Span { Text = text };
			description.SetDynamicResource(Span.TextColorProperty, "LabelGray");
			formatted.Spans.Add(description);
			label.FormattedText = formatted;
			return label;
		}
	}
}
