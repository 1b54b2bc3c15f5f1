/*
 * Attached to an Entry, the behavior listens to TextChanged and works out ShowError again on each
 * edit, so a view can bind to ShowError while MinInputValue is set in XAML or by binding.
 */
using Xamarin.Forms;

namespace _belleno.Behavior
{
    /// <summary>
    /// Marks text with fewer than MinInputValue characters (spaces at the ends not counted) as an
    /// error through ShowError. Empty text is not an error.
    /// </summary>
    public class MinimumLetterBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty MinInputValueProperty =
            BindableProperty.Create(nameof(MinInputValue), typeof(int), typeof(MinimumLetterBehavior), 0);

        public int MinInputValue
        {
            get { return (int)GetValue(MinInputValueProperty); }
            set { SetValue(MinInputValueProperty, value); }
        }

        /// <summary>
        /// Only this key can set ShowError, so the property is read-only outside the class and
        /// bindings can read it but not write it.
        /// </summary>
        static readonly BindablePropertyKey ShowErrorPropertyKey =
          BindableProperty.CreateReadOnly(nameof(ShowError), typeof(bool), typeof(MinimumLetterBehavior), false);
        public static readonly BindableProperty ShowErrorProperty = ShowErrorPropertyKey.BindableProperty;

        public bool ShowError
        {
            get { return (bool)GetValue(ShowErrorProperty); }
            private set { SetValue(ShowErrorPropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            // Counts the trimmed length: with MinInputValue 3, " ab " trims to 2 and sets
            // ShowError, while whitespace-only text clears it; the default 0 never shows an error.
            ShowError = !string.IsNullOrWhiteSpace(e.NewTextValue) && e.NewTextValue.Trim().Length < MinInputValue;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
