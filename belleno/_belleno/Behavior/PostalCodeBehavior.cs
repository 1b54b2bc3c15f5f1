/*
 * Formats an Entry's text against the mask XXXXX-XXX as it is typed. It inserts the dash at index
 * 5, caps the length at nine and colours the text red until all nine characters are in. Each
 * change rebuilds the literal map in SetPositions and then applies it in OnEntryTextChanged. The
 * write back to Entry.Text raises TextChanged again, and the rerun stops once nothing changes.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace _belleno.Behavior
{
    public class PostalCodeBehavior : Behavior<Entry>
    {
        IDictionary<int, char> _positions;
        string _mask = "XXXXX-XXX";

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
                return;
            }

            // Example: "12345-6789" has 10 characters and becomes "12345-678".
            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

            if (text.Length < _mask.Length)
            {
                entry.TextColor = Xamarin.Forms.Color.Red;
            }
            else
            {
                entry.TextColor = Common.Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
            }           

            // Example: pasting "12345678" (8 characters, so red) inserts the dash and gives
            // "12345-678". The rerun then sees nine characters and restores the theme colour.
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

            // Writes only on a change, so the rerun started by this write ends without another
            // one.
            if (entry.Text != text)
            {
                entry.Text = text;
            }
        }
    }
}
