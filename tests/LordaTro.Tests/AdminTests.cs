using System;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XamarinForms.DataGrid;
using LordaTro.Clases;
using LordaTro.Views;
using PhoneStandIn;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;
using Xunit;

namespace LordaTro.Tests
{
    /// <summary>The admin page EJEMPLO ("SEGURIDAD": J88-J91), frmVerCatalogos (J92), FrmCambiaPass (J93) and the remaining flyout pages (J94, J95, REGISTRO, Cambio Contadores, Rutas).</summary>
    public class AdminTests
    {
        /// <summary>
        /// The stored session row, read synchronously. It is null after deleting the session user,
        /// wiping the data or changing the password.
        /// </summary>
        static Cls_USUARIO_SQLITE Session => App.Database.Get_USUARIO_SQLITE_Async(0).Result;

        /// <summary>The users LOGIN's sync stored, and a route and a client a sync stored.</summary>
        static void LocalCatalogs()
        {
            // Fills the local catalogues directly, without a sync. CambiaPass later types this
            // user's cédula and password, the Rutas page lists this route, and J92 finds this
            // client in the grid.
            App.Database.SaveUSUARIOSAsync(new Cls_USUARIOS { CODIGO = "7", NOMBRE = "Ana Mora", PASSWORD = "clave", CEDULA = "101110111" }).Wait();
            App.Database.SaveRUTASAsync(new Cls_RUTAS { CODIGORUTA = "R01", NOMBRERUTA = "Ruta Norte" }).Wait();
            App.Database.SaveCLIENTESAsync(new Cls_CLIENTES { CODIGO = "2001", NOMBRE = "Hotel Sol" }).Wait();
        }

        static Phone Seguridad()
        {
            // The seed runs as the phone starts, so the security page opens on a logged-in session
            // with these catalogues already stored.
            var phone = TestPhone.Start(() => { Seed.LoggedIn(1, "R01"); LocalCatalogs(); });
            phone.Open("SEGURIDAD");
            return phone;
        }

        static void Unlock(Phone phone)
        {
            phone.Type("txtContrasena", "SUPPORT_PASSWORD_PLACEHOLDER");
            phone.Tap("Mostrar Configuración");
        }

        [Fact]
        public void J88_only_the_support_password_shows_the_admin_menu()
        {
            var phone = Seguridad();
            // The user's own password is not the support password, so an alert is shown and the
            // admin buttons stay absent; Find throws ArgumentException for them.
            phone.Type("txtContrasena", "clave");
            phone.Tap("Mostrar Configuración");
            Assert.Equal("Contraseña incorrecta", phone.Alert());
            phone.Answer("OK");
            Assert.Throws<ArgumentException>(() => phone.Find<Button>("borrar todo"));

            Unlock(phone);
            Assert.True(phone.Find<Button>("borrar todo").IsVisible);
            // .NET stores string literals as UTF-16 in an assembly, so this checks that the
            // support password does not appear as a literal in the app's assembly.
            Assert.Equal(-1, File.ReadAllBytes(typeof(App).Assembly.Location).AsSpan().IndexOf(Encoding.Unicode.GetBytes("SUPPORT_PASSWORD_PLACEHOLDER")));
        }

        [Fact]
        public void J89_delete_the_session_user()
        {
            var phone = Seguridad();
            Assert.Single(phone.Find<ListView>("lsvDetalle").Rows);
            Unlock(phone);
            phone.Tap("borrar usuario");
            phone.Answer("si");
            Assert.Null(Session);
            Assert.Empty(phone.Find<ListView>("lsvDetalle").Rows);
            // Only the session row goes; the user catalogue still holds its single user.
            Assert.Single(App.Database.GetUSUARIOSAsync().Result);
        }

        [Fact]
        public void J90_wipe_the_local_data()
        {
            var phone = Seguridad();
            Unlock(phone);
            phone.Tap("borrar todo");
            phone.Answer("si");
            Assert.Null(Session);
            Assert.Empty(App.Database.GetUSUARIOSAsync().Result);
            Assert.Empty(App.Database.GetRUTASAsync().Result);
            Assert.Empty(App.Database.GetCLIENTESAsync().Result);
            // The wipe empties users, routes and clients but keeps exactly one server entry, the
            // test server.
            Assert.Equal(TestPhone.Server, App.Database.GetListaServidorAsync().Result.Single().SERVIDOR);
        }

        [Fact]
        public void J91_drop_the_local_tables()
        {
            var phone = Seguridad();
            Unlock(phone);
            phone.Tap("borrar tablas");
            // .Result wraps the failure in an AggregateException, so the missing-table message
            // comes from its inner exception.
            Assert.Contains("no such table", Assert.ThrowsAny<Exception>(() => App.Database.GetUSUARIOSAsync().Result).InnerException.Message);
        }

        [Fact]
        public void J92_browse_a_local_table()
        {
            var phone = Seguridad();
            Unlock(phone);
            phone.Tap("Ver Catalogos");
            Assert.IsType<frmVerCatalogos>(phone.Page);
            // Picking a table name loads that table into the grid. Here it holds the one stored
            // client, and its NOMBRE column gets width 300.
            phone.Pick("Tabla", "Cls_CLIENTES");
            var grid = phone.Find<DataGridView>("grid");
            Assert.Equal("Hotel Sol", ((System.Collections.Generic.List<Cls_CLIENTES>)grid.ItemsSource).Single().NOMBRE);
            Assert.Contains(grid.Columns, c => c.FieldName == "NOMBRE" && c.Width == 300);
        }

        /// <summary>
        /// Opens the change-password page without unlocking, then fills a valid request: the stored
        /// cédula and current password, and the new password typed twice.
        /// </summary>
        static Phone CambiaPass()
        {
            var phone = Seguridad();
            phone.Tap("Actualizar Contraseña");
            Assert.IsType<FrmCambiaPass>(phone.Page);
            phone.Type("TxtCedula", "101110111");
            phone.Type("TxtPassViejo", "clave");
            phone.Type("TxtPassNuevo", "nueva");
            phone.Type("TxtPassConfirmar", "nueva");
            return phone;
        }

        /// <summary>
        /// Reads the server's copy of the password, not the phone's.
        /// </summary>
        static string ServerPassword => (string)TestPhone.Exec("INTGRADO", "SELECT PASSWORD FROM SEG_USUARIOS WHERE CEDULA='101110111'").Rows.Single()[0];

        [Fact]
        public void J93_change_the_password_then_log_out()
        {
            var phone = CambiaPass();
            phone.Tap("Actualizar");
            Assert.Equal("La nueva contraseña se guardó correctamente.", phone.Alert());
            phone.Answer("OK");
            // A successful change is written to both server and local catalogue. The app then logs
            // out to the login page and drops the session.
            Assert.Equal("nueva", ServerPassword);
            Assert.Equal("nueva", App.Database.GetUSUARIOSAsync().Result.Single().PASSWORD);
            Assert.IsType<LoginPage>(phone.Page);
            Assert.Null(Session);
        }

        [Fact]
        public void J93_wrong_current_password_mismatch_or_no_network_change_nothing()
        {
            var phone = CambiaPass();
            // A wrong current password is refused first. A confirmation that differs is refused
            // next. Neither attempt changes the server.
            phone.Type("TxtPassViejo", "otra");
            phone.Tap("Actualizar");
            Assert.Equal("Usuario o contraseña actual inválidos", phone.Alert());
            phone.Answer("OK");

            phone.Type("TxtPassViejo", "clave");
            phone.Type("TxtPassConfirmar", "nuevo");
            phone.Tap("Actualizar");
            Assert.Equal("Las contraseñas no coinciden, favor verificar.", phone.Alert());
            phone.Answer("OK");
            Assert.Equal("clave", ServerPassword);

            // With the network off, opening the change-password page only adds a toast and the
            // security page stays in front.
            phone.Back();
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("Actualizar Contraseña");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Last());
            Assert.IsType<EJEMPLO>(phone.Page);
        }

        [Fact]
        public void J94_position_and_map()
        {
            // The tests' GPS sits at 9.93, -84.08. The labels show these with a leading space, and
            // the map link reuses them.
            var phone = TestPhone.Start(() => Seed.SessionUser(1, "R01"));
            phone.Open("Geolocalizacion");
            phone.Tap("geolocalizacion");
            Assert.Equal((" 9.93", " -84.08"), (phone.Find<Label>("latitud").Text, phone.Find<Label>("longitud").Text));
            phone.Tap("Open Maps");
            Assert.Equal("map 9.93,-84.08", Host.Opened.Last());

            Environment.SetEnvironmentVariable("PHONE_GPS", "off");
            phone.Tap("geolocalizacion");
            Assert.Equal("Ubicación no válida", phone.Alert());
        }

        [Fact]
        public void J95_a_scanned_QR_fills_code_and_name()
        {
            var phone = TestPhone.Start(() => Seed.SessionUser(1, "R01"));
            phone.Open("Leer QR");
            phone.Tap("LEER QR");
            // Fields are split by double quotes. Counting from 0, field 9 holds the code and field
            // 17 the name, which the page copies into its entries once the alert echoing the raw
            // text is closed.
            var qr = "a\"b\"c\"d\"e\"f\"g\"h\"i\"2001\"k\"l\"m\"n\"o\"p\"q\"Hotel Sol\"s";
            phone.Scan(qr);
            Assert.Equal(qr, phone.Alert());
            phone.Answer("ok");
            Assert.IsType<LeerQR>(phone.Page);
            Assert.Equal(("2001", "Hotel Sol"), (phone.Find<Entry>("txtcodigo").Text, phone.Find<Entry>("txtnombre").Text));
        }

        [Fact]
        public void The_remaining_flyout_pages_open()
        {
            // Registering saves the user to the local catalogue, and Cambio Contadores only has to
            // open. Rutas shows the stored route as name then code.
            var phone = TestPhone.Start(() => { Seed.SessionUser(1, "R01"); LocalCatalogs(); });
            phone.Open("REGISTRO");
            Assert.IsType<Frm_REGISTRO>(phone.Page);
            phone.Type("txtNombre", "Luis Mora");
            phone.Type("txtCodigo", "9");
            phone.Tap("REGISTRAR");
            Assert.Contains(App.Database.GetUSUARIOSAsync().Result, u => (u.NOMBRE, u.CODIGO) == ("Luis Mora", "9"));
            phone.Open("Cambio Contadores");
            Assert.IsType<Frm_CambioContadores>(phone.Page);
            phone.Open("Rutas");
            Assert.Equal("Ruta Norte | R01", Phone.RowText(phone.Find<ListView>("lsvDetalle").Rows.Single()));
        }
    }
}
