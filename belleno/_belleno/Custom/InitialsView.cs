/*
 * Draws a round badge that shows the initials of a name. Setting Name, in code or through a
 * binding, runs the property-changed callback, which recomputes the text of the single white label
 * that fills the frame.
 */
using System.Linq;
using Xamarin.Forms;

namespace _belleno.Custom
{
    /// <summary>
    /// Round badge with the initials of Name (first letters of the first and last words), as in
    /// the client lists: "Maria da Silva" shows "MS".
    /// </summary>
    public class InitialsView : Frame
    {
        /// <summary>
        /// The callback fires only when the value changes, so the label stays empty until a first
        /// non-null name arrives.
        /// </summary>
        public static readonly BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(InitialsView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((InitialsView)bindable)._label.Text = GetInitials((string)newValue));

        private readonly Label _label = new Label
        {
            FontFamily = "Oxygen-Bold",
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = Color.White
        };

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public InitialsView()
        {
            Padding = 0;
            HasShadow = false;
            CornerRadius = 20;
            // A dynamic resource lets the badge colour follow a theme change at run time.
            SetDynamicResource(BackgroundColorProperty, "LabelHeaderFlow");
            Content = _label;
        }

        private static string GetInitials(string name)
        {
            // Splitting on single spaces leaves empty entries for doubled, leading or trailing
            // spaces; dropping them keeps Substring(0, 1) from failing on an empty word.
            var words = (name ?? string.Empty).Split(' ').Where(w => w.Length > 0).ToList();

            if (!words.Any())
                return string.Empty;

            // One word gives one letter ("ana" → "A"); otherwise only the first and last words
            // count, upper-cased.
            return words.Count == 1
                ? words[0].Substring(0, 1).ToUpper()
                : (words.First().Substring(0, 1) + words.Last().Substring(0, 1)).ToUpper();
        }
    }
}
