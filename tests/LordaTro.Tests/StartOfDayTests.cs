/*
 * Exercises the start-of-day pages and two maintenance pages from the home page of a user logged
 * in on route R01. tipoFactura picks the cylinders variant (1) or the bulk variant (2). Before
 * start, tests seed either local catalogues (one fleet vehicle and one helper) to pick from, or
 * server fleet rows to assign a plate from. Each test checks local rows through App.Database and,
 * where data is sent, the server table through TestPhone.Exec. PHONE_NETWORK is switched off to
 * show what stays on the phone when sending fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordaTro.Clases;
using LordaTro.Views;
using PhoneStandIn;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;
using Xunit;

namespace LordaTro.Tests
{
    /// <summary>Start of the day (J18-J22): vehicle, helpers, checklist; and the maintenance pages (J85, J86).</summary>
    public class StartOfDayTests
    {
        /// <summary>The fleet and helpers the full download leaves on the phone.</summary>
        static void Catalogs()
        {
            // Fleet code 15 is expected as CodigoPlaca and Flota in later rows. The helper's
            // IDUSUARIOINTEGRADO "E9" is expected as ID_Ayudante.
            App.Database.SincronizaFLOTASAsync(new Cls_FLOTA { CODIGO = 15, PLACA = "CL-150", RESPONSABLE = "101110111" }).Wait();
            App.Database.SaveayudanteAsync(new Cls_AYUDANTES { Nombre = "Luis Solano", Cedula = "202220222", IDUSUARIOINTEGRADO = "E9" }).Wait();
        }

        /// <summary>The company's fleet (ADN_FLOTAS, which LordaTro_FLOTA shows): plates not yet the user's.</summary>
        static void ServerFleet() =>
            TestPhone.Exec("INTGRADO", "INSERT INTO ADN_FLOTAS (ID,FLOTA,DETALLE,REF_PLACA,RESPONSABLE,ELIMINADO) VALUES (15,'CL-150','Camion 15',3,'',0),(16,'CL-160','Camion 16',4,'999',0)");

        /// <summary>
        /// Seeds the server user, an approved device and a session on route R01 before any extra
        /// seeding, so the app opens on the home page. more may be null.
        /// </summary>
        static Phone Home(int tipoFactura, Action more = null) => TestPhone.Start(() => { Seed.LoggedIn(tipoFactura, "R01"); more?.Invoke(); });

        /// <summary>
        /// Returns the current alert's text after answering OK, so the script can go on with the
        /// next step.
        /// </summary>
        static string Ok(Phone phone)
        {
            var message = phone.Alert();
            phone.Answer("OK");
            return message;
        }

        [Fact]
        public void J18_cylinders_start_of_day_is_saved_and_listed_on_the_home_page()
        {
            var phone = Home(1, Catalogs);
            phone.Tap("INFO INICIAL CILINDROS");
            Assert.IsType<Frm_Info_Inicial_Cilindros>(phone.Page);
            phone.Type("txtKMI", "1500");
            phone.Tap("GUARDAR");
            // Kilometres alone are refused because no plate or helper has been picked.
            Assert.Equal("Verificar que la información este completa", Ok(phone));

            phone.Pick("ComboPlaca", "CL-150");
            phone.Pick("ComboAyudante", "Luis Solano");
            phone.Tap("GUARDAR");
            Assert.IsType<Frm_Menu_Info_GRANEL_CILINDROS>(phone.Page);
            // The home list shows plate, kilometres and helper joined by " | ".
            Assert.Contains("CL-150 | 1500 | Luis Solano", phone.Screen());

            var row = App.Database.Get_INFO_INICIAL_Async().Result.Single();
            // CodigoPlaca comes from the fleet's CODIGO and ID_Ayudante from the helper's id.
            // AYUDANTE2 stays null because no second helper was picked.
            Assert.Equal(("CILINDROS", "CL-150", 15, 1500m, "Luis Solano", "E9", null), (row.TIPO, row.Nplaca, row.CodigoPlaca, row.KMInicial, row.AYUDANTE, row.ID_Ayudante, row.AYUDANTE2));
            // The row carries route, session user and device, and starts unprocessed so a later
            // sync will send it.
            Assert.Equal(("R01", "7", "TEST-DEVICE-1", false), (row.Ruta, row.UsuarioIntGrado, row.Dispositivo, row.Procesado));
        }

        [Fact]
        public void J18_bulk_start_of_day_needs_the_reading_and_percentage()
        {
            var phone = Home(2, Catalogs);
            phone.Tap("INFO INICIAL GRANEL");
            phone.Pick("ComboPlaca", "CL-150");
            phone.Type("txtKMI", "800");
            phone.Type("txtLI", "12.5");
            phone.Tap("GUARDAR");
            // Bulk needs the percentage as well as the reading. With only the reading, nothing is
            // saved.
            Assert.Equal("Verificar que la información este completa", Ok(phone));
            Assert.Empty(App.Database.Get_INFO_INICIAL_Async().Result);

            // Once the percentage is typed, the same save succeeds and one row is listed with all
            // three values.
            phone.Type("txtPI", "80");
            phone.Tap("GUARDAR");
            var row = App.Database.Get_INFO_INICIAL_Async().Result.Single();
            Assert.Equal(("GRANEL", 800m, 12.5m, 80m), (row.TIPO, row.KMInicial, row.Lect_Inicial, row.P_Inicial));
            Assert.Single(phone.Find<ListView>("lsvDetalle").Rows);
        }

        [Fact]
        public void J19_a_plate_is_looked_up_assigned_and_the_fleet_reloaded_once()
        {
            var phone = Home(1, ServerFleet);
            phone.Tap("INFO INICIAL CILINDROS");
            phone.Type("TxtBuscarFlota", "XX-999");
            phone.Tap("Asignar");
            // An unknown plate gets this message and adds nothing to the picker.
            Assert.Equal("Número de placa invalida", Ok(phone));
            Assert.Empty(phone.Find<Picker>("ComboPlaca").Items);

            // The same plate is assigned twice, and both attempts report success.
            for (int vez = 0; vez < 2; vez++)
            {
                phone.Type("TxtBuscarFlota", "CL-150");
                phone.Tap("Asignar");
                Assert.Equal("La flota fue asignada correctamente.", Ok(phone));
            }
            // On the server, RESPONSABLE for the plate becomes the session user's cedula.
            Assert.Equal("101110111", TestPhone.Exec("LORDATRO", "SELECT RESPONSABLE FROM LordaTro_FLOTA WHERE PLACA='CL-150'").Rows.Single()[0]);
            // After two assignments the picker still holds the plate only once.
            Assert.Equal(new[] { "CL-150" }, phone.Find<Picker>("ComboPlaca").Items);
            var flota = App.Database.GetFLOTASAsync().Result.Single();
            // The local fleet row takes CODIGO from the server ID (15), ID_UNIDAD from REF_PLACA
            // (3) and NUMERO_UNIDAD from DETALLE.
            Assert.Equal((15, 3, "Camion 15"), (flota.CODIGO, flota.ID_UNIDAD, flota.NUMERO_UNIDAD));
        }

        [Fact]
        public void J19_a_cedula_written_with_dashes_gets_its_assigned_plate()
        {
            var phone = Home(1, () =>
            {
                ServerFleet();
                var usuario = App.Database.Get_USUARIO_SQLITE_Async(0).Result;
                // The session cedula is stored with dashes. Assignment still succeeds and the
                // plate still reaches the picker.
                usuario.CEDULA = "1-1011-0111";
                App.Database.Update_USUARIO_SQLITE_Async(usuario).Wait();
            });
            phone.Tap("INFO INICIAL CILINDROS");
            phone.Type("TxtBuscarFlota", "CL-150");
            phone.Tap("Asignar");
            Assert.Equal("La flota fue asignada correctamente.", Ok(phone));
            Assert.Equal(new[] { "CL-150" }, phone.Find<Picker>("ComboPlaca").Items);
        }

        [Fact]
        public void J19_new_plate_page_needs_the_network_then_assigns_and_returns()
        {
            var phone = Home(1, ServerFleet);
            phone.Tap("INFO INICIAL CILINDROS");
            phone.Tap("NUEVA PLACA");
            Assert.IsType<Frm_AGREGA_PLACA>(phone.Page);
            phone.Type("TxtBuscarFlota", "CL-150");
            // With the network off, Asignar only toasts, and the server's RESPONSABLE stays an
            // empty string.
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("Asignar");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Last());
            Assert.Equal("", TestPhone.Exec("LORDATRO", "SELECT RESPONSABLE FROM LordaTro_FLOTA WHERE PLACA='CL-150'").Rows.Single()[0]);

            Environment.SetEnvironmentVariable("PHONE_NETWORK", "on");
            // With the network back on, the same tap assigns the plate and returns to the
            // cylinders page with the plate offered.
            phone.Tap("Asignar");
            Assert.Equal("La flota fue asignada correctamente.", Ok(phone));
            Assert.IsType<Frm_Info_Inicial_Cilindros>(phone.Page);
            Assert.Equal(new[] { "CL-150" }, phone.Find<Picker>("ComboPlaca").Items);
        }

        [Fact]
        public void J20_J21_helper_is_checked_saved_offered_and_deleted()
        {
            var phone = Home(1);
            phone.Tap("INFO INICIAL CILINDROS");
            phone.Tap("NUEVO AYUDANTE");
            phone.Type("txtCedula", "303330333");
            phone.Tap("Guardar");
            // The name is checked before the cedula: a cedula without a name gets the name
            // message.
            Assert.Equal("Debe ingresar nombre del ayudante.", Ok(phone));
            phone.Type("txtNombre", "Marta Rojas");
            phone.Type("txtCedula", "0");
            phone.Tap("Guardar");
            // A cedula of "0" is treated as missing.
            Assert.Equal("Debe ingresar # de cédula.", Ok(phone));
            phone.Type("txtCedula", "303330333");
            phone.Tap("Guardar");
            Assert.IsType<Frm_Info_Inicial_Cilindros>(phone.Page);
            // A saved helper is offered in the second-helper picker when the page is reopened.
            Assert.Equal(new[] { "Marta Rojas" }, phone.Find<Picker>("ComboAyudante2").Items);

            phone.Tap("NUEVO AYUDANTE");
            phone.Type("txtNombre", "Otra Persona");
            phone.Type("txtCedula", "303330333");
            phone.Tap("Guardar");
            // A second helper with the same cedula is refused even though the name differs.
            Assert.Equal("Ayudante se encuentra ingresado actualmente.", Ok(phone));

            phone.Open("MANTENIMIENTOS");
            phone.Tap("AYUDANTES");
            // Selecting a helper on the maintenance page fills the form. borrar then deletes it
            // from both the list and the local table.
            phone.Select("lsvDetalle", "Marta Rojas");
            Assert.Equal("303330333", phone.Find<Entry>("txtCedula").Text);
            phone.Tap("borrar");
            Assert.IsType<Frm_MTN_AYUDANTES>(phone.Page);
            Assert.Empty(phone.Find<ListView>("lsvDetalle").Rows);
            Assert.Empty(App.Database.GetayudanteAsync().Result);
        }

        [Fact]
        public void J22_vehicle_checklist_needs_a_plate_and_is_saved_and_sent()
        {
            var phone = Home(1, Catalogs);
            phone.Tap("INFO INICIAL CILINDROS");
            phone.Tap("VERIFICACIÓN VEHICULAR");
            // The checklist cannot open until a plate is picked.
            Assert.Equal("Seleccionar Flota", Ok(phone));

            phone.Pick("ComboPlaca", "CL-150");
            phone.Tap("VERIFICACIÓN VEHICULAR");
            Assert.IsType<Frm_Verificacion_Instalacion_Vehicular>(phone.Page);
            // The checklist page has 33 check boxes. Three are toggled and the observation
            // includes an apostrophe, to show the text reaches the server unchanged.
            Assert.Equal(33, phone.Elements.OfType<CheckBox>().Count());
            phone.Toggle("Nivel de aceite del motor.");
            phone.Toggle("Derrames de aceite.");
            phone.Toggle("Escape Libre.");
            phone.Type("Observaciones:", "Llanta del conductor's lado");
            phone.Tap("save.png");
            Assert.Equal("El registro se guardo correctamente", Ok(phone));
            Assert.IsType<Frm_Info_Inicial_Cilindros>(phone.Page);

            var local = App.Database.GetVerificacion_Instalacion_VehicularAsync().Result;
            // A save while online sends the checklist and keeps no local copy.
            Assert.Empty(local);
            var row = TestPhone.Exec("LORDATRO", "SELECT UsuarioIntGrado, Flota, ID_Tipo_verificacion, Placa, Observaciones, Fecha FROM LordaTro_Verificacion_Instalacion_Vehicular").Rows.Single();
            // The server row holds the session user's code, fleet code 15, the three toggled items
            // as a comma-separated list, the plate and the typed observation.
            Assert.Equal(new object[] { "7", 15, "58,96,101", "CL-150", "Llanta del conductor's lado" }, row.Take(5).ToArray());
            // Only the date part of Fecha is compared with today's.
            Assert.Equal(DateTime.Now.Date, ((DateTime)row[5]).Date);
        }

        [Fact]
        public void J22_offline_checklist_stays_on_the_phone_to_be_sent_later()
        {
            var phone = Home(1, Catalogs);
            phone.Tap("INFO INICIAL CILINDROS");
            phone.Pick("ComboPlaca", "CL-150");
            phone.Tap("VERIFICACIÓN VEHICULAR");
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("save.png");
            // Offline, the save shows the toast and then a further alert that Ok dismisses.
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Last());
            Ok(phone);
            var row = App.Database.GetVerificacion_Instalacion_VehicularAsync().Result.Single();
            // The unsent checklist stays local with plate and fleet code. ID_Tipo_verificacion is
            // an empty string because nothing was toggled, and the server table stays empty.
            Assert.Equal(("CL-150", 15, ""), (row.Placa, row.Flota, row.ID_Tipo_verificacion));
            Assert.Empty(TestPhone.Exec("LORDATRO", "SELECT * FROM LordaTro_Verificacion_Instalacion_Vehicular").Rows);
        }

        [Fact]
        public void J85_new_client_is_stored_and_sent_as_typed()
        {
            var phone = Home(1);
            phone.Open("MANTENIMIENTOS");
            phone.Tap("CLIENTES");
            phone.Type("txtNombre", "Soda El Pino");
            phone.Type("txtIdentificacion", "310100100");
            phone.Type("txtTelefono", "2222-3333");
            phone.Type("txtDiasCredito", "8");
            phone.Tap("Guardar");
            Assert.IsType<Frm_MANTENIMIENTOS>(phone.Page);
            // The new client is stored unprocessed, with the session's route R01 added to the
            // typed fields.
            var cliente = App.Database.GetClientesLordaTroSinProcesarAsync().Result.Single();
            Assert.Equal(("Soda El Pino", "310100100", "2222-3333", 8, "R01"), (cliente.NOMBRE, cliente.IDENTIFICACION, cliente.TELEFONO, cliente.DIAS_CREDITO, cliente.RUTA));

            phone.Open("Sincroniza Datos");
            phone.Tap("Enviar Datos");
            phone.Answer("si");
            // Enviar Datos, once confirmed, leaves no unprocessed clients and writes one server
            // row with the typed values and the route.
            Assert.Empty(App.Database.GetClientesLordaTroSinProcesarAsync().Result);
            Assert.Equal(new object[] { "Soda El Pino", "310100100", "2222-3333", 8, "R01" },
                TestPhone.Exec("LORDATRO", "SELECT NOMBRE, IDENTIFICACION, TELEFONO, DIAS_CREDITO, RUTA FROM LordaTro_CLIENTES").Rows.Single());
        }

        /// <summary>
        /// Walks the logical tree depth-first, starting with e itself, so the hidden PLACAS button
        /// can be found among every descendant.
        /// </summary>
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(All));

        [Fact]
        public void J86_plates_are_added_refused_twice_and_deleted()
        {
            var phone = Home(1);
            phone.Open("MANTENIMIENTOS");
            var placas = All(phone.Page).OfType<Button>().Single(b => b.Text == "PLACAS");
            Assert.False(placas.IsVisible);
            // The button is hidden, so Clicked is raised on the app side through phone.Run instead
            // of a tap.
            phone.Run(() => placas.SendClicked());
            Assert.IsType<Frm_MTN_PLACAS>(phone.Page);

            phone.Type("txtPlaca", "CL-150");
            phone.Type("txtCodigoFlota", "15");
            phone.Tap("Guardar");
            phone.Type("txtPlaca", "CL-150");
            // Only the plate is retyped before the second save, which is refused. The table keeps
            // one row with fleet code 15.
            phone.Tap("Guardar");
            Assert.Equal("Placa se encuentra ingresada actualmente.", Ok(phone));
            Assert.Equal(new[] { ("CL-150", 15) }, App.Database.GetPlacasAsync().Result.Select(p => (p.PLACA, p.CodigoFlota)));

            phone.Select("lsvDetalle", "CL-150");
            // Selecting the plate and tapping borrar removes it from the list and from the local
            // table.
            phone.Tap("borrar");
            Assert.Empty(phone.Find<ListView>("lsvDetalle").Rows);
            Assert.Empty(App.Database.GetPlacasAsync().Result);
        }
    }
}
