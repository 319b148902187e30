/*
 * Picks a request's verb; the web client sends anything but Post as GET.
 */
namespace SOLNONEX.Firearm.Services.Web
{
    public enum MELDANORHttpMethodType
    {
        Get,
        Post
    }
}
