/*
 * Builds the client list page in code: a title bar, hidden search and filter rows, an empty-state
 * panel, a loading image, the list, and a floating round add button.
 */
namespace _belleno.View.Commercial
{
    public partial class ListClient : global::_belleno.Common.ViewBase
    {
        /// <summary>
        /// LabelSearchLWEmpty refers to the empty-state StackLayout, not a label; all four of these
        /// panels start hidden.
        /// </summary>
        private global::Xamarin.Forms.StackLayout StackLayoutSearch, StackLayoutHeader, StackLayoutFooter, LabelSearchLWEmpty;
        private global::_belleno.CustomRenderers.EntrySystem EntrySearch;
        private global::Xamarin.Forms.CheckBox CheckBoxActives;
        private global::FFImageLoading.Forms.CachedImage ImageLoading;
        private global::Xamarin.Forms.ListView LW;
        private global::Xamarin.Forms.Frame ImageNew;

        private void InitializeComponent()
        {
            var invertBoolConverter = new global::_belleno.Converters.InvertBoolConverter();
            var resources1 = new global::Xamarin.Forms.ResourceDictionary();
            var labelTitle = new global::Xamarin.Forms.Label();
            var stackLayoutTitle = new global::Xamarin.Forms.StackLayout();
            var tapGestureBack = new global::Xamarin.Forms.TapGestureRecognizer();
            var labelBack = new global::Xamarin.Forms.Label();
            var stackLayoutTop = new global::Xamarin.Forms.StackLayout();
            var tapGestureBackSearch = new global::Xamarin.Forms.TapGestureRecognizer();
            var labelBackSearch = new global::Xamarin.Forms.Label();
            var entrysystem = new global::_belleno.CustomRenderers.EntrySystem();
            var stackLayoutSearch = new global::Xamarin.Forms.StackLayout();
            var binding = new global::Xamarin.Forms.Binding("QuantityClients");
            var spanQuantity = new global::Xamarin.Forms.Span();
            var spanQuantityText = new global::Xamarin.Forms.Span();
            var formattedString = new global::Xamarin.Forms.FormattedString();
            var labelQuantity = new global::Xamarin.Forms.Label();
            var checkbox = new global::Xamarin.Forms.CheckBox();
            var tapGestureActives = new global::Xamarin.Forms.TapGestureRecognizer();
            var labelActives = new global::Xamarin.Forms.Label();
            var tapGestureSearch = new global::Xamarin.Forms.TapGestureRecognizer();
            var labelSearch = new global::Xamarin.Forms.Label();
            var stackLayoutFilter = new global::Xamarin.Forms.StackLayout();
            var stackLayoutHeader = new global::Xamarin.Forms.StackLayout();
            var labelEmptyIcon = new global::Xamarin.Forms.Label();
            var labelEmptyText = new global::Xamarin.Forms.Label();
            var stackLayoutEmpty = new global::Xamarin.Forms.StackLayout();
            var cachedimage = new global::FFImageLoading.Forms.CachedImage();
            var datatemplate = new global::Xamarin.Forms.DataTemplate();
            var listviewview = new global::Xamarin.Forms.ListView();
            var spanActiveBullet = new global::Xamarin.Forms.Span();
            var spanActiveText = new global::Xamarin.Forms.Span();
            var formattedActive = new global::Xamarin.Forms.FormattedString();
            var labelActive = new global::Xamarin.Forms.Label();
            var spanInactiveBullet = new global::Xamarin.Forms.Span();
            var spanInactiveText = new global::Xamarin.Forms.Span();
            var formattedInactive = new global::Xamarin.Forms.FormattedString();
            var labelInactive = new global::Xamarin.Forms.Label();
            var stackLayoutFooter = new global::Xamarin.Forms.StackLayout();
            var stackLayoutContent = new global::Xamarin.Forms.StackLayout();
            var contentview = new global::Xamarin.Forms.ContentView();
            var tapGestureNewClient = new global::Xamarin.Forms.TapGestureRecognizer();
            var ellipse = new global::Xamarin.Forms.Shapes.EllipseGeometry();
            var labelNew = new global::Xamarin.Forms.Label();
            var frame = new global::Xamarin.Forms.Frame();
            var relativelayout = new global::Xamarin.Forms.RelativeLayout();
            var view = this;

            var nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(view) ?? new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(view, nameScope);
            nameScope.RegisterName("StackLayoutSearch", stackLayoutSearch);
            if (stackLayoutSearch.StyleId == null)
            {
                stackLayoutSearch.StyleId = "StackLayoutSearch";
            }
            nameScope.RegisterName("EntrySearch", entrysystem);
            if (entrysystem.StyleId == null)
            {
                entrysystem.StyleId = "EntrySearch";
            }
            nameScope.RegisterName("StackLayoutHeader", stackLayoutHeader);
            if (stackLayoutHeader.StyleId == null)
            {
                stackLayoutHeader.StyleId = "StackLayoutHeader";
            }
            nameScope.RegisterName("CheckBoxActives", checkbox);
            if (checkbox.StyleId == null)
            {
                checkbox.StyleId = "CheckBoxActives";
            }
            nameScope.RegisterName("LabelSearchLWEmpty", stackLayoutEmpty);
            if (stackLayoutEmpty.StyleId == null)
            {
                stackLayoutEmpty.StyleId = "LabelSearchLWEmpty";
            }
            nameScope.RegisterName("ImageLoading", cachedimage);
            if (cachedimage.StyleId == null)
            {
                cachedimage.StyleId = "ImageLoading";
            }
            nameScope.RegisterName("LW", listviewview);
            if (listviewview.StyleId == null)
            {
                listviewview.StyleId = "LW";
            }
            nameScope.RegisterName("StackLayoutFooter", stackLayoutFooter);
            if (stackLayoutFooter.StyleId == null)
            {
                stackLayoutFooter.StyleId = "StackLayoutFooter";
            }
            nameScope.RegisterName("ImageNew", frame);
            if (frame.StyleId == null)
            {
                frame.StyleId = "ImageNew";
            }
            this.StackLayoutSearch = stackLayoutSearch;
            this.EntrySearch = entrysystem;
            this.StackLayoutHeader = stackLayoutHeader;
            this.CheckBoxActives = checkbox;
            this.LabelSearchLWEmpty = stackLayoutEmpty;
            this.ImageLoading = cachedimage;
            this.LW = listviewview;
            this.StackLayoutFooter = stackLayoutFooter;
            this.ImageNew = frame;

            view.Resources = resources1;
            resources1.Add("invertBoolConverter", invertBoolConverter);
            view.SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            view.SetDynamicResource(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "BackgroundColorDefault");

            relativelayout.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10));
            contentview.SetValue(global::Xamarin.Forms.RelativeLayout.HeightConstraintProperty, global::Xamarin.Forms.Constraint.RelativeToParent(parent => parent.Height * 1));
            contentview.SetValue(global::Xamarin.Forms.RelativeLayout.WidthConstraintProperty, global::Xamarin.Forms.Constraint.RelativeToParent(parent => parent.Width * 1));

            stackLayoutTop.SetValue(global::Xamarin.Forms.CompressedLayout.IsHeadlessProperty, true);
            stackLayoutTop.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
            stackLayoutTitle.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
            stackLayoutTitle.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Vertical);
            labelTitle.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oxygen-Bold");
            labelTitle.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("22"));
            labelTitle.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
            labelTitle.SetValue(global::Xamarin.Forms.Label.TextProperty, "Cliente");
            labelTitle.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelTextColorDefault");
            stackLayoutTitle.Children.Add(labelTitle);
            stackLayoutTop.Children.Add(stackLayoutTitle);
            labelBack.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "MaterialIconsRegular");
            labelBack.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("30"));
            labelBack.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uE5CD");
            labelBack.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelTextColorDefault");
            tapGestureBack.Tapped += view.Back_Clicked;
            labelBack.GestureRecognizers.Add(tapGestureBack);
            stackLayoutTop.Children.Add(labelBack);
            stackLayoutContent.Children.Add(stackLayoutTop);

            stackLayoutSearch.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 50d);
            stackLayoutSearch.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("False"));
            stackLayoutSearch.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
            labelBackSearch.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "MaterialIconsRegular");
            labelBackSearch.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("18"));
            labelBackSearch.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            labelBackSearch.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            labelBackSearch.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uE317");
            labelBackSearch.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelHeaderFlow");
            tapGestureBackSearch.Tapped += view.TapGestureRecognizerBackSearch_Tapped;
            labelBackSearch.GestureRecognizers.Add(tapGestureBackSearch);
            stackLayoutSearch.Children.Add(labelBackSearch);
            entrysystem.SetValue(global::Xamarin.Forms.Entry.FontFamilyProperty, "Oxygen-Regular");
            entrysystem.SetValue(global::Xamarin.Forms.Entry.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("16"));
            entrysystem.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            entrysystem.SetValue(global::Xamarin.Forms.Entry.PlaceholderProperty, "Filtrar");
            entrysystem.SetDynamicResource(global::Xamarin.Forms.Entry.PlaceholderColorProperty, "LabelPlaceHolder");
            entrysystem.TextChanged += view.Entrysearchr_TextChanged;
            entrysystem.SetDynamicResource(global::Xamarin.Forms.Entry.TextColorProperty, "LabelTextColorDefault");
            stackLayoutSearch.Children.Add(entrysystem);
            stackLayoutContent.Children.Add(stackLayoutSearch);

            stackLayoutHeader.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("False"));
            labelQuantity.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oxygen-Regular");
            labelQuantity.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("12"));
            labelQuantity.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
            labelQuantity.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelGray");
            spanQuantity.SetBinding(global::Xamarin.Forms.Span.TextProperty, binding);
            formattedString.Spans.Add(spanQuantity);
            spanQuantityText.SetValue(global::Xamarin.Forms.Span.TextProperty, " clientes ativos");
            formattedString.Spans.Add(spanQuantityText);
            labelQuantity.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, formattedString);
            stackLayoutHeader.Children.Add(labelQuantity);
            stackLayoutFilter.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
            checkbox.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(-5, 0));
            checkbox.CheckedChanged += view.CheckBox_CheckedChanged;
            checkbox.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
            checkbox.SetValue(global::Xamarin.Forms.CheckBox.IsCheckedProperty, true);
            checkbox.SetDynamicResource(global::Xamarin.Forms.CheckBox.ColorProperty, "LabelColorSystem");
            stackLayoutFilter.Children.Add(checkbox);
            labelActives.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 10, 0, 0));
            labelActives.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oxygen-Regular");
            labelActives.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("12"));
            labelActives.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
            labelActives.SetValue(global::Xamarin.Forms.Label.TextProperty, "Mostrar somente ativos");
            labelActives.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelGray");
            tapGestureActives.Tapped += view.TapGestureRecognizerCheckBoxActives_Tapped;
            labelActives.GestureRecognizers.Add(tapGestureActives);
            stackLayoutFilter.Children.Add(labelActives);
            labelSearch.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "MaterialIconsRegular");
            labelSearch.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("25"));
            labelSearch.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uE8B6");
            labelSearch.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelHeaderFlow");
            tapGestureSearch.Tapped += view.TapGestureRecognizerSearch_Tapped;
            labelSearch.GestureRecognizers.Add(tapGestureSearch);
            stackLayoutFilter.Children.Add(labelSearch);
            var tapGestureFilter = new global::Xamarin.Forms.TapGestureRecognizer();
            var labelFilter = new global::Xamarin.Forms.Label();
            labelFilter.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "MaterialIconsRegular");
            labelFilter.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("25"));
            labelFilter.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uE152");
            labelFilter.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelHeaderFlow");
            tapGestureFilter.Tapped += view.TapGestureRecognizerFilter_Tapped;
            labelFilter.GestureRecognizers.Add(tapGestureFilter);
            stackLayoutFilter.Children.Add(labelFilter);
            stackLayoutHeader.Children.Add(stackLayoutFilter);
            stackLayoutContent.Children.Add(stackLayoutHeader);

            stackLayoutEmpty.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
            stackLayoutEmpty.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("False"));
            stackLayoutEmpty.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
            labelEmptyIcon.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "MaterialIconsRegular");
            labelEmptyIcon.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("50"));
            labelEmptyIcon.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            labelEmptyIcon.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uE85A");
            labelEmptyIcon.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelGray");
            stackLayoutEmpty.Children.Add(labelEmptyIcon);
            labelEmptyText.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oxygen-Regular");
            labelEmptyText.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("16"));
            labelEmptyText.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
            labelEmptyText.SetValue(global::Xamarin.Forms.Label.TextProperty, "Sem dados para exibir");
            labelEmptyText.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelGray");
            stackLayoutEmpty.Children.Add(labelEmptyText);
            stackLayoutContent.Children.Add(stackLayoutEmpty);

            cachedimage.SetValue(global::FFImageLoading.Forms.CachedImage.CacheTypeProperty, global::FFImageLoading.Cache.CacheType.All);
            cachedimage.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 12d);
            cachedimage.SetValue(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("loading"));
            cachedimage.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
            cachedimage.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 12d);
            stackLayoutContent.Children.Add(cachedimage);

            listviewview.SetValue(global::Xamarin.Forms.ListView.HasUnevenRowsProperty, true);
            listviewview.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("false"));
            listviewview.ItemAppearing += view.LW_ItemAppearing;
            listviewview.SetValue(global::Xamarin.Forms.ListView.SeparatorVisibilityProperty, global::Xamarin.Forms.SeparatorVisibility.None);
            var itemTemplateLoader = new ItemTemplateLoader();
            itemTemplateLoader.parentValues = new object[] { datatemplate, listviewview, stackLayoutContent, contentview, relativelayout, view };
            itemTemplateLoader.root = view;
            ((global::Xamarin.Forms.Internals.IDataTemplate)datatemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            listviewview.SetValue(global::Xamarin.Forms.ItemsView<global::Xamarin.Forms.Cell>.ItemTemplateProperty, datatemplate);
            stackLayoutContent.Children.Add(listviewview);

            stackLayoutFooter.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("false"));
            stackLayoutFooter.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
            stackLayoutFooter.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
            labelActive.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oxygen-Regular");
            labelActive.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
            labelActive.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
            spanActiveBullet.SetValue(global::Xamarin.Forms.Span.TextProperty, "•");
            spanActiveBullet.SetDynamicResource(global::Xamarin.Forms.Span.TextColorProperty, "LabelHeaderFlow");
            formattedActive.Spans.Add(spanActiveBullet);
            spanActiveText.SetValue(global::Xamarin.Forms.Span.TextProperty, " Ativos");
            spanActiveText.SetDynamicResource(global::Xamarin.Forms.Span.TextColorProperty, "LabelGray");
            formattedActive.Spans.Add(spanActiveText);
            labelActive.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, formattedActive);
            stackLayoutFooter.Children.Add(labelActive);
            labelInactive.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "Oxygen-Regular");
            labelInactive.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"));
            labelInactive.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
            spanInactiveBullet.SetValue(global::Xamarin.Forms.Span.TextProperty, "•");
            spanInactiveBullet.SetDynamicResource(global::Xamarin.Forms.Span.TextColorProperty, "LabelRed");
            formattedInactive.Spans.Add(spanInactiveBullet);
            spanInactiveText.SetValue(global::Xamarin.Forms.Span.TextProperty, " Inativos");
            spanInactiveText.SetDynamicResource(global::Xamarin.Forms.Span.TextColorProperty, "LabelGray");
            formattedInactive.Spans.Add(spanInactiveText);
            labelInactive.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, formattedInactive);
            stackLayoutFooter.Children.Add(labelInactive);
            stackLayoutContent.Children.Add(stackLayoutFooter);

            contentview.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, stackLayoutContent);
            ((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.View>)relativelayout.Children).Add(contentview);

            frame.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0));
            frame.SetDynamicResource(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "LabelHeaderFlow");
            frame.SetValue(global::Xamarin.Forms.Frame.HasShadowProperty, false);
            frame.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 40d);
            frame.SetValue(global::Xamarin.Forms.Layout.IsClippedToBoundsProperty, true);
            frame.SetValue(global::Xamarin.Forms.RelativeLayout.XConstraintProperty, global::Xamarin.Forms.Constraint.RelativeToParent(parent => parent.Width * 1 - 55));
            frame.SetValue(global::Xamarin.Forms.RelativeLayout.YConstraintProperty, global::Xamarin.Forms.Constraint.RelativeToParent(parent => parent.Height * 1 - 55));
            frame.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 40d);
            tapGestureNewClient.Tapped += view.TapGestureRecognizerNewClient_TappedAsync;
            frame.GestureRecognizers.Add(tapGestureNewClient);
            ellipse.SetValue(global::Xamarin.Forms.Shapes.EllipseGeometry.CenterProperty, new global::Xamarin.Forms.Point(20, 20));
            ellipse.SetValue(global::Xamarin.Forms.Shapes.EllipseGeometry.RadiusXProperty, 20d);
            ellipse.SetValue(global::Xamarin.Forms.Shapes.EllipseGeometry.RadiusYProperty, 20d);
            frame.SetValue(global::Xamarin.Forms.VisualElement.ClipProperty, ellipse);
            labelNew.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "MaterialIconsRegular");
            labelNew.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("28"));
            labelNew.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            labelNew.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uE145");
            labelNew.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.White);
            labelNew.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            frame.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, labelNew);
            ((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.View>)relativelayout.Children).Add(frame);

            view.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, relativelayout);
        }
    }
}
