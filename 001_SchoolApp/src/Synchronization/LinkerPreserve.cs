/*
 * Names the two Akavache SQLite blob cache types through typeof in a static constructor, so
 * compiled code references them directly.
 */
#nullable disable

namespace SchoolApp.Synchronization
{
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // Akavache.Sqlite3
            _ = typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName;
            _ = typeof(Akavache.Sqlite3.SQLiteEncryptedBlobCache).FullName;
        }
    }
}
