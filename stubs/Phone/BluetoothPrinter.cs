// Stand-in for the phone's Bluetooth printer (the Android head's IBlueToothService, registered with DependencyService):
// the paired devices are the setting PHONE_PRINTERS (comma-separated names, default "MTP-2"); printing appends the
// text to <name>.txt in PHONE_PRINTER_DIR (default: "printers" under the local application data folder) and echoes
// it on the console. Printing to a device that isn't paired fails, as the Bluetooth connect would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LordaTro.DependencyServices;

namespace PhoneStandIn
{
    public class BluetoothPrinter : IBlueToothService
    {
        static string Setting(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(v) ? fallback : v.Trim();
        }

        public static string Folder => Setting("PHONE_PRINTER_DIR", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "printers"));

        public IList<string> GetDeviceList()
            => Setting("PHONE_PRINTERS", "MTP-2").Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToList();

        public Task Print(string deviceName, string text)
        {
            if (deviceName == null || !GetDeviceList().Contains(deviceName))
                return Task.FromException(new IOException($"Bluetooth: the device '{deviceName}' is not paired; could not connect."));
            Directory.CreateDirectory(Folder);
            File.AppendAllText(Path.Combine(Folder, deviceName + ".txt"), text);
            Console.Write($"(printer {deviceName})\n{text}");
            return Task.CompletedTask;
        }

        public Task PrintArreglo(string deviceName, List<string> text) => Print(deviceName, string.Concat(text.Select(l => l + "\n")));
    }
}
