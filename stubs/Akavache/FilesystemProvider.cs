// Stand-in for Akavache (package Akavache): the folders the caches are kept in, as MauiProgram
// registers them (IFilesystemProvider, AndroidFilesystemProvider).

using System.Reactive;
using System.Reactive.Linq;

namespace Akavache
{
    public interface IFilesystemProvider
    {
        IObservable<Unit> CreateRecursive(string path);
        IObservable<Unit> Delete(string path);
        string GetDefaultLocalMachineCacheDirectory();
        string GetDefaultRoamingCacheDirectory();
        string GetDefaultSecretCacheDirectory();
    }

    /// <summary>
    /// Keeps the caches under the app's data folder (MAUI's FileSystem.AppDataDirectory), or, where
    /// the platform gives none, under the user's local application data folder.
    /// </summary>
    public class AndroidFilesystemProvider : IFilesystemProvider
    {
        static string AppDataDirectory
        {
            get
            {
                try
                {
                    var directory = Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory;
                    if (!string.IsNullOrEmpty(directory))
                        return directory;
                }
                catch (Exception)
                {
                    // MAUI's plain target has no file system of its own.
                }
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), BlobCache.ApplicationName);
            }
        }

        static string CacheDirectory
        {
            get
            {
                try
                {
                    var directory = Microsoft.Maui.Storage.FileSystem.Current.CacheDirectory;
                    if (!string.IsNullOrEmpty(directory))
                        return directory;
                }
                catch (Exception)
                {
                    // MAUI's plain target has no file system of its own.
                }
                return Path.Combine(AppDataDirectory, "cache");
            }
        }

        public IObservable<Unit> CreateRecursive(string path)
        {
            return Observable.Start(() =>
            {
                Directory.CreateDirectory(path);
                return Unit.Default;
            }, BlobCache.TaskpoolScheduler);
        }

        public IObservable<Unit> Delete(string path)
        {
            return Observable.Start(() =>
            {
                File.Delete(path);
                return Unit.Default;
            }, BlobCache.TaskpoolScheduler);
        }

        public string GetDefaultLocalMachineCacheDirectory() => CacheDirectory;

        public string GetDefaultRoamingCacheDirectory() => AppDataDirectory;

        public string GetDefaultSecretCacheDirectory() => Path.Combine(AppDataDirectory, "Secret");
    }
}
