using Xamarin.Forms;

namespace SOLNONEX.Firearm
{
    /// <summary>
    /// An overlay with a running activity indicator, shown while the page waits.
    /// </summary>
    public class CustomLoader : Grid
    {
        public CustomLoader()
        {
            Children.Add(new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
        }
    }
}
