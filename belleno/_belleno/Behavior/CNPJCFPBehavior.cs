/*
 * Formats an Entry as an 11-digit CPF or a 14-digit CNPJ while the user types or pastes, and
 * exposes a read-only ShowError flag for bindings. Each text change picks a mask, trims overlong
 * text, inserts separators when the text grew, colours it by completeness and check-digit
 * validity, and writes the masked text back, which reruns the handler on the result.
 */
using System.Collections.Generic;
using _belleno.Common;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _belleno.Behavior
{
    /// <summary>
    /// Masks an Entry as a CPF (11 digits) or CNPJ (14 digits) and flags invalid numbers; the mask
    /// is chosen from the text length, and 14 bare digits take the CNPJ one.
    /// </summary>
    public class CNPJCFPBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Read-only key, so only this behavior sets ShowError while views can still bind to it.
        /// </summary>
        private static readonly BindablePropertyKey ShowErrorPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ShowError),
                typeof(bool),
                typeof(CNPJCFPBehavior),
                default(bool));

        public static readonly BindableProperty ShowErrorProperty
            = ShowErrorPropertyKey.BindableProperty;

        public bool ShowError
        {
            get => (bool)GetValue(ShowErrorProperty);
            private set => SetValue(ShowErrorPropertyKey, value);
        }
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

      
        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            ShowError = false;

            var entry = sender as Entry;

            var numbers = entry.Text;

            string[] mask = { "XXX.XXX.XXX-XX", "XX.XXX.XXX/XXXX-XX" };

            string _mask;

            // Over 14 characters cannot be a masked CPF, nor can 14 bare digits (a pasted CNPJ),
            // so the longer CNPJ mask applies.
            if (entry.Text?.Length > 14 || entry.Text?.OnlyNumbers().Length == 14)
            {
                _mask = mask[1];
            }
            else
            {
                _mask = mask[0];
            }
            
            if (string.IsNullOrWhiteSpace(numbers))
            {
                return;
            }

            // Only text over 18 characters gets here, because shorter text picks the CPF mask; the
            // last character is dropped and the write reruns the handler.
            if (numbers.Length > _mask.Length)
            {
                entry.Text = numbers.Remove(numbers.Length - 1);
                return;
            }
            #region Bom codigo para CPF e CNPJ

            if (!string.IsNullOrWhiteSpace(_mask))
            {
                // Skipped when the text shrank, so backspacing over a separator is not undone.
                if (args.OldTextValue == null || args.OldTextValue.Length <= args.NewTextValue.Length)
                {

                    #region Colocar mascara inverso CNPJ quando colar

                    // The CNPJ text is cut to digits and rebuilt, each separator going in at its
                    // mask index once the digits reach it: 11222333000181 becomes
                    // 11.222.333/0001-81.
                    if (_mask == mask[1])
                    {
                        numbers = numbers.OnlyNumbers();

                        for (int i = 1; i <= 18; i++)
                        {
                            if (i - 1 <= numbers.Length && _mask[i - 1] != 'X') numbers = numbers.Insert((i - 1), _mask[i - 1].ToString());
                        }
                    }
                    else
                    {
                        // Each pass checks the mask slot of the last character and, if it is a
                        // separator, inserts it before that character: typing 1234 gives 123.4.
                        for (int i = _mask.Length; i >= numbers.Length; i--)
                        {
                            if (_mask[numbers.Length - 1] != 'X') numbers = numbers.Insert(numbers.Length - 1, _mask[numbers.Length - 1].ToString());
                        }
                    } 

                    #endregion
                }
            }

            #endregion

            // Lengths other than 14 and 18 are incomplete and shown red without touching
            // ShowError; full lengths validate the entry's current text.
            if (numbers.Length < 14 || (numbers.Length > 14 && numbers.Length < 18))
            {
                entry.TextColor = Color.Red;
            }
            else
            {
                ShowError = numbers.Length > 14 ? !entry.Text.CNPJIsValid() : !entry.Text.CPFIsValid();
                entry.TextColor = ShowError ? Color.Red : Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
            }

            if (entry.Text != numbers)
            {
                entry.Text = numbers;
            }
        }
    }
}
