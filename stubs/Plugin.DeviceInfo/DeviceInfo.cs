// Stand-in for Plugin.DeviceInfo (Xam.Plugin.DeviceInfo, not available here): the device id is the
// phone stand-in's setting PHONE_DEVICE_ID.
using System;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        sealed class Phone : Abstractions.IDeviceInfo
        {
            public string Id
            {
                get
                {
                    var id = Environment.GetEnvironmentVariable("PHONE_DEVICE_ID");
                    return string.IsNullOrWhiteSpace(id) ? "PHONE-0001" : id.Trim();
                }
            }
        }

        public static Abstractions.IDeviceInfo Current { get; } = new Phone();
    }
}
