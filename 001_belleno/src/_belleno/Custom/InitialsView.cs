using System.Linq;
using Xamarin.Forms;

namespace _belleno.Custom
{
    /// <summary>
    /// Round badge with the initials of a name (first letters of the first and last words), used
    /// beside the client rows.
    /// </summary>
    public class InitialsView : ContentView
    {
        public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(InitialsView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((InitialsView)bindable)._label.Text = Initials((string)newValue));

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        private readonly Label _label = new Label
        {
            FontFamily = "Oxygen-Bold",
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        public InitialsView()
        {
            _label.SetDynamicResource(Label.TextColorProperty, "LabelFrame");
            var frame = new Frame { Padding = 0, CornerRadius = 20, HasShadow = false, Content = _label };
            frame.SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");
            Content = frame;
        }

        private static string Initials(string name)
        {
            var words = (name ?? "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (!words.Any())
                return "";
            return (words.Length == 1 ? words[0].Substring(0, 1) : $"{words.First()[0]}{words.Last()[0]}").ToUpper();
        }
    }
}
