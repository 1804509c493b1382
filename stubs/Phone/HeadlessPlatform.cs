// Stand-in for the phone's Xamarin.Forms platform: what Forms needs to run pages with no renderer,
// and the main thread's queue, which the phone host pumps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class HeadlessPlatform : IPlatformServices
    {
        readonly BlockingCollection<Action> mainQueue = new BlockingCollection<Action>();

        public HeadlessPlatform() => RequestWatch.Start();

        /// <summary>
        /// This reports false on every thread, whereas a real platform reports true when called off
        /// its UI thread.
        /// </summary>
        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => mainQueue.Add(action);

        /// <summary>
        /// Runs the main thread's work until none has come for <paramref name="quiet"/> while no
        /// request to the server is open and no background work waits.
        /// </summary>
        public void Pump(TimeSpan quiet)
        {
            while (true)
            {
                while (mainQueue.TryTake(out var action, quiet))
                    action();
                if (RequestWatch.Open == 0 && ThreadPool.PendingWorkItemCount == 0)
                    return;
            }
        }

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;
        public Ticker CreateTicker() => new IdleTicker();
        public string GetHash(string input) => GetMD5Hash(input);
        /// <summary>
        /// This is not an MD5 digest as on a real platform but eight hex digits from
        /// string.GetHashCode, which .NET may change between runs.
        /// </summary>
        public string GetMD5Hash(string input) => input.GetHashCode().ToString("x8");
        /// <summary>
        /// Every download yields an empty stream here; a real platform fetches the URI.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
        public IIsolatedStorageFile GetUserStoreForApplication() => new NoImageCache();
        public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] " + uri);
        /// <summary>
        /// Device.StartTimer callbacks never run in this stub, unlike a real platform, which calls
        /// them each interval until they return false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) { }
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        // Remote images are never fetched for the text screen, so their cache stays empty.
        class NoImageCache : IIsolatedStorageFile
        {
            public Task CreateDirectoryAsync(string path) => Task.CompletedTask;
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(false);
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(false);
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(DateTimeOffset.MinValue);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new MemoryStream());
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new MemoryStream());
        }

        // Animations never tick on the text screen.
        class IdleTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }
    }

    // Counts the app's HTTP requests that have not been answered yet.
    class RequestWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static int Open;

        public static void Start() => DiagnosticListener.AllListeners.Subscribe(new RequestWatch());

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref Open);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref Open);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
