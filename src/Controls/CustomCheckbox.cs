/*
 * Shows a check box as a horizontal row of two labels: a red label holding a box character for the
 * state and a grey label for the text. IsChecked's change callback redraws the box, and Text and
 * FontSize are copied onto the text label. Setting these properties is therefore the only way to
 * change what is shown, and the control handles no taps itself.
 */
using Xamarin.Forms;

namespace SOLNONEX.Firearm
{
    /// <summary>
    /// A box that shows its state, followed by its text. The page toggles IsChecked through a tap.
    /// </summary>
    public class CustomCheckbox : StackLayout
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomCheckbox), null,
                propertyChanged: (b, o, n) => ((CustomCheckbox)b)._label.Text = (string)n);

        /// <summary>
        /// Any change of IsChecked, from code or from a binding, calls ShowState, which keeps the
        /// box character in step with the value.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CustomCheckbox), false,
                propertyChanged: (b, o, n) => ((CustomCheckbox)b).ShowState());

        /// <summary>
        /// FontSize is applied only to the text label; the box label keeps its own size.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CustomCheckbox), 14d,
                propertyChanged: (b, o, n) => ((CustomCheckbox)b)._label.FontSize = (double)n);

        private readonly Label _box;
        private readonly Label _label;

        public CustomCheckbox()
        {
            Orientation = StackOrientation.Horizontal;
            _box = new Label { TextColor = Color.FromHex("cf213a"), VerticalOptions = LayoutOptions.Center };
            _label = new Label { TextColor = Color.FromHex("a8a7a8"), VerticalOptions = LayoutOptions.Center };
            Children.Add(_box);
            Children.Add(_label);
            // The change callback does not run for the default false, so the unchecked box is
            // drawn here at construction; without this call the box label would be blank until
            // IsChecked first changes.
            ShowState();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        private void ShowState()
        {
            // Picks one of two box characters, the first for true and the second for false.
            _box.Text = IsChecked ? "\u2611" : "\u2610";
        }
    }
}
