// Stand-in for FirebaseStorage.net (assembly Firebase.Storage): a bucket client that uploads, finds
// the download address of and deletes one object, over the storage service's REST interface.
// The object path is built from Child(...) segments joined with '/'.

using System.Net.Http;
using System.Text.Json;

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        static readonly HttpClient _Client = new HttpClient();

        public FirebaseStorage(string storageBucket)
        {
            StorageBucket = storageBucket;
        }

        public string StorageBucket { get; }

        internal HttpClient Client => _Client;

        /// <summary>
        /// Objects of the bucket are addressed under this URL, e.g. {base}/{escaped path}.
        /// </summary>
        internal string ObjectsUrl => $"https://firebasestorage.googleapis.com/v0/b/{StorageBucket}/o";

        public FirebaseStorageReference Child(string childRoot)
        {
            return new FirebaseStorageReference(this, childRoot);
        }
    }

    public class FirebaseStorageReference
    {
        readonly FirebaseStorage _Storage;
        readonly List<string> _Children;

        internal FirebaseStorageReference(FirebaseStorage storage, string childRoot)
        {
            _Storage = storage;
            _Children = new List<string> { childRoot };
        }

        public FirebaseStorageReference Child(string name)
        {
            _Children.Add(name);
            return this;
        }

        string ObjectUrl => $"{_Storage.ObjectsUrl}/{Uri.EscapeDataString(string.Join("/", _Children))}";

        /// <summary>
        /// Uploads the stream as the object and returns its download address.
        /// </summary>
        public async Task<string> PutAsync(Stream stream)
        {
            var name = string.Join("/", _Children);
            using var content = new StreamContent(stream);
            using var response = await _Storage.Client.PostAsync($"{_Storage.ObjectsUrl}?name={Uri.EscapeDataString(name)}", content);
            response.EnsureSuccessStatusCode();
            return DownloadUrl(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Reads the object's metadata and returns its download address.
        /// </summary>
        public async Task<string> GetDownloadUrlAsync()
        {
            using var response = await _Storage.Client.GetAsync(ObjectUrl);
            response.EnsureSuccessStatusCode();
            return DownloadUrl(await response.Content.ReadAsStringAsync());
        }

        public async Task DeleteAsync()
        {
            using var response = await _Storage.Client.DeleteAsync(ObjectUrl);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The download address is the object's URL with alt=media and its first download token.
        /// </summary>
        string DownloadUrl(string metadataJson)
        {
            using var metadata = JsonDocument.Parse(metadataJson);
            var tokens = metadata.RootElement.TryGetProperty("downloadTokens", out var t) ? t.GetString() : null;
            var token = tokens?.Split(',')[0];
            return string.IsNullOrEmpty(token) ? $"{ObjectUrl}?alt=media" : $"{ObjectUrl}?alt=media&token={token}";
        }
    }
}
