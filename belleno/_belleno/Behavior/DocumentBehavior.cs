/*
 * Formats an Entry's text against the mask XX.XXX.XXX/XXXX-XX as it is typed. Once the text
 * reaches the mask's 18 characters, it is checked with ExtensionsMethods.CNPJIsValid. The result
 * goes to the read-only bindable ShowError and to the text colour: red while incomplete or
 * invalid, theme colour otherwise. Each change rebuilds the literal map in SetPositions, then
 * OnEntryTextChanged trims, validates and inserts literals. Writing Entry.Text back raises
 * TextChanged again until the text settles.
 */
using System.Collections.Generic;
using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.Behavior
{
    public class DocumentBehavior : Behavior<Entry>
    {
        public bool ShowError
        {
            get { return (bool)GetValue(ShowErrorProperty); }
            private set { SetValue(ShowErrorPropertyKey, value); }
        }

        /// <summary>
        /// Maps each mask index to its literal: 2 '.', 6 '.', 10 '/' and 15 '-'.
        /// </summary>
        IDictionary<int, char> _positions;
        string _mask = "XX.XXX.XXX/XXXX-XX";

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void SetPositions()
        {
            if (string.IsNullOrEmpty(_mask))
            {
                _positions = null;
                return;
            }

            var positions = new Dictionary<int, char>();
            for (var i = 0; i < _mask.Length; i++)
            {
                if (_mask[i] != 'X')
                {
                    positions.Add(i, _mask[i]);
                }
            }
            _positions = positions;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            SetPositions();

            var entry = (Entry)sender;
            var text = entry.Text;

            if (string.IsNullOrWhiteSpace(text) || _positions == null)
            {
                entry.TextColor = Common.Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
                ShowError = false;
                return;
            }

            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

            // While the text is shorter than the mask it turns red, but ShowError keeps its last
            // value; the flag changes only when the field is cleared or the text is full length.
            if (text.Length < _mask.Length)
            {
                entry.TextColor = Xamarin.Forms.Color.Red;
            }
            else
            {
                ShowError = !Common.ExtensionsMethods.CNPJIsValid(entry.Text);
                entry.TextColor = ShowError ? Xamarin.Forms.Color.Red : Common.Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
            }           

            // Example: in "123" the mask wants "." at index 2 but finds "3", so the text becomes
            // "12.3". Index 6 waits until the text is seven characters long.
            foreach (var position in _positions)
            {
                if (text.Length >= position.Key + 1)
                {
                    var value = position.Value.ToString();
                    if (text.Substring(position.Key, 1) != value)
                    {
                        text = text.Insert(position.Key, value);
                    }
                }
            }

            if (entry.Text != text)
            {
                entry.Text = text;
            }
        }

        static readonly BindablePropertyKey ShowErrorPropertyKey =
         BindableProperty.CreateReadOnly("ShowError", typeof(bool), typeof(DocumentBehavior), false);
        public static readonly BindableProperty ShowErrorProperty = ShowErrorPropertyKey.BindableProperty;
    }
}
