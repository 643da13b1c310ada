// Stand-in for Akavache (packages Akavache, Akavache.Sqlite3): a key/value object cache kept on
// disk. Each cache is a folder; each key is one file holding the key and the object as JSON.
// The "encrypted" cache keeps the same format: nothing is encrypted here.

using System.Diagnostics;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache : IDisposable
    {
        /// <summary>Signals once the cache has been disposed and written out.</summary>
        IObservable<Unit> Shutdown { get; }

        IObservable<IEnumerable<string>> GetAllKeys();
        IObservable<Unit> Flush();
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateAll();
        IObservable<Unit> Vacuum();
        IObservable<T> GetObject<T>(string key);
        IObservable<DateTimeOffset?> GetCreatedAt(string key);
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);
    }

    public interface ISecureBlobCache : IBlobCache
    {
    }

    /// <summary>
    /// A cache kept in a folder: one file a key, named by a hash of the key, holding a JSON entry
    /// with the key, the expiry and the value.
    /// </summary>
    public class FolderBlobCache : ISecureBlobCache
    {
        class Entry
        {
            public string Key { get; set; }
            public DateTimeOffset CreatedAt { get; set; }
            public DateTimeOffset? Expiration { get; set; }
            public string Value { get; set; }
        }

        static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// <summary>Each operation is an activity, so a host can tell when the cache is at work.</summary>
        static readonly ActivitySource Source = new ActivitySource("Akavache");

        readonly object _Gate = new object();
        Task _Last = Task.CompletedTask;
        readonly AsyncSubject<Unit> _Shutdown = new AsyncSubject<Unit>();
        bool _Disposed;

        public FolderBlobCache(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string Folder { get; }

        public IObservable<Unit> Shutdown => _Shutdown;

        string FileOf(string key)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return Path.Combine(Folder, Convert.ToHexString(hash) + ".json");
        }

        /// <summary>
        /// Runs the work after every earlier operation of this cache, on the task pool, so a read
        /// sees every write asked for before it, awaited or not.
        /// </summary>
        IObservable<T> Run<T>(Func<T> work)
        {
            Task<T> task;
            lock (_Gate)
            {
                if (_Disposed)
                    return Observable.Throw<T>(new ObjectDisposedException(nameof(FolderBlobCache)));
                var caller = Activity.Current;
                var activity = Source.StartActivity("cache");
                Activity.Current = caller;
                task = _Last.ContinueWith(_ =>
                {
                    try { return work(); }
                    finally { activity?.Stop(); }
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
                _Last = task;
            }
            return task.ToObservable();
        }

        Entry Read(string file)
        {
            var entry = JsonConvert.DeserializeObject<Entry>(File.ReadAllText(file));
            if (entry?.Expiration != null && entry.Expiration.Value < DateTimeOffset.Now)
            {
                File.Delete(file);
                return null;
            }
            return entry;
        }

        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            return Run<IEnumerable<string>>(() => Directory.EnumerateFiles(Folder, "*.json")
                .Select(Read)
                .Where(x => x != null)
                .Select(x => x.Key)
                .ToList());
        }

        public IObservable<T> GetObject<T>(string key)
        {
            return Run(() =>
            {
                var file = FileOf(key);
                var entry = File.Exists(file) ? Read(file) : null;
                if (entry == null)
                    throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
                return JsonConvert.DeserializeObject<T>(entry.Value, SerializerSettings);
            });
        }

        /// <summary>When the entry was written; null when there is none.</summary>
        public IObservable<DateTimeOffset?> GetCreatedAt(string key)
        {
            return Run(() =>
            {
                var file = FileOf(key);
                var entry = File.Exists(file) ? Read(file) : null;
                return entry?.CreatedAt;
            });
        }

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            var json = JsonConvert.SerializeObject(value, SerializerSettings);
            // Observable.Start runs the write at once, as callers may not wait for it.
            return Run(() =>
            {
                var entry = new Entry { Key = key, CreatedAt = DateTimeOffset.Now, Expiration = absoluteExpiration, Value = json };
                var file = FileOf(key);
                var temp = file + ".tmp";
                File.WriteAllText(temp, JsonConvert.SerializeObject(entry));
                File.Move(temp, file, true);
                return Unit.Default;
            });
        }

        public IObservable<Unit> Invalidate(string key)
        {
            return Run(() =>
            {
                File.Delete(FileOf(key));
                return Unit.Default;
            });
        }

        public IObservable<Unit> InvalidateAll()
        {
            return Run(() =>
            {
                foreach (var file in Directory.EnumerateFiles(Folder, "*.json"))
                    File.Delete(file);
                return Unit.Default;
            });
        }

        public IObservable<Unit> Vacuum()
        {
            // Drops the entries whose time is up.
            return Run(() =>
            {
                foreach (var file in Directory.EnumerateFiles(Folder, "*.json"))
                    Read(file);
                foreach (var file in Directory.EnumerateFiles(Folder, "*.tmp"))
                    File.Delete(file);
                return Unit.Default;
            });
        }

        public IObservable<Unit> Flush()
        {
            // Every write goes to disk when it is made, so there is nothing left to write.
            return Run(() => Unit.Default);
        }

        public void Dispose()
        {
            Task pending;
            lock (_Gate)
            {
                if (_Disposed)
                    return;
                _Disposed = true;
                pending = _Last;
            }
            // Shutdown signals once the operations asked for before Dispose are done.
            pending.ContinueWith(_ =>
            {
                _Shutdown.OnNext(Unit.Default);
                _Shutdown.OnCompleted();
            }, TaskScheduler.Default);
        }
    }

    public static class BlobCache
    {
        static string _ApplicationName;
        static ISecureBlobCache _Secure;

        /// <summary>The name of the app; the shared caches are kept in a folder of this name.</summary>
        public static string ApplicationName
        {
            get => _ApplicationName ?? throw new Exception("Make sure to set BlobCache.ApplicationName on startup");
            set => _ApplicationName = value;
        }

        public static IScheduler TaskpoolScheduler { get; set; } = System.Reactive.Concurrency.TaskPoolScheduler.Default;

        /// <summary>Where the shared caches are kept.</summary>
        public static IFilesystemProvider FilesystemProvider { get; set; } = new AndroidFilesystemProvider();

        /// <summary>The cache for secrets (cookies, tokens), kept in the provider's secret folder.</summary>
        public static ISecureBlobCache Secure
        {
            get
            {
                if (_Secure == null)
                {
                    var folder = Path.Combine(FilesystemProvider.GetDefaultSecretCacheDirectory(), "secret");
                    Interlocked.CompareExchange(ref _Secure, new FolderBlobCache(folder), null);
                }
                return _Secure;
            }
            set => _Secure = value;
        }
    }
}

namespace Akavache.Sqlite3
{
    /// <summary>The app's cache file, kept as a folder named after the file.</summary>
    public class SQLitePersistentBlobCache : FolderBlobCache
    {
        public SQLitePersistentBlobCache(string databaseFile) : base(databaseFile + ".cache")
        {
        }
    }

    /// <summary>The app's "encrypted" cache file, kept as a folder named after the file (not encrypted here).</summary>
    public class SQLiteEncryptedBlobCache : SQLitePersistentBlobCache
    {
        public SQLiteEncryptedBlobCache(string databaseFile) : base(databaseFile)
        {
        }
    }
}
