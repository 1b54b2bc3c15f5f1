/*
 * Builds the item template for this popup's list of receivable entries, one card per entry,
 * entirely in code. LoadDataTemplate returns a DataTemplate whose factory creates a ViewCell: a
 * rounded Frame wrapping a three-column Grid of labels. Text and some colors are bound to
 * properties of each entry's binding context. Other colors come from named dynamic resources. A
 * tap on the card is routed to LW_ItemTapped, which lives in another part of this partial class.
 */
using _belleno.Common;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    public partial class PopUpAccountsReceivableReleasePendency : ViewBasePopUp
    {
        DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs each time the list needs a new cell, so every control below
            // is created fresh per cell and never shared between rows; bindings then resolve
            // against whatever item the list assigns as that cell's context.
            return new DataTemplate(() =>
            {
                TapGestureRecognizer TapItem = new TapGestureRecognizer();
                ColumnDefinition ColFirst = new ColumnDefinition();
                ColumnDefinition ColSecond = new ColumnDefinition();
                ColumnDefinition ColThree = new ColumnDefinition();
                RowDefinition RowOne = new RowDefinition();
                RowDefinition RowTwo = new RowDefinition();
                RowDefinition RowTree = new RowDefinition();
                RowDefinition RowFour = new RowDefinition();
                Frame FrameFlowCash = new Frame();
                Grid GridFlow = new Grid();
                Label DateScheduledReceived = new Label();
                Label BalanceDescription = new Label();
                Label ValueReceived = new Label();
                Label TotalDescription = new Label();
                Label ValueTotal = new Label();
                Label ValueReceivedDescription = new Label();
                Label Balance = new Label();
                Label Salesman = new Label();
                Label SalesmanDescription = new Label();
                Label DateSale = new Label();
                Span NumberDocument = new Span();
                Span DocumentNumber = new Span();
                FormattedString OutPut = new FormattedString();
                ViewCell Row = new ViewCell();
                FrameFlowCash.Margin = new Thickness(0, 5, 0, 5);
                FrameFlowCash.Padding = new Thickness(5);
                // SetDynamicResource rather than a fixed color means the background follows later
                // changes to the "BackgroundColorResumeDash" resource without rebuilding the cell.
                FrameFlowCash.SetDynamicResource(BackgroundColorProperty, "BackgroundColorResumeDash");
                FrameFlowCash.CornerRadius = 10;
                FrameFlowCash.HasShadow = false;
                // The recognizer is attached to the Frame, so the whole card is the tap target and
                // the Frame is what raises the Tapped event handled by LW_ItemTapped.
                TapItem.Tapped += LW_ItemTapped;
                FrameFlowCash.GestureRecognizers.Add(TapItem);
                // Three equal star columns split the card width into thirds, for example 300 units
                // into 100 each, so the three amount columns line up under their captions.
                ColFirst.Width = new GridLength(1, GridUnitType.Star);
                GridFlow.ColumnDefinitions.Add(ColFirst);
                ColSecond.Width = new GridLength(1, GridUnitType.Star);
                GridFlow.ColumnDefinitions.Add(ColSecond);
                ColThree.Width = new GridLength(1, GridUnitType.Star);
                GridFlow.ColumnDefinitions.Add(ColThree);
                // Auto rows size to their tallest label, so a wrapped scheduled-date line grows
                // the card instead of being clipped.
                RowOne.Height = new GridLength(1, GridUnitType.Auto);
                GridFlow.RowDefinitions.Add(RowOne);
                RowTwo.Height = new GridLength(1, GridUnitType.Auto);
                GridFlow.RowDefinitions.Add(RowTwo);
                RowTree.Height = new GridLength(1, GridUnitType.Auto);
                GridFlow.RowDefinitions.Add(RowTree);
                RowFour.Height = new GridLength(1, GridUnitType.Auto);
                GridFlow.RowDefinitions.Add(RowFour);
                // Spanning all three columns in the default row 0 gives the scheduled date the
                // full card width, and WordWrap lets it break onto extra lines.
                Grid.SetColumnSpan(DateScheduledReceived, 3);
                DateScheduledReceived.FontFamily = "Oxygen-Bold";
                DateScheduledReceived.FontSize = 12;
                DateScheduledReceived.LineBreakMode = LineBreakMode.WordWrap;
                DateScheduledReceived.SetBinding(Label.TextProperty, new Binding("DateScheduledReceivedDetail"));
                // Both text and color come from the item, so the item decides how this date is
                // highlighted; no fixed color is set here.
                DateScheduledReceived.SetBinding(Label.TextColorProperty, new Binding("DateScheduledReceivedDetailColor"));
                GridFlow.Children.Add(DateScheduledReceived);
                // Row 1 holds three fixed captions, "A receber", "recebido" and "pendente", in
                // columns 0, 1 and 2, each centered in its third.
                Grid.SetRow(BalanceDescription, 1);
                BalanceDescription.FontFamily = "Oxygen-Regular";
                BalanceDescription.FontSize = 12;
                BalanceDescription.HorizontalOptions = LayoutOptions.CenterAndExpand;
                BalanceDescription.LineBreakMode = LineBreakMode.NoWrap;
                BalanceDescription.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                BalanceDescription.Text = "A receber";
                GridFlow.Children.Add(BalanceDescription);
                Grid.SetRow(ValueReceived, 1);
                Grid.SetColumn(ValueReceived, 1);
                ValueReceived.FontFamily = "Oxygen-Regular";
                ValueReceived.FontSize = 12;
                ValueReceived.HorizontalOptions = LayoutOptions.CenterAndExpand;
                ValueReceived.LineBreakMode = LineBreakMode.NoWrap;
                ValueReceived.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                ValueReceived.Text = "recebido";
                GridFlow.Children.Add(ValueReceived);
                Grid.SetRow(TotalDescription, 1);
                Grid.SetColumn(TotalDescription, 2);
                TotalDescription.FontFamily = "Oxygen-Regular";
                TotalDescription.FontSize = 12;
                TotalDescription.HorizontalOptions = LayoutOptions.CenterAndExpand;
                TotalDescription.LineBreakMode = LineBreakMode.TailTruncation;
                TotalDescription.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                TotalDescription.Text = "pendente";
                GridFlow.Children.Add(TotalDescription);
                // Row 2 holds the bound amounts directly under the row 1 captions: ValueDetail in
                // column 0, ValueReceivedDetail in column 1 and BalanceDetail in column 2.
                // TailTruncation cuts a long amount with an ellipsis rather than spilling into the
                // next column.
                Grid.SetRow(ValueTotal, 2);
                ValueTotal.FontFamily = "Oswald-Regular";
                ValueTotal.FontSize = 12;
                ValueTotal.HorizontalOptions = LayoutOptions.CenterAndExpand;
                ValueTotal.LineBreakMode = LineBreakMode.TailTruncation;
                ValueTotal.SetBinding(Label.TextProperty, new Binding("ValueDetail"));
                // This amount always uses the "LabelWarning" resource color, while the column 2
                // amount takes its color from the item.
                ValueTotal.SetDynamicResource(Label.TextColorProperty, "LabelWarning");
                GridFlow.Children.Add(ValueTotal);
                Grid.SetRow(ValueReceivedDescription, 2);
                Grid.SetColumn(ValueReceivedDescription, 1);
                ValueReceivedDescription.FontFamily = "Oswald-Regular";
                ValueReceivedDescription.FontSize = 12;
                ValueReceivedDescription.HorizontalOptions = LayoutOptions.CenterAndExpand;
                ValueReceivedDescription.LineBreakMode = LineBreakMode.TailTruncation;
                ValueReceivedDescription.SetBinding(Label.TextProperty, new Binding("ValueReceivedDetail"));
                ValueReceivedDescription.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                GridFlow.Children.Add(ValueReceivedDescription);
                Grid.SetRow(Balance, 2);
                Grid.SetColumn(Balance, 2);
                Balance.FontFamily = "Oswald-Regular";
                Balance.FontSize = 12;
                Balance.HorizontalOptions = LayoutOptions.CenterAndExpand;
                Balance.LineBreakMode = LineBreakMode.TailTruncation;
                Balance.SetBinding(Label.TextProperty, new Binding("BalanceDetail"));
                // Binding TextColor to BalanceDetailColor lets each item pick its own balance
                // color; the label has no fallback color of its own.
                Balance.SetBinding(Label.TextColorProperty, new Binding("BalanceDetailColor"));
                GridFlow.Children.Add(Balance);
                // The salesman line, the sale date line and the document number line each span all
                // three columns, stacked in rows 3, 4 and 5.
                Grid.SetRow(Salesman, 3);
                Grid.SetColumnSpan(Salesman, 3);
                Salesman.FontFamily = "Oxygen-Regular";
                Salesman.FontSize = 12;
                Salesman.LineBreakMode = LineBreakMode.TailTruncation;
                Salesman.SetBinding(Label.TextProperty, new Binding("SalesmanDetail"));
                Salesman.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                GridFlow.Children.Add(Salesman);
                Grid.SetRow(SalesmanDescription, 4);
                Grid.SetColumnSpan(SalesmanDescription, 3);
                SalesmanDescription.FontFamily = "Oxygen-Regular";
                SalesmanDescription.FontSize = 12;
                SalesmanDescription.LineBreakMode = LineBreakMode.TailTruncation;
                // Despite its name, this label shows the item's DateSaleDetail text.
                SalesmanDescription.SetBinding(Label.TextProperty, new Binding("DateSaleDetail"));
                SalesmanDescription.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                GridFlow.Children.Add(SalesmanDescription);
                Grid.SetRow(DateSale, 5);
                Grid.SetColumnSpan(DateSale, 3);
                DateSale.FontFamily = "Oxygen-Regular";
                DateSale.FontSize = 12;
                DateSale.LineBreakMode = LineBreakMode.TailTruncation;
                DateSale.SetDynamicResource(Label.TextColorProperty, "LabelGray");
                // The document line is a FormattedString of two spans: the fixed prefix "Nº "
                // followed by the item's NumberDocument. For example, an item with NumberDocument
                // "1234" shows "Nº 1234".
                DocumentNumber.Text = "Nº ";
                OutPut.Spans.Add(DocumentNumber);
                // A bound Span takes its value from the item bound to the cell, so only the number
                // part changes from cell to cell.
                NumberDocument.SetBinding(Span.TextProperty, new Binding("NumberDocument"));
                OutPut.Spans.Add(NumberDocument);
                // FormattedText supplies this label's text, so no Text binding is set on it.
                DateSale.FormattedText = OutPut;
                GridFlow.Children.Add(DateSale);
                // The Grid becomes the Frame's only content, and the Frame becomes the cell's
                // view; the returned ViewCell is what the list displays for one entry.
                FrameFlowCash.Content = GridFlow;
                Row.View = FrameFlowCash;
                return Row;
            });

        }
    }
}
