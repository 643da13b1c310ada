/*
 * Defines the JSON shapes for a login exchange: a request with a role and credential fields, and a
 * response with a success flag, an optional error and an optional user record. Each property is
 * tied to a fixed camelCase JSON name, so renaming a C# parameter leaves the wire format
 * unchanged.
 */
using System.Text.Json.Serialization;

namespace SchoolApp.Services;

public sealed record AuthLoginRequest(
    [property: JsonPropertyName("role")]        string Role,
    [property: JsonPropertyName("admissionNo")] string AdmissionNo,
    [property: JsonPropertyName("mobile")]      string Mobile,
    [property: JsonPropertyName("username")]    string Username,
    [property: JsonPropertyName("password")]    string Password);

/// <summary>
/// Error and User are nullable, so either may be missing from the JSON and deserialize as null.
/// </summary>
public sealed record AuthLoginResponse(
    [property: JsonPropertyName("success")] bool    Success,
    [property: JsonPropertyName("error")]   string? Error,
    [property: JsonPropertyName("user")]    AuthUser? User);

/// <summary>
/// The IDs are long values.
/// </summary>
public sealed record AuthUser(
    [property: JsonPropertyName("role")]        string Role,
    [property: JsonPropertyName("accountId")]   long   AccountId,
    [property: JsonPropertyName("accountName")] string AccountName,
    [property: JsonPropertyName("classId")]     long   ClassId,
    [property: JsonPropertyName("sectionId")]   long   SectionId,
    [property: JsonPropertyName("className")]   string ClassName,
    [property: JsonPropertyName("sectionName")]  string SectionName,
    [property: JsonPropertyName("regnNo")]      string RegnNo,
    [property: JsonPropertyName("mobile")]      string Mobile);
