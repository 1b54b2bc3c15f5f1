/*
 * Builds in code the row template for the bank slip report list. The template factory makes a new
 * cell per item: a six-column grid with a bound image and five bound, gray, small-font labels. The
 * parameterless constructor passes false to the page's other constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;
using _belleno.Converters;

namespace _belleno.View.Financial.Report
{
	public partial class ReportBankSlip : ViewBase
	{
		// Takes the defaults of the constructor that builds and loads the page.
		public ReportBankSlip() : this(false)
		{
		}

		private static DataTemplate CreateBankSlipItemTemplate()
		{
			// The factory delegate runs for each cell the list creates, so no two cells share
			// views.
			return new DataTemplate(CreateBankSlipCell);
		}

		private static ViewCell CreateBankSlipCell()
		{
			var grid = new Grid
			{
				Margin = new Thickness(0, 5, 0, 5),
				VerticalOptions = LayoutOptions.Center
			};
			// Column 0 is a fixed 7-unit strip for the circle, columns 1–4 split the remaining
			// width equally, and column 5 is fixed at 60 units.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

			var circle = new Image();
			circle.SetBinding(Image.SourceProperty, "CircleColor");
			// No column is set, so the image falls into column 0.
			grid.Children.Add(circle);

			grid.Children.Add(CreateItemLabel(1, "ItemGroup1", LineBreakMode.MiddleTruncation, false));
			grid.Children.Add(CreateItemLabel(2, "ItemGroup2", LineBreakMode.MiddleTruncation, false));
			grid.Children.Add(CreateItemLabel(3, "ItemGroup3", LineBreakMode.MiddleTruncation, false));
			// The last two columns truncate at the tail and push their text to the end; columns
			// 1–3 truncate in the middle.
			grid.Children.Add(CreateItemLabel(4, "ItemGroup4", LineBreakMode.TailTruncation, true));
			grid.Children.Add(CreateItemLabel(5, "ItemGroup5", LineBreakMode.TailTruncation, true));

			return new ViewCell { View = grid };
		}

		private static Label CreateItemLabel(int column, string path, LineBreakMode lineBreakMode, bool alignEnd)
		{
			var label = new Label
			{
				FontFamily = "Oxygen-Regular",
				FontSize = 10,
				LineBreakMode = lineBreakMode
			};
			Grid.SetColumn(label, column);
			if (alignEnd)
			{
				label.HorizontalOptions = LayoutOptions.EndAndExpand;
			}
			label.SetBinding(Label.TextProperty, path);
			// A dynamic resource rather than a fixed color, so labels follow later changes to the
			// LabelGray resource.
			label.SetDynamicResource(Label.TextColorProperty, "LabelGray");
			return label;
		}
	}
}
