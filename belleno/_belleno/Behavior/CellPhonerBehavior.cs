/*
 * Formats an Entry's text against a phone-style mask as it is typed. It inserts the mask's literal
 * characters, caps the length at the mask's 16 characters and shows the text red until it is
 * complete. On every change SetPositions rebuilds the index-to-literal map from _mask, then
 * OnEntryTextChanged trims, recolours and inserts literals. Writing Entry.Text back raises
 * TextChanged again, so the handler reruns until the text settles.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace _belleno.Behavior
{
    public class CellPhonerBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Maps each mask index to its literal, one entry for every non-X character of _mask; for
        /// this mask that is 0 '(', 3 ')', 4 ' ', 6 ' ' and 11 '-'.
        /// </summary>
        IDictionary<int, char> _positions;
        string _mask = "(XX) X XXXX-XXXX";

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

            // Text that is too long loses only its last character; the write raises TextChanged
            // again, which runs every check once more.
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

            // Example: typing "1" into an empty field gives "(1", because index 0 holds "1"
            // instead of "(". Later literals wait until the text reaches their index.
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
            
            // Writes only when something changed, so the rerun started by this write ends without
            // writing again.
            if (entry.Text != text)
            {
                entry.Text = text;
            }
        }
    }
}
