namespace SchoolApp.Services;

/// <summary>What TokenService.ResolveAsync read from the resolver: the school's URL and database, or why not.</summary>
public sealed record TokenResolveResult(bool Ok, string? BaseUrl, string? Server, string? Database, string? Username, string? Password, string? ErrorMessage = null)
{
    public static TokenResolveResult Fail(string message) => new(false, null, null, null, null, null, message);
}
