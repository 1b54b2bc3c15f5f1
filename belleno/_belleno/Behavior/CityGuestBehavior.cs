/*
 * Marks an Entry's text as an error while it is one character long, through the read-only bindable
 * ShowError and red text. Empty or whitespace text clears the flag and restores the theme colour
 * from Session.ThemeDashboard.
 */
using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.Behavior
{
    public class CityGuestBehavior : Behavior<Entry>
    {
        public bool ShowError
        {
            get { return (bool)GetValue(ShowErrorProperty); }
            private set { SetValue(ShowErrorPropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (string.IsNullOrWhiteSpace(entry.Text))
            {
                entry.TextColor = Common.Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
                ShowError = false;
                return;
            }
            // Any non-blank text under two characters, such as "a", sets the flag; "ab" clears it.
            ShowError = e.NewTextValue.Length < 2;
            entry.TextColor = ShowError ? Xamarin.Forms.Color.Red : Common.Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
        }

        /// <summary>
        /// Read-only bindable property that defaults to false; only this class can set it, through
        /// the private setter.
        /// </summary>
        static readonly BindablePropertyKey ShowErrorPropertyKey =
          BindableProperty.CreateReadOnly("ShowError", typeof(bool), typeof(CityGuestBehavior), false);
        public static readonly BindableProperty ShowErrorProperty = ShowErrorPropertyKey.BindableProperty;

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
        }
    }
}
