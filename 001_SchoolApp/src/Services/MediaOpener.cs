namespace SchoolApp.Services;

/// <summary>Opens a file the school's site serves (a path under its base URL) with the phone's launcher.</summary>
public static class MediaOpener
{
    public static Task OpenAsync(string baseUrl, string filePath)
        => Launcher.Default.OpenAsync($"{baseUrl.TrimEnd('/')}/{filePath.TrimStart('/')}");
}
