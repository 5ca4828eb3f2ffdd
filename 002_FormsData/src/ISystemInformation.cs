/*
 * Exposes the app version, the current user and the device name as read-only values.
 */
namespace Forms.Data
{
    public interface ISystemInformation
    {
        string VersionNumber { get; }
        string CurrentUser { get; }
        string DeviceName { get; }
    }
}
