/*
 * Holds four device strings, none initialized, so each starts null.
 */
namespace Forms.Common.User
{
    public class DeviceModel
    {

        public string Token { get; set; }
        public string OS { get; set; }
        public string Model { get; set; }
        public string AppVersion { get; set; }
    }
}
