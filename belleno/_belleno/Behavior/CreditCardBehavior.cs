/*
 * Masks an Entry as a 16-digit card number in groups of four and exposes read-only ShowError,
 * ShowBrand and Brand properties for bindings. Each text change rebuilds the separator map, trims
 * overlong text, clears the brand while the number is incomplete, classifies a full-length number
 * through GetAndValidCreditCardType, then inserts missing spaces and writes the text back, which
 * reruns the handler on the spaced text.
 */
using System.Collections.Generic;
using _belleno.Common;
using static _belleno.Common.Enums;
using Xamarin.Forms;

namespace _belleno.Behavior
{
    public class CreditCardBehavior : Xamarin.Forms.Behavior<Entry>
    {
        private static readonly BindablePropertyKey ShowErrorPropertyKey =
            BindableProperty.CreateReadOnly(
                nameof(ShowError),
                typeof(bool),
                typeof(CreditCardBehavior),
                default(bool));

        public static readonly BindableProperty ShowErrorProperty
            = ShowErrorPropertyKey.BindableProperty;

        public bool ShowError
        {
            get => (bool)GetValue(ShowErrorProperty);
            private set => SetValue(ShowErrorPropertyKey, value);
        }

        /// <summary>
        /// ShowBrand and Brand start as "Invalid" and are both set from the same card type; only
        /// this behavior can change them.
        /// </summary>
        private static readonly BindablePropertyKey ShowBrandPropertyKey =
            BindableProperty.CreateReadOnly(
                nameof(ShowBrand),
                typeof(string),
                typeof(CreditCardBehavior),
                "Invalid");

        public static readonly BindableProperty ShowBrandProperty
            = ShowBrandPropertyKey.BindableProperty;

        public string ShowBrand
        {
            get => (string)GetValue(ShowBrandProperty);
            private set => SetValue(ShowBrandPropertyKey, value);
        }

        private static readonly BindablePropertyKey BrandPropertyKey =
            BindableProperty.CreateReadOnly(
                nameof(Brand),
                typeof(string),
                typeof(CreditCardBehavior),
                "Invalid");

        public static readonly BindableProperty BrandProperty
            = BrandPropertyKey.BindableProperty;

        public string Brand
        {
            get => (string)GetValue(BrandProperty);
            private set => SetValue(BrandPropertyKey, value);
        }

        /// <summary>
        /// Maps each non-X mask index to its separator: spaces at 4, 9 and 14.
        /// </summary>
        private IDictionary<int, char> _positions;
        private string _mask = "XXXX XXXX XXXX XXXX";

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

        /// <summary>
        /// Rebuilt on every text change from _mask; an empty mask leaves it null, which makes the
        /// handler stop after resetting colour and error.
        /// </summary>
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
            
            // Text longer than 19 characters loses its last character; the write reruns the
            // handler.
            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

            // While short, the text is red and both brand values are emptied, but ShowError keeps
            // its previous value. This uses the text before spaces are added, so 16 typed digits
            // are classified only on the rerun, once spacing brings them to 19.
            if (text.Length < _mask.Length)
            {
                entry.TextColor = Color.Red;

                ShowBrand = "";
                Brand = "";
            }
            else if(text.Length >= 13)
            {
                var creditCardType = entry.Text.GetAndValidCreditCardType();
                // ShowError is true only when the card type comes back Invalid; the type's short
                // name goes into both brand properties.
                ShowError = creditCardType == ECreditCardType.Invalid;
                ShowBrand = creditCardType.GetEnumShortName();
                Brand = creditCardType.GetEnumShortName();
                entry.TextColor = ShowError ? Color.Red : ColorsApp.LabelDefault;
            }
            
            // Inserts a space at each reached slot holding another character, e.g. 12345 becomes
            // 1234 5.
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
