/*
 * Covers the route page, the shell's home page and logging out. Each test seeds server tables and
 * the local session before the app starts, then reads back the session row through Session. Routes
 * come from the server rows written by Seed.ServerRoutes; of its three rows, the third belongs to
 * another user id and never reaches the picker. Choosing a route writes the route code, centre and
 * invoice type into the session, and a later fresh start then opens the shell instead of the route
 * page.
 */
using System.Linq;
using LordaTro.Clases;
using LordaTro.Views;
using Xamarin.Forms;
using Xunit;

namespace LordaTro.Tests
{
    /// <summary>The route page (J7-J9), the shell's home page (J14-J17) and log out (J6).</summary>
    public class RouteTests
    {
        /// <summary>
        /// Reads row 0 again on every access, so assertions see the latest write. It is null once
        /// log out has removed the row.
        /// </summary>
        static Cls_USUARIO_SQLITE Session => App.Database.Get_USUARIO_SQLITE_Async(0).Result;

        [Fact]
        public void J7_an_unknown_user_gets_no_route()
        {
            // The device is approved but no server user exists. The route page then alerts
            // "Usuario invalido." and stores RUTA "-1" with invoice type 0.
            var phone = TestPhone.Start(() => { Seed.Device(true); Seed.SessionUser(); });
            Assert.IsType<Frm_CARGA_RUTA_CEDI>(phone.Page);
            Assert.Equal("Usuario invalido.", phone.Alert());
            Assert.Equal(("-1", 0), (Session.RUTA, Session.TipoFactura));
        }

        [Fact]
        public void J7_J9_routes_load_and_the_chosen_one_opens_the_shell()
        {
            var phone = TestPhone.Start(() => { Seed.LoggedIn(); Seed.ServerRoutes(); });
            var combo = phone.Find<Picker>("ComboRuta");
            // Only the session user's two routes are listed, in seeded order.
            Assert.Equal(new[] { "Ruta Norte", "Ruta Granel" }, combo.Items);

            phone.Tap("Iniciar Sistema");
            // With no route picked, Iniciar Sistema only alerts and stays on the page.
            Assert.Equal("seleccionar RUTA", phone.Alert());
            phone.Answer("OK");

            phone.Pick("ComboRuta", "Ruta Granel");
            // Picking a route fills the centre field with that route's centre name.
            Assert.Equal("Cedi Sur", phone.Find<Entry>("txtCedi").Text);
            phone.Tap("Iniciar Sistema");
            Assert.IsType<AppShell>(phone.App.MainPage);
            Assert.IsType<Frm_Menu_Info_GRANEL_CILINDROS>(phone.Page);
            // "Ruta Granel" has invoice type '2' on the server, which becomes TipoFactura 2 next
            // to its code and centre.
            Assert.Equal(("R02", "Cedi Sur", 2), (Session.RUTA, Session.CEDI, Session.TipoFactura));

            // A new start with no seeding reads the stored session. It opens the shell directly
            // and labels the home page GRANEL for type 2.
            phone = PhoneStandIn.Phone.Start();
            Assert.IsType<AppShell>(phone.App.MainPage);
            Assert.Equal("GRANEL", phone.Find<Label>("txtTipo").Text);
        }

        [Fact]
        public void J8_the_logo_reloads_the_routes_after_the_checks()
        {
            var phone = TestPhone.Start(() => Seed.LoggedIn());
            // No server routes exist at start, so the picker is empty. The routes are added while
            // the page is open, and the logo tap reloads them after the "si" confirmation.
            Assert.Empty(phone.Find<Picker>("ComboRuta").Items);
            Seed.ServerRoutes();
            phone.Tap("logo2.png");
            Assert.Equal("Desea sincronizar las Rutas", phone.Alert());
            phone.Answer("si");
            Assert.Equal(2, phone.Find<Picker>("ComboRuta").Items.Count);
        }

        /// <summary>
        /// Builds a start-of-day row on route R01 dated with the app's adjusted clock, so the home
        /// page counts it as today's. Callers change Nplaca when they need several rows.
        /// </summary>
        static Cls_Info_Inicial_Cilindros_Granel StartOfDay(string tipo) => new Cls_Info_Inicial_Cilindros_Granel
        { TIPO = tipo, Nplaca = "CL-100", KMInicial = 1000, Date = App.Database.GetAdjustedDateTime(), Ruta = "R01" };

        [Fact]
        public void J14_the_sales_menu_needs_the_catalogues_and_todays_start_of_day()
        {
            var phone = TestPhone.Start(() => Seed.SessionUser(1, "R01"));
            // The home page checks catalogues before start-of-day. The first tap hits the empty
            // bank catalogue; once the catalogues are seeded, the second tap hits the missing
            // start-of-day row.
            phone.Tap("CONTINUAR");
            Assert.StartsWith("catálogo de bancos se encuentra vacío", phone.Alert());
            phone.Answer("OK");

            Seed.Catalogs();
            phone.Tap("CONTINUAR");
            Assert.Equal("Debe ingresar información inicial antes de continuar.", phone.Alert());
        }

        [Fact]
        public void J15_J16_start_of_day_rows_are_deleted_one_or_all_and_sent_by_sincronizar()
        {
            var phone = TestPhone.Start(() =>
            {
                Seed.SessionUser(1, "R01");
                foreach (var placa in new[] { "CL-100", "CL-200", "CL-300" })
                {
                    var row = StartOfDay("CILINDROS");
                    row.Nplaca = placa;
                    App.Database.Save_INFO_INICIAL_Async(row).Wait();
                }
            });
            // Three rows are listed. Selecting CL-200 asks for confirmation, and "si" deletes only
            // that row.
            Assert.Equal(3, phone.Find<ListView>("lsvDetalle").Rows.Count);
            phone.Select("lsvDetalle", "CL-200");
            phone.Answer("si");
            Assert.Equal(new[] { "CL-100", "CL-300" }, App.Database.Get_INFO_INICIAL_Async().Result.Select(r => r.Nplaca));

            phone.Tap("SINCRONIZAR");
            Assert.Equal("Desea sincronizar ", phone.Alert());
            phone.Answer("si");
            // Syncing copies the remaining rows to the server table and keeps them in the list. It
            // also leaves none unprocessed, so GetInfoInicialSinProcesarAsync returns empty.
            Assert.Equal(new[] { "CL-100", "CL-300" }, TestPhone.Exec("LORDATRO", "SELECT Nplaca FROM LordaTro_Info_Inicial_Cilindros_Granel ORDER BY Nplaca").Rows.Select(r => r[0]));
            Assert.Equal(2, phone.Find<ListView>("lsvDetalle").Rows.Count);
            Assert.Empty(App.Database.GetInfoInicialSinProcesarAsync().Result);

            // After confirmation, BORRAR INFO INICIAL removes every local row and empties the
            // list.
            phone.Tap("BORRAR INFO INICIAL");
            phone.Answer("si");
            Assert.Empty(App.Database.Get_INFO_INICIAL_Async().Result);
            Assert.Empty(phone.Find<ListView>("lsvDetalle").Rows);
        }

        [Fact]
        public void J17_change_route_goes_back_to_the_route_page()
        {
            var phone = TestPhone.Start(() => Seed.LoggedIn(1, "R01"));
            phone.Tap("CAMBIAR RUTA");
            // Changing route replaces MainPage with the route page and resets TipoFactura to 0.
            Assert.IsType<Frm_CARGA_RUTA_CEDI>(phone.App.MainPage);
            Assert.Equal(0, Session.TipoFactura);
        }

        [Fact]
        public void J6_log_out_from_the_shell_menu()
        {
            var phone = TestPhone.Start(() => Seed.SessionUser(1, "R01"));
            // Log out is reached through the shell menu and deletes the session row. The LOGIN
            // button on the resulting page then makes LOGIN the main page.
            phone.Open("Cerrar Sesión");
            Assert.IsType<LoginPage>(phone.Page);
            Assert.Null(Session);
            phone.Tap("LOGIN");
            Assert.IsType<LOGIN>(phone.App.MainPage);
        }
    }
}
