// Stand-in for the phone platform: the services that a platform gives Xamarin.Forms, done plainly
// for a console. Timers and main-thread calls go to the host's UI loop.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SOLNONEX.Firearm.PhoneHost
{
    public class HostPlatformServices : IPlatformServices
    {
        private readonly UiLoop _loop;
        private readonly TextWriter _output;

        public HostPlatformServices(UiLoop loop, TextWriter output)
        {
            _loop = loop;
            _output = output;
        }

        public bool IsInvokeRequired => !_loop.IsUiThread;

        public string RuntimePlatform => "PhoneHost";

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            _loop.Post(_ => action(), null);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => _loop.Post(__ =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }, null));
        }

        public void OpenUriAction(Uri uri)
        {
            _output.WriteLine("open " + uri);
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Header: return 24;
                case NamedSize.Title: return 22;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Caption: return 11;
                default: return 14;
            }
        }

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// Any colour name gives Color.Default in this stub, where a real platform looks the name
        /// up among its system colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Ticker CreateTicker() => new HostTicker();

        /// <summary>
        /// Every URI gives an empty stream here without fetching anything, unlike the platforms'
        /// services, which download the resource, so a URI image source gets no bytes.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult(Stream.Null);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        /// <summary>Nothing is drawn, so animation frames never tick.</summary>
        private class HostTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }

    /// <summary>The platform's own resources: none beyond the app's.</summary>
    public class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
