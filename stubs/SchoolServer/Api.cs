// Stand-in for the school web API the app calls: the wire format every endpoint shares. GET and
// POST-as-params carry the fields in the query string, POST carries a JSON body; every answer is
// JSON written with Newtonsoft (PascalCase names, enums as numbers).
using Newtonsoft.Json;

namespace SchoolServer;

public static class Api
{
    public static IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

    /// <summary>
    /// The request's JSON body, or the type's default when it is not JSON of that type.
    /// </summary>
    public static async Task<T> Body<T>(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        try
        {
            return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
        }
        catch (JsonException)
        {
            return default;
        }
    }
}
