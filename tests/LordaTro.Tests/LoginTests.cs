/*
 * Drives the login page through a scripted phone. Most tests start the app with an optional
 * seeding action, type into named fields, tap labelled controls, and then read alerts, the current
 * page and the session row. The server-address and clock-offset tests work differently: they
 * create a new data folder and run the app on it with a script of taps, answers and typed values.
 * They then open that folder's database file directly to check what the settings page stored.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LordaTro.Clases;
using LordaTro.Views;
using Xamarin.Forms.StandIn;
using Xunit;

namespace LordaTro.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Blocks until the local user list holds one user whose cedula and password match what the
        /// successful login types. It is passed to TestPhone.Start as the seeding action, so the
        /// row is written by the time the test taps Ingresar.
        /// </summary>
        static void StoreUser() => App.Database.SaveUSUARIOSAsync(new Cls_USUARIOS
        { CODIGO = "7", NOMBRE = "Ana Mora", CEDULA = "101110111", PASSWORD = "clave", CORREO = "ana@example.com" }).Wait();

        [Fact]
        public void Start_shows_login_with_the_device_id()
        {
            var phone = TestPhone.Start();
            Assert.IsType<LOGIN>(phone.Page);
            // The title shows the device id that the phone reports. The same id is expected in the
            // session row after a successful login.
            Assert.Contains("titleDeviceId: TEST-DEVICE-1", phone.Screen());
        }

        [Fact]
        public void J1_login_refuses_an_empty_user_list()
        {
            var phone = TestPhone.Start();
            phone.Tap("Ingresar");
            // With no stored users, Ingresar raises this alert on its own, so no fields need to be
            // filled first.
            Assert.StartsWith("Lista de usuarios vacía", phone.Alert());
        }

        [Fact]
        public void J1_login_checks_the_password_then_opens_the_route_page()
        {
            var phone = TestPhone.Start(StoreUser);
            phone.Type("txtusuario", "101110111");
            phone.Type("txtcontrasena", "otra");
            phone.Tap("Ingresar");
            // The wrong password is tried first. Answering Ok dismisses the alert so the second
            // attempt runs on the same login page.
            Assert.Equal("Verifique su usuario/contraseña", phone.Alert());
            phone.Answer("Ok");

            phone.Type("txtcontrasena", "clave");
            phone.Tap("Ingresar");
            Assert.IsType<Frm_CARGA_RUTA_CEDI>(phone.Page);
            // Row id 0 is where a successful login writes the session. The tuple checks the user's
            // CODIGO, the reported device id and the company code "00".
            var session = App.Database.Get_USUARIO_SQLITE_Async(0).Result;
            Assert.Equal(("7", "TEST-DEVICE-1", "00"), (session.IDUSUARIOINTEGRADO, session.IDDispositivo, session.Compania));
        }

        [Fact]
        public void J3_J4_links_open_outside_the_app()
        {
            var phone = TestPhone.Start(StoreUser);
            phone.Tap("Descargar Versión");
            phone.Tap("Nornetra");
            // Host.Opened records each external open in tap order, one as a browser launch and one
            // as a plain link.
            Assert.Equal(new[] { "browser http://nornetra.appsnornetra.example/Descargas/LordaTro.zip", "link http://nornetra.appsnornetra.example/" },
                         Host.Opened);
        }

        /// <summary>
        /// Opens the database file inside the given folder. The true argument is sqlite-net's
        /// storeDateTimeAsTicks flag. Each caller wraps it in using so the file is closed before
        /// the next run opens it.
        /// </summary>
        static SQLite.SQLiteConnection ChildDatabase(string folder)
            => new SQLite.SQLiteConnection(Path.Combine(folder, "NornetraLordaTro.db3"), true);

        /// <summary>
        /// Prefixes every script with tapping the config image and answering "si", which reaches
        /// the server settings page. The caller's steps are appended after that.
        /// </summary>
        static string OpenServerPage(string folder, params string[] then)
            => TestPhone.RunChild(folder, new[] { "tap config.png", "answer si" }.Concat(then).ToArray());

        [Fact]
        public void J10_server_address_is_checked_stored_and_used_at_the_next_start()
        {
            // The Single() checks below expect exactly one connection row, which this new folder
            // gives.
            TestPhone.NewDataFolder();
            var folder = TestPhone.DataFolder;
            // Port 0 lets the operating system pick a free loopback port. That port is read back
            // and typed as "host,port", so the stored server points at this listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;

            var output = OpenServerPage(folder, "tap Guardar", "answer OK", "type txtServidor 127.0.0.1," + port, "tap Guardar", "answer OK", "wait");
            Assert.Contains("Debe ingresar la IP del servidor secundario.", output);
            using (var db = ChildDatabase(folder))
                Assert.Equal("127.0.0.1," + port, db.Table<Cls_Conexion>().Single().SERVIDOR);

            // The accept is started before the app runs again, so a connection made at start-up is
            // caught. The test fails if none arrives within 30 seconds.
            var accepting = listener.AcceptTcpClientAsync();
            TestPhone.RunChild(folder, "wait");
            Assert.True(accepting.Wait(30000), "the app did not connect to the stored server");
            listener.Stop();
        }

        [Fact]
        public void J11_J12_preset_servers()
        {
            TestPhone.NewDataFolder();
            var folder = TestPhone.DataFolder;
            // The first preset writes its own fixed server into the single connection row.
            OpenServerPage(folder, "tap ICE", "answer OK", "wait");
            using (var db = ChildDatabase(folder))
                Assert.Equal("203.0.113.107", db.Table<Cls_Conexion>().Single().SERVIDOR);
            using (var db = ChildDatabase(folder))
            {
                // The row is reset to the default server before the second preset is tried. That
                // preset then leaves the table empty.
                db.DeleteAll<Cls_Conexion>();
                db.Insert(new Cls_Conexion { SERVIDOR = TestPhone.Server });
            }
            OpenServerPage(folder, "tap TIGO", "answer OK", "wait");
            using (var db = ChildDatabase(folder))
                Assert.Empty(db.Table<Cls_Conexion>().ToList());
        }

        [Fact]
        public void J13_clock_offset_must_be_a_number()
        {
            TestPhone.NewDataFolder();
            var folder = TestPhone.DataFolder;
            // Guardar#2 picks the second control with that label. Typing a word must give the
            // invalid-value message, and the numeric retry stores 2 in the single clock-offset
            // row.
            var output = OpenServerPage(folder, "toggle CheHoras", "type txtCantidadHoras dos", "tap Guardar#2", "answer OK",
                                        "type txtCantidadHoras 2", "tap Guardar#2", "answer OK", "wait");
            Assert.Contains("Valor invalido.", output);
            using (var db = ChildDatabase(folder))
                Assert.Equal(2, db.Table<Cls_Actualiza_Hora>().Single().CantidadHoras);
        }
    }
}
