using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLNONEX.Firearm
{
    /// <summary>
    /// Turns a bool into TrueObject or FalseObject, such as a validator's state into an image style.
    /// </summary>
    public class BooleanToObjectConverter<T> : IValueConverter
    {
        public T FalseObject { get; set; }

        public T TrueObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? TrueObject : FalseObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
