/*
 * Exercises the user sync that a device has to pass. Tapping Cargar Usuarios asks for
 * confirmation, and the result depends on the LORDATRO row for TEST-DEVICE-1. With no row a
 * validation popup opens; with Valido 0 the sync stops; with Valido 1 the INTGRADO users download
 * and can log in. Seeds placed in the Start callback exist before the app starts, and start-up
 * already loads users once, as the offline and dropped-table tests show.
 */
using System;
using System.Linq;
using LordaTro.Views;
using Xamarin.Forms.StandIn;
using Xunit;

namespace LordaTro.Tests
{
    /// <summary>J2, J5 and J1 against the SQL Server stand-in: the user sync behind the device gate.</summary>
    public class DeviceGateTests
    {
        /// <summary>
        /// Only the first user is both active and in company 1; the approved-device test shows only
        /// that cedula reaching the phone, so the deleted user and the company-2 user are left out.
        /// </summary>
        static void ServerUsers() => TestPhone.Exec("INTGRADO",
            "INSERT INTO SEG_USUARIOS (CODIGO,NOMBRE,PASSWORD,CORREO,CEDULA,ID_COMPANIA,ELIMINADO,ID_ROL) VALUES " +
            "('7','Ana Mora','clave','ana@example.com','101110111',1,0,20)," +
            "('8','Luis Soto','x','luis@example.com','202220222',1,1,20)," +
            "('9','Eva Rojas','y','eva@example.com','303330333',2,0,20)");

        /// <summary>
        /// The device row's cedula is the active user's, the one later used to log in.
        /// </summary>
        static void Device(bool valido) => TestPhone.Exec("LORDATRO",
            $"INSERT INTO LordaTro_Validar_Dispositivo (Dispositivo,CedulaUsuario,Marca,Valido) VALUES ('TEST-DEVICE-1','101110111','StandIn',{(valido ? 1 : 0)})");

        static void SyncUsers(PhoneStandIn.Phone phone)
        {
            phone.Tap("Cargar Usuarios");
            Assert.Equal("Desea sincronizar los Usuarios", phone.Alert());
            phone.Answer("si");
        }

        [Fact]
        public void J2_J5_an_unknown_device_asks_for_validation()
        {
            var phone = TestPhone.Start();
            SyncUsers(phone);
            Assert.IsType<Popup_Validar_Dispositivo>(phone.Popup);
            phone.Type("txtCedula", "101110111");
            phone.Tap("Validar");
            Assert.Equal("La solicitud de validación del dispositivo se envió correctamente.", phone.Alert());
            var row = TestPhone.Exec("LORDATRO", "SELECT Dispositivo, CedulaUsuario, Marca, Valido FROM LordaTro_Validar_Dispositivo").Rows.Single();
            // The request stores the device, the typed cedula and the brand, with Valido false
            // until someone approves it.
            Assert.Equal(new object[] { "TEST-DEVICE-1", "101110111", "StandIn", false }, row);
        }

        [Fact]
        public void J2_a_pending_device_gets_no_users()
        {
            var phone = TestPhone.Start(() => { ServerUsers(); Device(false); });
            // Clears any users that start-up loaded, so the empty check proves this sync added
            // none.
            App.Database.DeleteTodasUSUARIOSAsync().Wait();
            SyncUsers(phone);
            Assert.Equal("Su dispositivo está pendiente de validar.", phone.Alert());
            Assert.Empty(App.Database.GetUSUARIOSAsync().Result);
        }

        [Fact]
        public void J2_J1_an_approved_device_downloads_the_users_who_then_log_in()
        {
            var phone = TestPhone.Start(() => Device(true));
            // Seeding after Start shows that the users are read from the server when Cargar
            // Usuarios is tapped.
            ServerUsers();
            SyncUsers(phone);
            // A successful sync leaves no alert pending.
            Assert.Null(phone.Alert);
            Assert.Equal(new[] { "101110111" }, App.Database.GetUSUARIOSAsync().Result.Select(u => u.CEDULA));

            phone.Type("txtusuario", "101110111");
            phone.Type("txtcontrasena", "clave");
            // The password checked is the one downloaded from SEG_USUARIOS.
            phone.Tap("Ingresar");
            Assert.IsType<Frm_CARGA_RUTA_CEDI>(phone.Page);
        }

        [Fact]
        public void J2_offline_says_there_is_no_internet_and_keeps_the_users()
        {
            var phone = TestPhone.Start(() => { ServerUsers(); Device(true); });
            // Set after Start, so start-up has already downloaded the users; the failed sync only
            // shows a toast and leaves them in place.
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            SyncUsers(phone);
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Last());
            Assert.Equal(new[] { "101110111" }, App.Database.GetUSUARIOSAsync().Result.Select(u => u.CEDULA));
        }

        [Fact]
        public void A_statement_the_server_refuses_reaches_the_page_as_an_error()
        {
            // With the table dropped before start-up, the start-up user load itself fails and
            // raises the alert without any tap.
            var phone = TestPhone.Start(() => TestPhone.Exec("INTGRADO", "DROP TABLE SEG_USUARIOS"));
            Assert.Equal("Error al cargar los Usuarios, verificar internet", phone.Alert());
        }
    }
}
