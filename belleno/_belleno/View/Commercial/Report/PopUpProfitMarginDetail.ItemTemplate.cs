/*
 * Builds the visual for one row of the profit-margin detail popup as a ViewCell that holds a
 * five-column grid. Column 0 shows the product name, and columns 1 to 4 each hold a vertical stack
 * with a fixed caption above a bound value: sale price, cost, profit and percentage. Every value
 * and the profit colours come from bindings on the cell's binding context, and the other colours
 * come from dynamic resources or one fixed colour. Each call creates an entirely new set of
 * controls, so no state is shared between rows.
 */
using _belleno.Common;
using _belleno.Fonts;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    public partial class PopUpProfitMarginDetail : global::_belleno.Common.ViewBasePopUp
    {
        private sealed partial class ProfitRowTemplate {   
            /// <summary>
            /// Creates every control first and configures them afterwards, returning the finished
            /// ViewCell as object; nothing is cached, so each call gives a new, independent cell.
            /// </summary>
            internal object LoadDataTemplate() {
                // Five column definitions are created here and added to the grid in order below,
                // so their creation order is their column index 0 to 4.
                global::Xamarin.Forms.ColumnDefinition __column0 = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.ColumnDefinition __column1 = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.ColumnDefinition __column2 = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.ColumnDefinition __column3 = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.ColumnDefinition __column4 = new global::Xamarin.Forms.ColumnDefinition();
                // Labels come in caption/value pairs per stack; label0 is the only label placed
                // directly in the grid rather than inside a stack.
                global::Xamarin.Forms.Label __label0 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label __label1 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label __label2 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.StackLayout __StackLayout1 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Label __label3 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label __label4 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.StackLayout __StackLayout2 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Label __label5 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label __label6 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.StackLayout __StackLayout3 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Label __label7 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label __label8 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.StackLayout __StackLayout4 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Grid __Grid1 = new global::Xamarin.Forms.Grid();
                // The ViewCell is the root that is returned; its binding context flows down to the
                // grid and every label, which is what the string binding paths below resolve
                // against.
                global::Xamarin.Forms.ViewCell __viewCell = new global::Xamarin.Forms.ViewCell();
                // Thickness arguments are left, top, right, bottom, so each row gets 5 units above
                // and 5 below, putting 10 units between the contents of adjacent rows.
                __Grid1.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 5, 0, 5));
                // No RowDefinitions are added and no child sets Grid.Row, so all children share
                // the single implicit row; row spacing is zeroed even though there is only one
                // row.
                __Grid1.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0);
                // The star width makes column 0 take whatever the fixed columns leave; with a
                // 360-unit-wide cell, 50+50+50+25 = 175 fixed plus four gaps at the unchanged
                // default column spacing of 6 leaves 360 - 175 - 24 = 161 for the product name.
                __column0.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
                __Grid1.ColumnDefinitions.Add(__column0);
                __column1.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("50"));
                __Grid1.ColumnDefinitions.Add(__column1);
                __column2.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("50"));
                __Grid1.ColumnDefinitions.Add(__column2);
                __column3.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("50"));
                __Grid1.ColumnDefinitions.Add(__column3);
                // The last column is only 25 units wide, half the others, so the percentage
                // caption and value must stay very short to fit without clipping.
                __column4.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("25"));
                __Grid1.ColumnDefinitions.Add(__column4);
                // label0 has no Grid.Column set, so it lands in column 0, the star-sized one.
                __label0.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oxygen-Regular");
                __label0.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14"));
                // Word wrap lets a long product name wrap onto more lines, which grows the row's
                // height, unlike the value labels, which never wrap.
                __label0.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.WordWrap);
                // Binds to the Product property of the cell's binding context; if the context
                // lacks that property, the label simply stays empty.
                __label0.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Product");
                // A dynamic resource is looked up by key at runtime and follows later changes to
                // that resource; if the key is not found, the text colour keeps its default.
                __label0.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelTextColorDefault");
                __label0.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __Grid1.Children.Add(__label0);
                // Grid.Column is an attached property set on the stack itself, so the stack, not
                // its labels, decides which column the pair occupies.
                __StackLayout1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                __StackLayout1.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Vertical);
                __label1.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oswald-Regular");
                __label1.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
                // Centring horizontally within a 50-unit column combined with NoWrap means text
                // wider than the column is cut off rather than wrapped.
                __label1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __label1.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
                // Fixed caption text for the sale column; only the label below it changes per row.
                __label1.SetValue(global::Xamarin.Forms.Label.TextProperty, "Venda");
                __label1.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelGray");
                __StackLayout1.Children.Add(__label1);
                __label2.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oxygen-Regular");
                __label2.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
                __label2.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __label2.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
                // The sale value is bound to PriceSoldDetail and shares the gray caption colour,
                // so only the cost and profit values stand out in colour.
                __label2.SetBinding(global::Xamarin.Forms.Label.TextProperty, "PriceSoldDetail");
                __label2.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelGray");
                __StackLayout1.Children.Add(__label2);
                __Grid1.Children.Add(__StackLayout1);
                __StackLayout2.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                __StackLayout2.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Vertical);
                __label3.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oswald-Regular");
                __label3.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
                __label3.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __label3.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
                __label3.SetValue(global::Xamarin.Forms.Label.TextProperty, "Custo");
                __label3.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelGray");
                __StackLayout2.Children.Add(__label3);
                __label4.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oswald-Regular");
                __label4.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
                __label4.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __label4.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
                __label4.SetBinding(global::Xamarin.Forms.Label.TextProperty, "CostDetail");
                // Unlike the other labels, the cost value uses a fixed RGBA colour (red 1, green
                // about 0.216, blue about 0.188, alpha 1) instead of a resource or binding, so
                // theme resource changes do not affect it.
                __label4.SetValue(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Color(1, 0.21568627655506134, 0.1882352977991104, 1));
                __StackLayout2.Children.Add(__label4);
                __Grid1.Children.Add(__StackLayout2);
                __StackLayout3.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 3);
                __StackLayout3.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Vertical);
                __label5.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oswald-Regular");
                __label5.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
                __label5.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __label5.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
                __label5.SetValue(global::Xamarin.Forms.Label.TextProperty, "Lucro");
                __label5.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelGray");
                __StackLayout3.Children.Add(__label5);
                __label6.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oswald-Regular");
                __label6.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
                __label6.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __label6.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
                // The profit value text comes from ProfitMarginValueDetail on the binding context.
                __label6.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ProfitMarginValueDetail");
                // The text colour is bound, not fixed, so ColorProfit on each item decides the
                // colour per row; the same property also drives the percentage value, keeping both
                // profit figures the same colour.
                __label6.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, "ColorProfit");
                __StackLayout3.Children.Add(__label6);
                __Grid1.Children.Add(__StackLayout3);
                __StackLayout4.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 4);
                __StackLayout4.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Vertical);
                __label7.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oswald-Regular");
                __label7.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
                __label7.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __label7.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
                // Single-character caption for the narrow 25-unit column.
                __label7.SetValue(global::Xamarin.Forms.Label.TextProperty, "%");
                __label7.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelGray");
                __StackLayout4.Children.Add(__label7);
                __label8.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oswald-Regular");
                __label8.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
                __label8.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __label8.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
                // The percentage text is bound as given; nothing here formats the number, so the
                // bound property must already fit the narrow column.
                __label8.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ProfitMarginPercentageDetail");
                __label8.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, "ColorProfit");
                __StackLayout4.Children.Add(__label8);
                __Grid1.Children.Add(__StackLayout4);
                // The grid becomes the cell's only content; all five column children were added to
                // it above, so the cell is complete when returned.
                __viewCell.View = __Grid1;
                return __viewCell;
            }
        }
    }
}
