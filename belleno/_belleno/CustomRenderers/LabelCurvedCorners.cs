using Xamarin.Forms;

namespace _belleno.CustomRenderers
{
    /// <summary>
    /// A Label drawn on a background of CurvedBackgroundColor with corners rounded by
    /// CurvedCornerRadius; the platform renderer paints them.
    /// </summary>
    public class LabelCurvedCorners : Label
    {
        public static readonly BindableProperty CurvedBackgroundColorProperty =
            BindableProperty.Create(nameof(CurvedBackgroundColor), typeof(Color), typeof(LabelCurvedCorners), Color.Default);

        public Color CurvedBackgroundColor
        {
            get { return (Color)GetValue(CurvedBackgroundColorProperty); }
            set { SetValue(CurvedBackgroundColorProperty, value); }
        }

        public static readonly BindableProperty CurvedCornerRadiusProperty =
            BindableProperty.Create(nameof(CurvedCornerRadius), typeof(double), typeof(LabelCurvedCorners), 0d);

        public double CurvedCornerRadius
        {
            get { return (double)GetValue(CurvedCornerRadiusProperty); }
            set { SetValue(CurvedCornerRadiusProperty, value); }
        }
    }
}
