using Xamarin.Forms;

namespace _belleno.Behavior
{
    /// <summary>
    /// Keeps the text of the Entry in lower case as it is typed (e-mails).
    /// </summary>
    public class LowerCaseBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            // Writing only on change stops the handler from re-entering endlessly.
            if (!string.IsNullOrEmpty(e.NewTextValue) && e.NewTextValue != e.NewTextValue.ToLower())
                entry.Text = e.NewTextValue.ToLower();
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
