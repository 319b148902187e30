using Xamarin.Forms;

namespace SOLNONEX.Firearm
{
    /// <summary>
    /// Lays its children out in rows that wrap to the next line.
    /// </summary>
    public class WrapLayout : FlexLayout
    {
        public WrapLayout()
        {
            Wrap = FlexWrap.Wrap;
            Direction = FlexDirection.Row;
            JustifyContent = FlexJustify.Center;
        }
    }
}
