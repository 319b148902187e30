using Xamarin.Forms;

namespace SOLNONEX.Firearm
{
    /// <summary>
    /// An Entry; a platform renderer draws it without its border.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
