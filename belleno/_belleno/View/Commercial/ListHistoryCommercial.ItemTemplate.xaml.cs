/*
 * Builds the visual card for one row of the commercial order history list. LoadDataTemplate
 * creates a fresh ViewCell holding a rounded Frame with a three-by-three Grid of labels. Order
 * data reaches the labels only through property-path bindings that resolve against the cell's
 * BindingContext, while most colors come from dynamic resource keys. Tapping the card calls the
 * owning page's LW_ItemTapped, so root is shared state that must be assigned before any cell is
 * built.
 */
namespace _belleno.View.Commercial
{
	using System;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class ListHistoryCommercial : global::_belleno.Common.ViewBase
	{
		private sealed partial class OrderRowTemplate
		{
			/// <summary>
			/// This is the owning page whose LW_ItemTapped every created cell subscribes to. It
			/// must be non-null when LoadDataTemplate runs, or subscribing the tap handler throws a
			/// NullReferenceException.
			/// </summary>
			internal ListHistoryCommercial root;

			/// <summary>
			/// Each call returns a brand-new cell with its own controls, so no label is shared
			/// between rows.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var __ViewCell1 = new ViewCell ();

				var __Frame1 = new Frame
				{
					Margin = new Thickness (0.0, 5.0, 0.0, 5.0),
					Padding = new Thickness (5.0),
					CornerRadius = 10f,
					HasShadow = false
				};
				// A dynamic resource keeps the background tied to the key rather than a fixed
				// color, so changing that resource recolors cells that already exist.
				__Frame1.SetDynamicResource (VisualElement.BackgroundColorProperty, "BackgroundColorResumeDashLight");

				var __TapGestureRecognizer1 = new TapGestureRecognizer ();
				// The recognizer sits on the frame, so a tap anywhere on the card, labels
				// included, reaches the page's handler.
				__TapGestureRecognizer1.Tapped += root.LW_ItemTapped;
				__Frame1.GestureRecognizers.Add (__TapGestureRecognizer1);

				var __Grid1 = new Grid
				{
					Margin = new Thickness (0.0, 5.0, 0.0, 5.0)
				};
				// The first column takes whatever width is left after the two fixed 70-unit
				// columns and the grid's spacing, so only the order and client text shrinks on
				// narrow screens.
				__Grid1.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				__Grid1.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (70) });
				__Grid1.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (70) });
				__Grid1.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
				// Rows 1 and 2 are fixed at 25 and 15 units, and row 0 absorbs the rest of the
				// height.
				__Grid1.RowDefinitions.Add (new RowDefinition { Height = new GridLength (25) });
				__Grid1.RowDefinitions.Add (new RowDefinition { Height = new GridLength (15) });

				// Order number and client
				var __Label1 = new Label
				{
					FontFamily = "Oxygen-Regular",
					FontSize = 14,
					LineBreakMode = LineBreakMode.WordWrap,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				__Label1.SetDynamicResource (Label.TextColorProperty, "LabelTextColorDefault");
				var __FormattedString1 = new FormattedString ();
				var __Span1 = new Span { Text = "• " };
				__Span1.SetDynamicResource (Span.TextColorProperty, "LabelColorSystem");
				__FormattedString1.Spans.Add (__Span1);
				var __Span2 = new Span { Text = "Nº " };
				__FormattedString1.Spans.Add (__Span2);
				var __Span3 = new Span ();
				__Span3.SetBinding (Span.TextProperty, "Number");
				__FormattedString1.Spans.Add (__Span3);
				var __Span4 = new Span { Text = " " };
				__FormattedString1.Spans.Add (__Span4);
				var __Span5 = new Span ();
				__Span5.SetBinding (Span.TextProperty, "Client.Name");
				__FormattedString1.Spans.Add (__Span5);
				__Label1.FormattedText = __FormattedString1;
				// No row or column is set here, so the attached defaults place this label at row
				// 0, column 0.
				__Grid1.Children.Add (__Label1);

				// Column headers
				var __Label2 = new Label
				{
					Margin = new Thickness (0.0, 5.0, 0.0, 0.0),
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					Text = "R$",
					VerticalOptions = LayoutOptions.StartAndExpand
				};
				// Both headers share row 0 with the order label and are start-aligned, so they sit
				// at the top of their 70-unit columns.
				Grid.SetColumn (__Label2, 1);
				__Label2.SetDynamicResource (Label.TextColorProperty, "LabelGray");
				__Grid1.Children.Add (__Label2);

				var __Label3 = new Label
				{
					Margin = new Thickness (0.0, 5.0, 0.0, 0.0),
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					Text = "Tipo",
					VerticalOptions = LayoutOptions.StartAndExpand
				};
				Grid.SetColumn (__Label3, 2);
				__Label3.SetDynamicResource (Label.TextColorProperty, "LabelGray");
				__Grid1.Children.Add (__Label3);

				// Total price
				var __Label4 = new Label
				{
					FontFamily = "Oswald-Regular",
					FontSize = 14,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap
				};
				Grid.SetRow (__Label4, 1);
				// Spanning rows 1 and 2 gives the value 25 + 15 units plus row spacing, vertically
				// centred beside the details and date lines.
				Grid.SetRowSpan (__Label4, 2);
				Grid.SetColumn (__Label4, 1);
				__Label4.SetBinding (Label.TextProperty, "PriceTotalDetail");
				__Label4.SetDynamicResource (Label.TextColorProperty, "LabelHeaderFlow");
				__Grid1.Children.Add (__Label4);

				// Sale type
				var __Label5 = new Label
				{
					FontFamily = "Oswald-Regular",
					FontSize = 14,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.TailTruncation
				};
				Grid.SetRow (__Label5, 1);
				Grid.SetRowSpan (__Label5, 2);
				// TailTruncation shortens long sale type names to fit the 70-unit column, whereas
				// the price uses NoWrap.
				Grid.SetColumn (__Label5, 2);
				__Label5.SetBinding (Label.TextProperty, "TypeSale.Name");
				__Label5.SetDynamicResource (Label.TextColorProperty, "LabelHeaderFlow");
				__Grid1.Children.Add (__Label5);

				// Items, payment method and invoice status
				var __Label6 = new Label
				{
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetRow (__Label6, 1);
				var __FormattedString2 = new FormattedString ();
				var __Span6 = new Span ();
				__Span6.SetBinding (Span.TextProperty, "QuantityItens");
				__Span6.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				__FormattedString2.Spans.Add (__Span6);
				var __Span7 = new Span { Text = " ITENS | " };
				__Span7.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				__FormattedString2.Spans.Add (__Span7);
				var __Span8 = new Span ();
				__Span8.SetBinding (Span.TextProperty, "FormPayment.Name");
				// The color is bound to the item's ColorBankSlip property instead of a resource
				// key, so the payment name's color can differ per order.
				__Span8.SetBinding (Span.TextColorProperty, "ColorBankSlip");
				__FormattedString2.Spans.Add (__Span8);
				var __Span9 = new Span { Text = " | " };
				__Span9.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				__FormattedString2.Spans.Add (__Span9);
				var __Span10 = new Span ();
				__Span10.SetBinding (Span.TextProperty, "FiscalInvoiceStatusDetail");
				// The invoice status takes both its text and its color from the item, the same way
				// as the payment span.
				__Span10.SetBinding (Span.TextColorProperty, "ColorFiscalInvoiceStatusDetail");
				__FormattedString2.Spans.Add (__Span10);
				__Label6.FormattedText = __FormattedString2;
				__Grid1.Children.Add (__Label6);

				// Date and salesman
				var __Label7 = new Label
				{
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start
				};
				Grid.SetRow (__Label7, 2);
				// The span of three columns lets the date and salesman line use the full width, so
				// it shares row 2 with the price and type labels that also cover that row.
				Grid.SetColumnSpan (__Label7, 3);
				var __FormattedString3 = new FormattedString ();
				var __Span11 = new Span ();
				__Span11.SetBinding (Span.TextProperty, "CreatedAtDetail");
				__Span11.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				__FormattedString3.Spans.Add (__Span11);
				var __Span12 = new Span { Text = " | " };
				__Span12.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				__FormattedString3.Spans.Add (__Span12);
				var __Span13 = new Span { Text = "VEND.: " };
				__Span13.SetDynamicResource (Span.TextColorProperty, "LabelGray");
				__FormattedString3.Spans.Add (__Span13);
				var __Span14 = new Span ();
				__Span14.SetBinding (Span.TextProperty, "Salesman");
				__Span14.SetDynamicResource (Span.TextColorProperty, "LabelHeaderFlow");
				__FormattedString3.Spans.Add (__Span14);
				__Label7.FormattedText = __FormattedString3;
				__Grid1.Children.Add (__Label7);

				__Frame1.Content = __Grid1;
				__ViewCell1.View = __Frame1;
				// The list assigns the item as this cell's BindingContext, and that is when every
				// path binding above resolves to the order's values.
				return __ViewCell1;
			}
		}
	}
}
