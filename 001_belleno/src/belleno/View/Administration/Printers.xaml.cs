using System;
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Model;
using _belleno.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    public partial class Printers : ViewBasePopUp
    {
        /// <summary>
        /// Builds the popup in code. It assigns the named fields (FrameEmpty,
        /// StackLayoutsearchLWEmpty, LW, StackLayoutOptions, StacklayoutPopUp) that the rest of the
        /// class reads, so it must run before any of them is used.
        /// </summary>
        void InitializeComponent ()
        {
            // The leading byte of an eight-digit hex colour is alpha, so this is a partly
            // transparent black overlay that dims the screen behind the card.
            BackgroundColor = Color.FromHex("#D1000000");

            // Local helper for the two lines of the Bluetooth warning, so both share the same font
            // and wrapping.
            Label CreateMessageLabel(string text)
            {
                var label = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = text
                };
                // A dynamic resource, unlike a fixed colour, follows later changes to the app's
                // resource dictionary, such as a theme switch.
                label.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                return label;
            }

            // Builds one test tile. The tap handler goes on the Frame itself, so a tap anywhere on
            // the tile fires it, not only a tap on the icon or the text.
            Frame CreateTile(int column, string icon, string text, bool noSpacing, EventHandler tapped)
            {
                var tile = new Frame
                {
                    Padding = new Thickness(5),
                    CornerRadius = 5,
                    HeightRequest = 130
                };
                // Sets only the column. Every tile is therefore placed in the first row of the
                // grid.
                Grid.SetColumn(tile, column);
                tile.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResumeDash");

                var tap = new TapGestureRecognizer();
                tap.Tapped += tapped;
                tile.GestureRecognizers.Add(tap);

                var stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // When true, the icon and caption sit with no gap between them, instead of the
                // default stack spacing.
                if (noSpacing)
                    stack.Spacing = 0;

                var iconLabel = new Label
                {
                    FontFamily = "MaterialIconsRegular",
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = icon
                };
                iconLabel.SetDynamicResource(Label.TextColorProperty, "LabelHeaderFlow");
                stack.Children.Add(iconLabel);

                var textLabel = new Label
                {
                    FontFamily = "Oswald-Regular",
                    FontSize = 9,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Text = text
                };
                textLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
                stack.Children.Add(textLabel);

                tile.Content = stack;
                return tile;
            }

            var titleLabel = new Label
            {
                FontFamily = "Oxygen-Bold",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Impressão"
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var closeLabel = new Label
            {
                FontFamily = "MaterialIconsRegular",
                FontSize = 30,
                Text = "\uE5CD"
            };
            closeLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");
            var closeTap = new TapGestureRecognizer();
            // Tapping the close glyph goes through the same handler as the back action.
            closeTap.Tapped += Back_Clicked;
            closeLabel.GestureRecognizers.Add(closeTap);

            var header = new StackLayout { Orientation = StackOrientation.Horizontal };
            header.Children.Add(titleLabel);
            header.Children.Add(closeLabel);

            // Warning banner for when no printer is selected. Its colours are fixed and do not
            // follow the theme.
            FrameEmpty = new FrameRendererCustom
            {
                Padding = new Thickness(8),
                BackgroundColor = Color.FromHex("#E6AA1C"),
                CornerRadius = 5,
                HasShadow = false,
                Content = new Label
                {
                    FontFamily = "Oxygen-Regular",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = "Nenhuma impressora selecionada",
                    TextColor = Color.White
                }
            };

            // Starts hidden. It is meant to replace the list when Bluetooth cannot be reached.
            StackLayoutsearchLWEmpty = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            StackLayoutsearchLWEmpty.Children.Add(CreateMessageLabel("Problema ao acessar o bluetooth"));
            StackLayoutsearchLWEmpty.Children.Add(CreateMessageLabel("Verifique as configurações e tente novamente"));

            // Uneven rows let each printer entry size itself to its content.
            LW = new ListView { HasUnevenRows = true };
            LW.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorDefault");
            LW.SetDynamicResource(ListView.SeparatorColorProperty, "LabelGray");
            LW.ItemTapped += LW_ItemTapped;
            // The row template is supplied as a loader delegate instead of fixed content. The list
            // calls it to build a fresh cell view for each row it shows.
            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new ItemTemplateLoader { root = this };
            // The loader receives the template, the list and the page as its parent chain, so
            // bindings inside a row can resolve against them.
            itemTemplateLoader.parentValues = new object[] { itemTemplate, LW, this };
            ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            LW.ItemTemplate = itemTemplate;

            var testsLabel = new Label
            {
                FontFamily = "Oxygen-Regular",
                FontSize = 18,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "Faça alguns testes"
            };
            testsLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColorDefault");

            var testsGrid = new Grid();
            // Four equal star columns share the width evenly between the tiles.
            testsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            testsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            testsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            testsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            testsGrid.Children.Add(CreateTile(0, "\uE1AA", "Conectividade", false, TapGestureRecognizerImpressaoTesteSimples_Tapped));
            testsGrid.Children.Add(CreateTile(1, "\uE8AD", "Venda", false, TapGestureRecognizerImpressaoTesteSimpleSale_Tapped));
            testsGrid.Children.Add(CreateTile(2, "\uE8AD", "NFe", false, TapGestureRecognizerImpressaoTesteFiscalInvoice_Tapped));
            testsGrid.Children.Add(CreateTile(3, "\uE8AD", "Boleto", true, TapGestureRecognizerImpressaoTesteBoleto_Tapped));
            testsGrid.Children.Add(CreateTile(4, "\uE86A", "Atualizar", true, TapGestureRecognizerUpdateList_Tapped));

            // Pinned to the end of the card, so the test tiles stay below the list.
            StackLayoutOptions = new StackLayout { VerticalOptions = LayoutOptions.End };
            StackLayoutOptions.Children.Add(testsLabel);
            StackLayoutOptions.Children.Add(testsGrid);

            // The order the children are added here is the order they appear on screen, from top
            // to bottom.
            var body = new StackLayout();
            body.Children.Add(header);
            body.Children.Add(FrameEmpty);
            body.Children.Add(StackLayoutsearchLWEmpty);
            body.Children.Add(LW);
            body.Children.Add(StackLayoutOptions);

            var card = new Frame
            {
                CornerRadius = 8,
                Content = body
            };
            card.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColorResume");

            StacklayoutPopUp = new StackLayout
            {
                Margin = new Thickness(15),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            StacklayoutPopUp.Children.Add(card);

            Content = StacklayoutPopUp;
        }
    }
}
