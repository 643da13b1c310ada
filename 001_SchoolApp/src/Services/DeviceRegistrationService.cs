using Microsoft.Maui.Devices;
using SchoolApp.Services;

namespace SchoolApp.Services;

/// <summary>
/// Registers the device's FCM token with the server. If Firebase refreshes
/// the token mid-session, it is re-registered via the NotificationService
/// event subscription in the constructor.
/// </summary>
public class DeviceRegistrationService
{
    private readonly DatabaseService    _db;
    private readonly SessionService     _session;
    private readonly NotificationService _notifications;

    public DeviceRegistrationService(
        DatabaseService db,
        SessionService session,
        NotificationService notifications)
    {
        _db            = db;
        _session       = session;
        _notifications = notifications;

        // If Firebase rotates the token while the app is open, re-register so
        // the server always has a valid target.
        _notifications.FcmTokenRefreshed += async (_, token) =>
        {
            // The handler is an async lambda, so an exception thrown here would not return to the
            // event raiser; failures are dropped.
            try { await RegisterAsync(token); } catch { /* best-effort */ }
        };
    }

    /// <summary>
    /// Registers the current device token in the DeviceTokens table and
    /// associates it with the authenticated account + role.
    /// Safe to call repeatedly – uses an upsert.
    /// </summary>
    public async Task RegisterAsync(string? token = null)
    {
        // Without a logged-in account there is nothing to link the token to. A token refreshed
        // before login is not registered by this call.
        if (!_session.IsLoggedIn || _session.AccountId <= 0) return;

        // When no token is passed, the token currently held by NotificationService is used.
        token ??= _notifications.FcmToken;
        if (string.IsNullOrWhiteSpace(token)) return;

        try
        {
            // The upsert is keyed on the token alone. A known token is reassigned to the current
            // account and reactivated, so one device never has two rows.
            await _db.ExecuteAsync(@"
            MERGE DeviceTokens AS tgt
            USING (SELECT @token AS FcmToken) AS src
            ON (tgt.FcmToken = src.FcmToken)
            WHEN MATCHED THEN UPDATE SET
                AccountID   = @accountId,
                Role        = @role,
                Platform    = @platform,
                AppVersion  = @appVersion,
                DeviceModel = @deviceModel,
                IsActive    = 1,
                UpdatedOn   = GETDATE()
            WHEN NOT MATCHED THEN INSERT
                (AccountID, Role, Platform, FcmToken, AppVersion, DeviceModel, IsActive, CreatedOn, UpdatedOn)
                VALUES (@accountId, @role, @platform, @token, @appVersion, @deviceModel, 1, GETDATE(), GETDATE());",
                new Dictionary<string, object>
                {
                    ["accountId"]   = _session.AccountId,
                    ["role"]        = _session.Role,
                    ["platform"]    = DevicePlatform(),
                    ["token"]       = token,
                    ["appVersion"]  = Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString ?? string.Empty,
                    ["deviceModel"] = SafeDeviceModel()
                });
        }
        catch (Exception) { /* best-effort */ }
    }

    /// <summary>
    /// Marks the device token inactive when the user logs out so we stop
    /// sending notifications to a device that no longer holds those credentials.
    /// </summary>
    public async Task UnregisterAsync()
    {
        // There is no session check, so this still works after the session has been cleared. Every
        // row holding this token is deactivated, whatever account it belongs to.
        var token = _notifications.FcmToken;
        if (string.IsNullOrWhiteSpace(token)) return;

        try
        {
            await _db.ExecuteAsync(
                "UPDATE DeviceTokens SET IsActive = 0, UpdatedOn = GETDATE() WHERE FcmToken = @token",
                new Dictionary<string, object> { ["token"] = token });
        }
        catch (Exception) { /* best-effort */ }
    }

    private static string DevicePlatform()
    {
        try
        {
            // Other platforms are recorded as "other". If DeviceInfo throws, "android" is
            // recorded.
            return DeviceInfo.Current.Platform == Microsoft.Maui.Devices.DevicePlatform.Android ? "android"
                 : DeviceInfo.Current.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS    ? "ios"
                 : "other";
        }
        catch { return "android"; }
    }

    private static string SafeDeviceModel()
    {
        try
        {
            var m = DeviceInfo.Current.Manufacturer ?? string.Empty;
            var d = DeviceInfo.Current.Model        ?? string.Empty;
            var s = (m + " " + d).Trim();
            // Capped at 120 characters. An unknown manufacturer and model give an empty string.
            return s.Length > 120 ? s[..120] : s;
        }
        catch { return string.Empty; }
    }
}
