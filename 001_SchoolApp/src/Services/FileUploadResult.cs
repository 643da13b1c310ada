/*
 * Holds a picked file's name, type and bytes, and an upload result that carries either a stored
 * path or an error message.
 */
namespace SchoolApp.Services;

public sealed record PickedFile(string FileName, string ContentType, byte[] Bytes)
{
    public string ToBase64() => Convert.ToBase64String(Bytes);
    public long SizeBytes => Bytes.Length;
}

public sealed record FileUploadOutcome(bool Ok, string? Path, string? ErrorMessage)
{
    /// <summary>
    /// Ok is true only when Path is set, and Fail always leaves Path null.
    /// </summary>
    public static FileUploadOutcome Success(string path) => new(true, path, null);
    public static FileUploadOutcome Fail(string message) => new(false, null, message);
}
