// Stand-in for Xamarin.Essentials (not available here). The phone's state comes from the phone
// stand-in's settings (environment variables, read at each call): PHONE_NETWORK (on/off),
// PHONE_GPS ("lat,lon", unset or "off" = no fix), PHONE_MANUFACTURER, PHONE_APP_VERSION.
// Links and maps are not opened: they are recorded and shown on the phone's screen.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms.StandIn;

namespace Xamarin.Essentials
{
    static class PhoneSettings
    {
        public static string Get(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(v) ? fallback : v.Trim();
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Only None or Internet is given, chosen from PHONE_NETWORK alone; the library reports the
        /// device's actual access, Local and ConstrainedInternet included.
        /// </summary>
        public static NetworkAccess NetworkAccess
            => PhoneSettings.Get("PHONE_NETWORK", "on").Equals("off", StringComparison.OrdinalIgnoreCase) ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => PhoneSettings.Get("PHONE_MANUFACTURER", "StandIn");
        public static string Model => "Phone";
        /// <summary>
        /// A fixed string here; in Xamarin.Essentials Platform is a DevicePlatform value, not a
        /// string.
        /// </summary>
        public static string Platform => "Android";
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => PhoneSettings.Get("PHONE_APP_VERSION", "1.0");
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; Timestamp = DateTimeOffset.Now; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Latitude: {0}, Longitude: {1}", Latitude, Longitude);
    }

    public class Placemark
    {
        public string CountryName { get; set; }
        public string AdminArea { get; set; }
        public string Thoroughfare { get; set; }
        public string Locality { get; set; }
    }

    public static class Geolocation
    {
        static Location Fix()
        {
            var gps = PhoneSettings.Get("PHONE_GPS", "off");
            var parts = gps.Split(',');
            if (parts.Length != 2) return null;
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Fix());
        /// <summary>
        /// The request's accuracy and timeout are ignored; the result is the same fix as from the
        /// other calls.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Fix());
        public static Task<Location> GetLocationAsync() => Task.FromResult(Fix());
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class LocationWhenInUse : BasePermission { }
        /// <summary>
        /// Checks and requests both give Granted at once with no prompt, unlike the library, which
        /// asks the user and can return Denied.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) { Host.Opened.Add("browser " + uri); return Task.CompletedTask; }
        public static Task OpenAsync(Uri uri) { Host.Opened.Add("browser " + uri); return Task.CompletedTask; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri) { Host.Opened.Add("link " + uri); return Task.CompletedTask; }
        public static Task OpenAsync(string uri) { Host.Opened.Add("link " + uri); return Task.CompletedTask; }
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude)
        {
            Host.Opened.Add(string.Format(CultureInfo.InvariantCulture, "map {0},{1}", latitude, longitude));
            return Task.CompletedTask;
        }
    }
}
