/*
 * Builds one row of the profit margin report list as a ViewCell holding a five-column grid. The
 * first column stretches to show the client name above a detail line. The other four columns each
 * stack a fixed caption over a value bound to the row item, for order value, cost, profit and
 * percentage. Bindings resolve by property name against the cell's binding context. Colors come
 * from dynamic resources that follow the theme, except the cost value's fixed color and the profit
 * and percentage values, whose colors are bound.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno;
using _belleno.Common;

namespace _belleno.View.Commercial.Report
{
	public partial class ReportProfitMargin : ViewBase
	{
		private sealed class ProfitMarginCellTemplate
		{
			/// <summary>
			/// Builds a new ViewCell and view tree on each call and returns it as object, so cells
			/// never share views. The caller chooses how the result is used.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var cell = new ViewCell();

				var grid = new Grid
				{
					Margin = new Thickness(0, 5, 0, 5),
					RowSpacing = 0
				};
				// The star column takes whatever width the fixed columns leave. These take
				// 50+50+50+25 = 175 units, so a 375-wide row leaves 200 for the client column.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });

				// Client, date and payment method
				var clientStack = new StackLayout { Orientation = StackOrientation.Vertical };

				var clientLabel = new Label
				{
					FontFamily = "Oxygen-Regular",
					FontSize = 14,
					LineBreakMode = LineBreakMode.WordWrap
				};
				clientLabel.SetBinding(Label.TextProperty, "Client");
				clientLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
				// The label wraps by word, so a long client name makes the row taller instead of
				// being cut off.
				clientStack.Children.Add(clientLabel);

				var detailLabel = new Label
				{
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.End
				};
				Grid.SetRow(detailLabel, 1);

				// The spans render as one line in order: the created-at text, a literal " | "
				// separator, then the payment method, for example "date | method".
				var detailText = new FormattedString();

				// Each span sets its own color from the resource, so the whole line stays gray and
				// follows theme changes.
				var createdAtSpan = new Span();
				createdAtSpan.SetBinding(Span.TextProperty, "CreatedAtDetail");
				createdAtSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
				detailText.Spans.Add(createdAtSpan);

				var separatorSpan = new Span { Text = " | " };
				separatorSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
				detailText.Spans.Add(separatorSpan);

				var paymentSpan = new Span();
				paymentSpan.SetBinding(Span.TextProperty, "FormPayment");
				paymentSpan.SetDynamicResource(Span.TextColorProperty, "LabelGray");
				detailText.Spans.Add(paymentSpan);

				// The label uses TailTruncation, so when the line is too long the payment method
				// text is cut first.
				detailLabel.FormattedText = detailText;
				clientStack.Children.Add(detailLabel);
				// No column is set for this stack, so it takes the default column 0 and row 0.
				grid.Children.Add(clientStack);

				// Order value
				var orderStack = new StackLayout { Orientation = StackOrientation.Vertical };
				Grid.SetColumn(orderStack, 1);

				var orderCaption = new Label
				{
					FontFamily = "Oswald-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					Text = "Pedido"
				};
				orderCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
				orderStack.Children.Add(orderCaption);

				var orderValue = new Label
				{
					FontFamily = "Oxygen-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap
				};
				orderValue.SetBinding(Label.TextProperty, "ValueFinalSaleDetail");
				orderValue.SetDynamicResource(Label.TextColorProperty, "LabelGray");
				orderStack.Children.Add(orderValue);
				// The value label uses NoWrap in a 50-unit column, so a long formatted value is
				// clipped instead of wrapping onto a second line.
				grid.Children.Add(orderStack);

				// Cost
				var costStack = new StackLayout { Orientation = StackOrientation.Vertical };
				Grid.SetColumn(costStack, 2);

				var costCaption = new Label
				{
					FontFamily = "Oswald-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					Text = "Custo"
				};
				costCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
				costStack.Children.Add(costCaption);

				var costValue = new Label
				{
					FontFamily = "Oswald-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap
				};
				costValue.SetBinding(Label.TextProperty, "CostDetail");
				// This is a fixed RGB color rather than a dynamic resource, so the cost value
				// keeps the same color in every theme.
				costValue.TextColor = Color.FromRgb(255, 55, 48);
				costStack.Children.Add(costValue);
				grid.Children.Add(costStack);

				// Profit
				var profitStack = new StackLayout { Orientation = StackOrientation.Vertical };
				Grid.SetColumn(profitStack, 3);

				var profitCaption = new Label
				{
					FontFamily = "Oswald-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					Text = "Lucro"
				};
				profitCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
				profitStack.Children.Add(profitCaption);

				var profitValue = new Label
				{
					FontFamily = "Oswald-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap
				};
				profitValue.SetBinding(Label.TextProperty, "ProfitMarginValueDetail");
				// The color is bound to the item's ColorProfit property, so the item must supply a
				// Color, either directly or through a converter. The percentage value below binds
				// the same property, so profit and percentage always share one color.
				profitValue.SetBinding(Label.TextColorProperty, "ColorProfit");
				profitStack.Children.Add(profitValue);
				grid.Children.Add(profitStack);

				// Margin percentage
				var percentageStack = new StackLayout { Orientation = StackOrientation.Vertical };
				// Column 4 is only 25 units wide, half the size of the other value columns, so the
				// caption and value must stay very short.
				Grid.SetColumn(percentageStack, 4);

				var percentageCaption = new Label
				{
					FontFamily = "Oswald-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					Text = "%"
				};
				percentageCaption.SetDynamicResource(Label.TextColorProperty, "LabelGray");
				percentageStack.Children.Add(percentageCaption);

				var percentageValue = new Label
				{
					FontFamily = "Oswald-Regular",
					FontSize = 10,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap
				};
				percentageValue.SetBinding(Label.TextProperty, "ProfitMarginPercentageDetail");
				percentageValue.SetBinding(Label.TextColorProperty, "ColorProfit");
				percentageStack.Children.Add(percentageValue);
				grid.Children.Add(percentageStack);

				// The grid is the cell's whole content. Rows have a vertical margin of 5 and no
				// row spacing.
				cell.View = grid;
				return cell;
			}
		}
	}
}
