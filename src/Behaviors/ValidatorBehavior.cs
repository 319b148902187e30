using Xamarin.Forms;

namespace SOLNONEX.Firearm.Behaviors
{
    /// <summary>
    /// Keeps IsValid in step with the attached entry's text, and with the text of the entry that is
    /// the behavior's BindingContext, for the validators that compare the two.
    /// </summary>
    public abstract class ValidatorBehavior : Behavior<Entry>
    {
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(ValidatorBehavior), false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        private Entry _entry;
        private Entry _other;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        /// <summary>
        /// The text of the entry that is the BindingContext, or null when there is none.
        /// </summary>
        protected string OtherText
        {
            get { return _other?.Text; }
        }

        protected abstract bool Validate(string text);

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            _entry = bindable;
            _entry.TextChanged += OnTextChanged;
            Check();
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            _entry.TextChanged -= OnTextChanged;
            _entry = null;
            base.OnDetachingFrom(bindable);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_other != null)
                _other.TextChanged -= OnTextChanged;
            _other = BindingContext as Entry;
            if (_other != null)
                _other.TextChanged += OnTextChanged;
            Check();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Check();
        }

        private void Check()
        {
            if (_entry != null)
                IsValid = Validate(_entry.Text);
        }
    }
}
