/*
 * Draws a tappable button as a Grid that holds a stretched image with a white label centred on top
 * of it. Text, FontSize and ImageSource are bindable properties. Each one's change callback copies
 * the new value straight onto the inner label or image, so the children show only what has been
 * set through these properties.
 */
using Xamarin.Forms;

namespace SOLNONEX.Firearm
{
    /// <summary>
    /// A button drawn as an image with a centred label over it. It is tapped through its
    /// GestureRecognizers.
    /// </summary>
    public class CustomButton : Grid
    {
        /// <summary>
        /// The callback runs only when the value changes, so the label stays empty until Text is
        /// set.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomButton), null,
                propertyChanged: (b, o, n) => ((CustomButton)b)._label.Text = (string)n);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CustomButton), 14d,
                propertyChanged: (b, o, n) => ((CustomButton)b)._label.FontSize = (double)n);

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(CustomButton), null,
                propertyChanged: (b, o, n) => ((CustomButton)b)._image.Source = (ImageSource)n);

        private readonly Image _image;
        private readonly Label _label;

        public CustomButton()
        {
            // Aspect.Fill stretches the image over the whole grid cell without keeping its
            // proportions, so the image takes the button's shape.
            _image = new Image { Aspect = Aspect.Fill };
            _label = new Label
            {
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The image is added before the label because later Grid children draw on top; in the
            // other order the image would hide the text.
            Children.Add(_image);
            Children.Add(_label);
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}
