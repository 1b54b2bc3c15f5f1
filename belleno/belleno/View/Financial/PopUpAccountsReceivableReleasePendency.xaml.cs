/*
 * Shows a list of accounts-receivable installments in a `ViewBasePopUp`. The constructor copies
 * each incoming `ViewAccountsReceivableInstallments` into a new `AccountsReceivableInstallments`
 * and hands the list to `LW_Parcels`. `CreateParcelCell` builds a card in code for one
 * installment: a three-column, six-row grid of labels bound to that item's properties, with each
 * label made by `CreateParcelLabel`. Tapping a card runs `LW_ItemTapped`, which awaits
 * `CleanMemory`.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using belleno.Model;
using belleno.Common;
using Xamarin.Essentials;
using belleno.Class;

namespace belleno.View.Financial
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpAccountsReceivableReleasePendency : ViewBasePopUp
	{
		#region - - - - - - Construtores - - - - - -

		/// <summary>
		/// A null `pParcels` makes the `foreach` throw. An empty list leaves `LW_Parcels` with an
		/// empty source.
		/// </summary>
		public PopUpAccountsReceivableReleasePendency(List<ViewAccountsReceivableInstallments> pParcels)
		{
			// Runs before `LW_Parcels` is used at the end of the constructor, so the page elements
			// set up by the generated initialization exist by then.
			InitializeComponent();
			// Holds the copies in the same order as `pParcels`, one per input item.
			List<AccountsReceivableInstallments> listInstallments = new List<AccountsReceivableInstallments>();
			foreach (var installmentDetail in pParcels)
			{
				// Only these ten properties carry over. Any other property of the new object keeps
				// the value the parameterless initializer gives it.
				AccountsReceivableInstallments installment = new AccountsReceivableInstallments() {
					CollectionCodeDetail = installmentDetail.CollectionCodeDetail,
					DateScheduledReceivedDetail = installmentDetail.DateScheduledReceivedDetail,
					ValueDetail = installmentDetail.ValueDetail,
					ValueReceivedDetail= installmentDetail.ValueReceivedDetail,
					BalanceDetail= installmentDetail.BalanceDetail,
					BalanceDetailColor= installmentDetail.BalanceDetailColor,
					JustifyDetail= installmentDetail.JustifyDetail,
					SalesmanDetail= installmentDetail.SalesmanDetail,
					DateSaleDetail= installmentDetail.DateSaleDetail,
					NumberDocument = installmentDetail.NumberDocument
				};
				listInstallments.Add(installment);
			}
			// The source is the new list, not `pParcels`, so later changes to the caller's list do
			// not reach the view.
			LW_Parcels.ItemsSource = listInstallments;
		}

        #endregion


        #region - - - - - - Métodos - - - - - - 

        /// <summary>
        /// Each call builds a separate frame, grid, tap recognizer and label set, so no cell shares
        /// controls with another.
        /// </summary>
        private ViewCell CreateParcelCell()
        {
            Frame frame = new Frame()
            {
                Margin = new Thickness(0, 5, 0, 5),
                Padding = new Thickness(5),
                CornerRadius = 10,
                HasShadow = false
            };
            // Set as a dynamic resource so the background follows the resource value if it changes
            // while the cell is shown.
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");
            // The card's visibility follows the bound item's `IsVisible` property, so an item can
            // hide its own card.
            frame.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            // The tap recognizer sits on the whole frame, so tapping anywhere on the card raises
            // `LW_ItemTapped`.
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += LW_ItemTapped;
            frame.GestureRecognizers.Add(tapGesture);

            Grid grid = new Grid();
            // The three equal star columns give the "A receber", "recebido" and "pendente"
            // captions and their values a third of the width each.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            // The six auto-height rows, top to bottom: scheduled date, captions, amounts,
            // salesman, sale date, document number.
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            // With no row or column set, the label sits in row 0, column 0. The span makes it
            // cover all three columns.
            Label dateScheduledLabel = CreateParcelLabel("Oxygen-Bold", LineBreakMode.WordWrap);
            Grid.SetColumnSpan(dateScheduledLabel, 3);
            dateScheduledLabel.SetBinding(Label.TextProperty, "DateScheduledReceivedDetail");
            dateScheduledLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            grid.Children.Add(dateScheduledLabel);

            // The column is left at its default of 0, so only the row is set.
            Label toReceiveLabel = CreateParcelLabel("Oxygen-Regular", LineBreakMode.NoWrap);
            Grid.SetRow(toReceiveLabel, 1);
            toReceiveLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            toReceiveLabel.Text = "A receber";
            toReceiveLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            grid.Children.Add(toReceiveLabel);

            Label receivedLabel = CreateParcelLabel("Oxygen-Regular", LineBreakMode.NoWrap);
            Grid.SetRow(receivedLabel, 1);
            Grid.SetColumn(receivedLabel, 1);
            receivedLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            receivedLabel.Text = "recebido";
            receivedLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            grid.Children.Add(receivedLabel);

            // Unlike the other two captions, this one truncates at the tail instead of using
            // `NoWrap`.
            Label pendingLabel = CreateParcelLabel("Oxygen-Regular", LineBreakMode.TailTruncation);
            Grid.SetRow(pendingLabel, 1);
            Grid.SetColumn(pendingLabel, 2);
            pendingLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            pendingLabel.Text = "pendente";
            pendingLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            grid.Children.Add(pendingLabel);

            // The amounts in row 2 sit under the captions of row 1, column for column: value,
            // received, balance.
            Label valueLabel = CreateParcelLabel("Oswald-Regular", LineBreakMode.TailTruncation);
            Grid.SetRow(valueLabel, 2);
            valueLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            valueLabel.SetBinding(Label.TextProperty, "ValueDetail");
            valueLabel.SetDynamicResource(Label.TextColorProperty, "LabelWarning");
            grid.Children.Add(valueLabel);

            Label valueReceivedLabel = CreateParcelLabel("Oswald-Regular", LineBreakMode.TailTruncation);
            Grid.SetRow(valueReceivedLabel, 2);
            Grid.SetColumn(valueReceivedLabel, 1);
            valueReceivedLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            valueReceivedLabel.SetBinding(Label.TextProperty, "ValueReceivedDetail");
            valueReceivedLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
            grid.Children.Add(valueReceivedLabel);

            Label balanceLabel = CreateParcelLabel("Oswald-Regular", LineBreakMode.TailTruncation);
            Grid.SetRow(balanceLabel, 2);
            Grid.SetColumn(balanceLabel, 2);
            balanceLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            balanceLabel.SetBinding(Label.TextProperty, "BalanceDetail");
            // The balance colour is bound to the item rather than taken from a theme resource, so
            // each installment can give its balance its own colour.
            balanceLabel.SetBinding(Label.TextColorProperty, "BalanceDetailColor");
            grid.Children.Add(balanceLabel);

            Label salesmanLabel = CreateParcelLabel("Oxygen-Regular", LineBreakMode.TailTruncation);
            Grid.SetRow(salesmanLabel, 3);
            Grid.SetColumnSpan(salesmanLabel, 3);
            salesmanLabel.SetBinding(Label.TextProperty, "SalesmanDetail");
            salesmanLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            grid.Children.Add(salesmanLabel);

            Label dateSaleLabel = CreateParcelLabel("Oxygen-Regular", LineBreakMode.TailTruncation);
            Grid.SetRow(dateSaleLabel, 4);
            Grid.SetColumnSpan(dateSaleLabel, 3);
            dateSaleLabel.SetBinding(Label.TextProperty, "DateSaleDetail");
            dateSaleLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            grid.Children.Add(dateSaleLabel);

            Label documentLabel = CreateParcelLabel("Oxygen-Regular", LineBreakMode.TailTruncation);
            Grid.SetRow(documentLabel, 5);
            Grid.SetColumnSpan(documentLabel, 3);
            documentLabel.SetDynamicResource(Label.TextColorProperty, "LabelGray");
            // Combines a fixed "Nº " prefix with a span bound to `NumberDocument`. For example, a
            // `NumberDocument` of 1234 shows as "Nº 1234".
            FormattedString documentText = new FormattedString();
            documentText.Spans.Add(new Span() { Text = "Nº " });
            Span documentNumberSpan = new Span();
            documentNumberSpan.SetBinding(Span.TextProperty, "NumberDocument");
            documentText.Spans.Add(documentNumberSpan);
            documentLabel.FormattedText = documentText;
            grid.Children.Add(documentLabel);

            frame.Content = grid;
            // The frame is wrapped in a `ViewCell` so it can serve as a list row.
            return new ViewCell() { View = frame };
        }

        /// <summary>
        /// Shared factory for every label in the card. The font size is always 12, and only the
        /// font family and line breaking vary.
        /// </summary>
        private static Label CreateParcelLabel(string fontFamily, LineBreakMode lineBreakMode)
        {
            return new Label()
            {
                FontFamily = fontFamily,
                FontSize = 12,
                LineBreakMode = lineBreakMode
            };
        }

        /// <summary>
        /// `sender` and `e` are not read, so every tap makes the same call whichever card was
        /// tapped. As a `void` event handler it returns at the first `await`, and the tap raiser
        /// does not wait for `CleanMemory` to finish.
        /// </summary>
        public async void LW_ItemTapped(object sender, EventArgs e)
        {
            await CleanMemory();
        }

        #endregion
    }
}
