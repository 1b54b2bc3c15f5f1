/*
 * Masks an Entry as a CPF (XXX.XXX.XXX-XX) and exposes a read-only ShowError flag. On each text
 * change it maps the mask's separator positions, trims overlong text, colours the text by length
 * and CPF validity, then inserts any missing separators and writes the result back, which reruns
 * the handler on the masked text.
 */
using System.Collections.Generic;
using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.Behavior
{
    public class CPFBehavior : Xamarin.Forms.Behavior<Entry>
    {
        private static readonly BindablePropertyKey ShowErrorPropertyKey =
            BindableProperty.CreateReadOnly(
                nameof(ShowError),
                typeof(bool),
                typeof(CPFBehavior),
                default(bool));

        public static readonly BindableProperty ShowErrorProperty
            = ShowErrorPropertyKey.BindableProperty;

        public bool ShowError
        {
            get => (bool)GetValue(ShowErrorProperty);
            private set => SetValue(ShowErrorPropertyKey, value);
        }

        /// <summary>
        /// Maps each non-X mask index to its separator; for this mask that is 3 to '.', 7 to '.'
        /// and 11 to '-'.
        /// </summary>
        private IDictionary<int, char> _positions;
        private string _mask = "XXX.XXX.XXX-XX";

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

        private void SetPositions()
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

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            SetPositions();

            var entry = sender as Entry;

            var text = entry.Text;

            if (string.IsNullOrWhiteSpace(text) || _positions == null)
            {
                entry.TextColor = ColorsApp.LabelDefault;
                ShowError = false;
                return;
            }

            // Over 14 characters the last one is dropped; the write reruns the handler on the
            // shorter text.
            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

            // Colour and validity use the text as it was before separators are added, so 11 typed
            // digits are validated only on the rerun, after masking makes them 14 characters.
            // ShowError keeps its previous value while the text is short.
            if (text.Length < _mask.Length)
            {
                entry.TextColor = Color.Red;
            }
            else
            {
                ShowError = !entry.Text.CPFIsValid();
                entry.TextColor = ShowError ? Color.Red : ColorsApp.LabelDefault;
            }

            // Each separator slot the text reaches gets its separator inserted if another
            // character sits there, e.g. 1234 becomes 123.4; slots beyond the end are skipped.
            foreach (var pos in _positions)
            {
                if (text.Length < pos.Key + 1)
                {
                    continue;
                }

                var s = pos.Value.ToString();
                if (text.Substring(pos.Key, 1) != s)
                {
                    text = text.Insert(pos.Key, s);
                }
            }

            if (entry.Text != text)
            {
                entry.Text = text;
            }
        }
    }
}
