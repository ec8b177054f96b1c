using System;
using System.IO;
using System.Linq;
using LordaTro.Clases;
using LordaTro.Views;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;
using Xunit;

namespace LordaTro.Tests
{
    /// <summary>The sales menus and the clients (J14, J23-J30, J27/J49): Frm_Menu_Cilindros, Frm_Menu_Granel,
    /// Frm_BUSCA_CLIENTES, Frm_BUSCA_DETALLE_CLIENTE and FrmFacturasPendientesClientes.</summary>
    public class ClientTests
    {
        const string Near = "LAT: 9.93|LONGI: -84.08|g: 0";   // where the phone's GPS is in the tests

        /// <summary>
        /// Every client built here is active and on route R01; only code, names, visit days and GPS
        /// text differ.
        /// </summary>
        static Cls_CLIENTES Client(string codigo, string nombre, string comercial, string dias, string gps)
            => new Cls_CLIENTES { CODIGO = codigo, NOMBRE = nombre, NOMBRE_COMERCIAL = comercial, ID_VENDEDOR = "R01", DiasVisita = dias, COORDENADASGPS = gps, ACTIVO = true };

        /// <summary>The route's clients as the client sync stores them.</summary>
        static void LocalClients()
        {
            // Three local clients. C001 is at the phone's position and has a comodato. C002 is far
            // away and has no visit days. C004 has visit days but no GPS text. C003 is absent.
            var uno = Client("C001", "Pulperia Uno", "La Uno", "LKMJVSD", Near);
            uno.Comodato = "Tanque 120 gal";
            foreach (var c in new[] { uno, Client("C002", "Hotel Dos", "El Dos", "", "LAT: 10.5|LONGI: -85.2|g: 0"), Client("C004", "Bar Cuatro", "El Cuatro", "LKMJVSD", "") })
                App.Database.SaveCLIENTESAsync(c).Wait();
        }

        /// <summary>The server's clients, tanks and open documents, as its administrator has them.</summary>
        static void ServerClients()
        {
            // The server holds two payment terms and three clients, with C003 on route R02. Tanks
            // exist for C001 and C003. There are five open documents. For C001 in company 1, F-100
            // and F-102 carry a balance while F-101's is 0. S-1 belongs to company 6.
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_FORMAS_PAGO (ID_COMPANIA,CODIGO,NOMBRE,DIAS) VALUES (1,'01','Contado',0),(1,'30','Credito 30',30)");
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_CLIENTES (ID_COMPANIA,CODIGO,NOMBRE,NOMBRE_COMERCIAL,ID_PRECIO,ID_VENDEDOR,ID_FORMAPAGO,DiasVisita,CoordenadasGPS,Comodato,ACTIVO,ELIMINADO) VALUES " +
                "(1,'C001','Pulperia Uno','La Uno','P1','R01','01','LKMJVSD','" + Near + "','Tanque 120 gal',1,0)," +
                "(1,'C002','Hotel Dos','El Dos','P1','R01','30','','',NULL,1,0)," +
                "(1,'C003','Soda Ajena','Ajena','P1','R02','01','LKMJVSD','',NULL,1,0)");
            TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_Tanques (IdCliente,NombreCliente,SerieTanque,CapacidadLitros) VALUES ('C001','Pulperia Uno','T-1',500),('C003','Soda Ajena','T-3',300)");
            TestPhone.Exec("INTGRADO", "INSERT INTO PR_AUX_DOCUMENTOS (ID_COMPANIA,ID_CONTACTO,ID_TIPO_DOCUMENTO,NO_DOCUMENTO,SALDO_ACTUAL,FECHA_DOCUMENTO,FECHA_VENCIMIENTO,ClaveNumerica) VALUES " +
                "(1,'C001',1,'F-100',1500.5,'2024-01-10','2024-02-09','50601')," +
                "(1,'C001',1,'F-101',0,'2024-01-11','2024-02-10','50602')," +
                "(1,'C002',1,'F-200',80,'2024-01-11','2024-02-10','50603')," +
                "(6,'C001',1,'S-1',99,'2024-01-12','2024-02-11','50604')," +
                "(1,'C001',1,'F-102',250,'2024-03-01','2024-03-31','50605')");
        }

        /// <summary>The home page's CONTINUAR once the catalogues and today's start-of-day row exist (J14).</summary>
        static PhoneStandIn.Phone OpenMenu(int tipoFactura, Action prepare = null)
        {
            // The seed runs at start, day row first, so CONTINUAR finds the day already open and
            // any seeded catalogues in place.
            var phone = TestPhone.Start(() =>
            {
                Seed.DayStarted(tipoFactura);
                prepare?.Invoke();
            });
            phone.Tap("CONTINUAR");
            Assert.IsType(tipoFactura == 1 ? typeof(Frm_Menu_Cilindros) : typeof(Frm_Menu_Granel), phone.Page);
            return phone;
        }

        static void PickClient(PhoneStandIn.Phone phone, string codigo)
        {
            // Selecting a row on the search page returns to the menu with that client set, as J23
            // checks.
            phone.Tap("buscar.png");
            phone.Select("lsvDetalle", codigo);
        }

        static string Codigo(PhoneStandIn.Phone phone) => phone.Find<Label>("txtcodigo").Text;

        /// <summary>
        /// Each row's text is its fields joined by " | ". For clients that is commercial name,
        /// name, then code.
        /// </summary>
        static string[] Rows(PhoneStandIn.Phone phone) => phone.Find<ListView>("lsvDetalle").Rows.Select(PhoneStandIn.Phone.RowText).ToArray();

        [Fact]
        public void J14_J23_the_cylinder_menu_asks_for_a_client_and_gets_it_from_the_search()
        {
            var phone = OpenMenu(1, LocalClients);
            // Invoicing without a client gives an alert. Leaving the search with Back sets no
            // client.
            phone.Tap("Facturar Privetix");
            Assert.Equal("Seleccionar Cliente", phone.Alert());
            phone.Answer("OK");

            phone.Tap("buscar.png");
            Assert.IsType<Frm_BUSCA_CLIENTES>(phone.Page);
            phone.Back();
            Assert.IsType<Frm_Menu_Cilindros>(phone.Page);
            Assert.Null(Codigo(phone));

            PickClient(phone, "C004");
            Assert.IsType<Frm_Menu_Cilindros>(phone.Page);
            Assert.Equal(("C004", "Bar Cuatro"), (Codigo(phone), phone.Find<Label>("txtNOMBRE").Text));
        }

        [Fact]
        public void J24_a_scanned_QR_picks_the_client_on_the_bulk_menu()
        {
            var phone = OpenMenu(2);
            phone.Tap("qr.png");
            Assert.IsType<ZXing.Net.Mobile.Forms.ZXingScannerPage>(phone.Page);
            // A QR holding a JSON client record sets the client from its code and name, even
            // though the phone's catalogue is empty here. Plain text such as C005 is rejected with
            // an alert and the page stays.
            phone.Scan("{\"tipo\":\"CLIENTE\",\"id\":2,\"codigo\":\"C002\",\"ruta\":\"R01\",\"nombre\":\"Hotel Dos\"}");
            Assert.IsType<Frm_Menu_Granel>(phone.Page);
            Assert.Equal(("C002", "Hotel Dos"), (Codigo(phone), phone.Find<Label>("txtNOMBRE").Text));

            phone.Tap("qr.png");
            phone.Scan("C005");
            Assert.IsType<Frm_Menu_Granel>(phone.Page);
            Assert.Equal("QR invalido", phone.Alert());
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void J25_the_phones_position_is_written_to_the_client_on_the_server_and_reloaded(int tipoFactura)
        {
            // PHONE_GPS moves the phone to 10.01, -84.2. The server then stores that position in
            // the LAT/LONGI text format.
            var phone = OpenMenu(tipoFactura, () => { LocalClients(); ServerClients(); Environment.SetEnvironmentVariable("PHONE_GPS", "10.01,-84.2"); });
            PickClient(phone, "C001");
            phone.Tap("ubicacion.png");
            Assert.Equal("¿Está de acuerdo en actualizar la ubicación GPS del cliente actual?", phone.Alert());
            phone.Answer("si");
            Assert.Equal("la ubicación GPS se actualizo correctamente.", phone.Alert());

            const string gps = "LAT: 10.01|LONGI: -84.2|g: 0";
            Assert.Equal(gps, TestPhone.Exec("INTGRADO", "SELECT CoordenadasGPS FROM CTG_CLIENTES WHERE CODIGO='C001'").Rows[0][0]);
            // After the server update the local catalogue is reloaded from the server. The phone
            // gets the new position and loses C004, which existed only locally.
            Assert.Equal(gps, App.Database.DevuelveCliente("C001").Result.Single().COORDENADASGPS);
            Assert.DoesNotContain("C004", App.Database.GetListaClientesSAsync().Result.Select(c => c.CODIGO));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void J25_without_a_fix_the_clients_position_is_kept_and_the_user_is_told(int tipoFactura)
        {
            // Without a fix nothing is written, so the server keeps the position ServerClients
            // gave C001.
            var phone = OpenMenu(tipoFactura, () => { LocalClients(); ServerClients(); Environment.SetEnvironmentVariable("PHONE_GPS", "off"); });
            PickClient(phone, "C001");
            phone.Tap("ubicacion.png");
            phone.Answer("si");
            Assert.Equal("Ubicación no válida", phone.Alert());
            Assert.Equal(Near, TestPhone.Exec("INTGRADO", "SELECT CoordenadasGPS FROM CTG_CLIENTES WHERE CODIGO='C001'").Rows[0][0]);
        }

        [Fact]
        public void J24_J26_a_scanned_client_missing_on_the_phone_is_asked_for_before_the_map_an_invoice_or_a_discharge()
        {
            // C002 is scanned onto a bulk menu with no local clients. The map, the invoice and the
            // discharge each ask for a client instead of going on.
            var phone = OpenMenu(2);
            phone.Tap("qr.png");
            phone.Scan("{\"tipo\":\"CLIENTE\",\"id\":2,\"codigo\":\"C002\",\"ruta\":\"R01\",\"nombre\":\"Hotel Dos\"}");
            foreach (var button in new[] { "go.png", "Facturar Granel", "valvula.png" })
            {
                phone.Tap(button);
                Assert.Equal("Seleccionar Cliente", phone.Alert());
                phone.Answer("OK");
            }
            Assert.IsType<Frm_Menu_Granel>(phone.Page);
        }

        [Fact]
        public void J26_go_opens_the_map_at_the_clients_position()
        {
            var phone = OpenMenu(1, LocalClients);
            PickClient(phone, "C001");
            // The map link uses the coordinates in the client's GPS text. C004 has none, so it
            // gets an alert and no second link is opened.
            phone.Tap("go.png");
            Assert.Equal("map 9.93,-84.08", Host.Opened.Last());

            PickClient(phone, "C004");
            phone.Tap("go.png");
            Assert.Equal("Ubicación no válida", phone.Alert());
            Assert.Single(Host.Opened);
        }

        [Fact]
        public void J28_the_search_filters_by_text_route_day_and_position()
        {
            var phone = OpenMenu(2, LocalClients);
            phone.Tap("buscar.png");
            // The search opens on today's list: C001 and C004, which have visit days, but not
            // C002. The text filter ignores case, and clearing it restores all three. The GPS list
            // keeps only C001, since C002 lies at 10.5, -85.2 and C004 has no position.
            Assert.Equal("Lista Rol del día", phone.Find<Label>("TxtLista").Text);
            Assert.Equal(new[] { "La Uno | Pulperia Uno | C001", "El Cuatro | Bar Cuatro | C004" }, Rows(phone));

            phone.Tap("Lista completa");
            Assert.Equal(3, Rows(phone).Length);
            phone.Type("BuscaCliente", "HOTEL");
            Assert.Equal(new[] { "El Dos | Hotel Dos | C002" }, Rows(phone));
            phone.Type("BuscaCliente", "");
            Assert.Equal(3, Rows(phone).Length);

            phone.Tap("GPS");
            Assert.Equal("Lista por GPS", phone.Find<Label>("TxtLista").Text);
            Assert.Equal(new[] { "La Uno | Pulperia Uno | C001" }, Rows(phone));

            phone.Tap("Rol del día");
            Assert.Equal(2, Rows(phone).Length);
        }

        [Fact]
        public void J29_an_empty_catalogue_is_refreshed_with_the_routes_clients_and_tanks()
        {
            // With only the server seeded, the local catalogue is empty and the search says so.
            // Actualizar loads the route's clients but leaves out C003 (route R02) and its tank
            // T-3. C002's DIAS of 30 matches its payment term '30'.
            var phone = OpenMenu(1, ServerClients);
            phone.Tap("buscar.png");
            Assert.Equal("catálogo de Clientes se encuentra vacío favor sincronizar. ", phone.Alert());
            phone.Answer("OK");
            Assert.Empty(Rows(phone));

            phone.Tap("Actualizar");
            Assert.Equal("Lista completa por Ruta", phone.Find<Label>("TxtLista").Text);
            Assert.Equal("R01", phone.Find<Label>("TxtRuta").Text);
            Assert.Equal(new[] { "La Uno | Pulperia Uno | C001", "El Dos | Hotel Dos | C002" }, Rows(phone));
            Assert.Equal(30, App.Database.DevuelveCliente("C002").Result.Single().DIAS);
            Assert.Equal(new[] { "T-1" }, App.Database.GetTanques().Result.Select(t => t.SerieTanque));
        }

        [Fact]
        public void J30_a_client_added_from_the_search_is_kept_locally()
        {
            // A client added through NUEVO is saved locally and the app returns to the search. It
            // can then be picked from the full list for the menu.
            var phone = OpenMenu(1, LocalClients);
            phone.Tap("buscar.png");
            phone.Tap("NUEVO");
            Assert.IsType<Frm_BUSCA_DETALLE_CLIENTE>(phone.Page);
            phone.Type("txtCodigo", "C010");
            phone.Type("txtNombre", "Soda Diez");
            phone.Type("txtNombreComercial", "La Diez");
            phone.Tap("Guardar");
            Assert.IsType<Frm_BUSCA_CLIENTES>(phone.Page);
            Assert.Equal("Soda Diez", App.Database.DevuelveCliente("C010").Result.Single().NOMBRE);

            phone.Tap("Lista completa");
            phone.Select("lsvDetalle", "C010");
            Assert.Equal("C010", Codigo(phone));
        }

        [Fact]
        public void J27_J49_the_clients_open_documents_per_company_and_the_printed_statement()
        {
            var phone = OpenMenu(1, () => { LocalClients(); ServerClients(); });
            PickClient(phone, "C001");
            phone.Tap("FACTURAS PENDIENTES PRIVETIX");
            Assert.IsType<FrmFacturasPendientesClientes>(phone.Page);
            Assert.Equal("Tanque 120 gal", phone.Find<Label>("txtComoDatos").Text);
            // For C001 in the first company, F-100 (1500.5) and F-102 (250) are listed, giving a
            // total of 1,750.50. F-101 is left out because its balance is 0. C002's F-200 and
            // company 6's S-1 are also excluded.
            Assert.Equal(new[] { "F-100", "F-102" }, phone.Find<ListView>("MyListView").ItemsSource.Cast<FrmFacturasPendientesClientes.DocumentosPendientes>().Select(d => d.NO_DOCUMENTO));
            Assert.Equal("Saldo Total: 1,750.50", phone.Find<Label>("SaldoTotal").Text);

            // The statement is written to the printer's text file in the test data folder. Dates
            // print as day/month/year, so 2024-01-10 appears as 10/01/2024.
            phone.Tap("Imprimi Estado Cuenta");
            var printed = File.ReadAllText(Path.Combine(TestPhone.DataFolder, "printers", "MTP-2.txt"));
            Assert.StartsWith("**Estado de Cuenta**\n \nDISTRIBUIDORA EJEMPLO S,A.\n", printed);
            Assert.Contains("-F-100    1,500.50\n10/01/2024    09/02/2024\n-F-102    250.00\n", printed);
            Assert.Contains("Total: 1,750.50\n", printed);

            phone.Back();
            // The other company's button shows only S-1, the company 6 document, so its total is
            // 99.00.
            phone.Tap("FACTURAS PENDIENTES SUPER GAS");
            Assert.Equal("Saldo Total: 99.00", phone.Find<Label>("SaldoTotal").Text);
        }

        [Fact]
        public void Without_a_client_the_menu_asks_for_one_and_offline_it_only_warns()
        {
            var phone = OpenMenu(2, LocalClients);
            // Each of these needs a client and only alerts while none is picked.
            foreach (var button in new[] { "ubicacion.png", "go.png", "FACTURAS PENDIENTES GARDATRA", "VISITAS" })
            {
                phone.Tap(button);
                Assert.Equal("Seleccionar Cliente", phone.Alert());
                phone.Answer("OK");
            }

            PickClient(phone, "C001");
            // With the network off, the position update and the documents page each add the same
            // toast and the menu stays. The search's refresh also only toasts, leaving the three
            // local clients in place.
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("ubicacion.png");
            phone.Tap("FACTURAS PENDIENTES PRIVETIX");
            Assert.Equal(new[] { "No hay Internet Verifique Conexión", "No hay Internet Verifique Conexión" }, Host.Toasts);
            Assert.IsType<Frm_Menu_Granel>(phone.Page);

            phone.Tap("buscar.png");
            phone.Tap("Actualizar");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Last());
            Assert.Equal(3, App.Database.GetListaClientesSAsync().Result.Count);
        }
    }
}
