/*
 * Builds the row template for the freight report list: each row is a two-column grid that shows
 * the bound item's Header1 and Header2 in bold, with colors looked up from theme resources.
 */
using System.Runtime.CompilerServices;
using _belleno.Common;
using _belleno.Model;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report {
	public partial class ReportFreight : ViewBase {
		DataTemplate CreateFreightItemTemplate ()
		{
			// The factory runs once for each cell the list creates, so every row gets its own grid
			// and labels bound to that row's item.
			return new DataTemplate (() => {
				var cell = new ViewCell ();
				cell.SetDynamicResource (Xamarin.Forms.PlatformConfiguration.iOSSpecific.Cell.DefaultBackgroundColorProperty, "BackgroundColorDefault");

				var grid = new Grid {
					Margin = new Thickness (0, 5, 0, 0),
					RowSpacing = 0
				};
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				// The second column is fixed at 100 units, and the first takes the remaining
				// width, where Header1 wraps instead of being cut off.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (100) });

				var header1Label = new Label {
					FontFamily = "Oxygen-Bold",
					FontSize = 14,
					LineBreakMode = LineBreakMode.WordWrap,
					VerticalOptions = LayoutOptions.Start
				};
				header1Label.SetBinding (Label.TextProperty, "Header1");
				header1Label.SetDynamicResource (Label.TextColorProperty, "LabelTextColorDefault");
				grid.Children.Add (header1Label);

				var header2Label = new Label {
					FontFamily = "Oxygen-Bold",
					FontSize = 14,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					LineBreakMode = LineBreakMode.TailTruncation
				};
				// Header2 stays on one line and is cut at its end when it is wider than the fixed
				// column.
				Grid.SetColumn (header2Label, 1);
				header2Label.SetBinding (Label.TextProperty, "Header2");
				header2Label.SetDynamicResource (Label.TextColorProperty, "LabelTextColorDefault");
				grid.Children.Add (header2Label);

				cell.View = grid;
				return cell;
			});
		}
	}
}
