// Stand-in for the Android head's platform services (what MainActivity registers with DependencyService: the
// Bluetooth printer, BluetoothPrinter.cs), and the phone's provisioning: the app's server setting points at this
// machine (PHONE_SERVER, default 127.0.0.1) whenever the app has none stored, so the fixed addresses in the code
// are never contacted.
using System;
using LordaTro.Clases;

namespace PhoneStandIn
{
    static class Platform
    {
        public static void Register()
        {
            // The local application data folder (XDG_DATA_HOME) made first, so the app's file lands there on a new phone.
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            Xamarin.Forms.DependencyService.Register<LordaTro.DependencyServices.IBlueToothService, BluetoothPrinter>();
            if (LordaTro.App.Database.GetListaServidorAsync().Result.Count == 0)
            {
                var server = Environment.GetEnvironmentVariable("PHONE_SERVER");
                LordaTro.App.Database.SaveServidoresAsync(new Cls_Conexion { SERVIDOR = string.IsNullOrWhiteSpace(server) ? "127.0.0.1" : server.Trim() }).Wait();
            }
        }
    }
}
