/*
 * Checks an Entry's text against an email pattern on every change and exposes the result as a
 * read-only ShowError flag, colouring the text red on failure and with the theme's normal colour
 * otherwise.
 */
using System;
using System.Text.RegularExpressions;
using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.Behavior
{
    public class EmailBehavior : Behavior<Entry>
    {
        private static readonly BindablePropertyKey ShowErrorPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ShowError),
                typeof(bool),
                typeof(EmailBehavior),
                default(bool));

        public static readonly BindableProperty ShowErrorProperty
            = ShowErrorPropertyKey.BindableProperty;

        public bool ShowError
        {
            get => (bool)GetValue(ShowErrorProperty);
            private set => SetValue(ShowErrorPropertyKey, value);
        }
        /// <summary>
        /// Accepts a quoted local part, or one that starts and ends with a letter or digit and has
        /// no two dots in a row, then either a bracketed IPv4 literal or dotted labels ending in a
        /// 2 to 24 character top-level label.
        /// </summary>
        private const string emailRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
       
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;

            if (string.IsNullOrWhiteSpace(entry.Text))
            {
                entry.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
                ShowError = false;
                return;
            }
            // Matching ignores case and gives up after 250 ms with a timeout exception, which is
            // not caught here.
            ShowError = !Regex.IsMatch(e.NewTextValue, emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            entry.TextColor = ShowError ? Color.Red : Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
        }
    }
}
