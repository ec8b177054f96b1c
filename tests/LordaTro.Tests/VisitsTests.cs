/*
 * Drives the app's visit, cylinder change, expense and deposit, and fuel supply pages through a
 * simulated phone, then checks what lands in the local database, in the server's tables and in the
 * printer's output file. The static Visits helpers seed a started day or session inside the setup
 * action given to TestPhone.Start, and then navigate to a page. Each test taps, types and picks as
 * a user would, answers every alert through Visits.Alert, and reads the results back through
 * Visits.Local, Visits.Server and Visits.Printed. Connectivity follows the PHONE_NETWORK
 * environment variable, so the offline tests set it to "off" and then back to "on" before the step
 * that must reach the server.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LordaTro.Clases;
using LordaTro.Views;
using PhoneStandIn;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;
using Xunit;

namespace LordaTro.Tests
{
    /// <summary>Rows and steps the visit, change, expense and fuel tests share.</summary>
    static class Visits
    {
        /// <summary>
        /// App.Database is the same local store the pages write to, so reads made here see whatever
        /// the pages saved.
        /// </summary>
        public static Data.DB_LITE Local => App.Database;
        /// <summary>
        /// Rows seeded as "today" use the database's adjusted clock rather than DateTime.Now, so
        /// they share that clock's notion of the current day.
        /// </summary>
        public static DateTime Hoy => App.Database.GetAdjustedDateTime();
        /// <summary>
        /// Runs raw SQL against the LORDATRO database and returns each row as an object array in
        /// SELECT column order, so the assertions compare values by position.
        /// </summary>
        public static List<object[]> Server(string sql) => TestPhone.Exec("LORDATRO", sql).Rows;
        public static string Printed
        {
            get
            {
                // Printer MTP-2 writes to printers/MTP-2.txt under the phone's data folder. When
                // that file is absent the getter returns "", and tests assert "" to mean nothing
                // was printed.
                var file = Path.Combine(TestPhone.DataFolder, "printers", "MTP-2.txt");
                return File.Exists(file) ? File.ReadAllText(file) : "";
            }
        }

        /// <summary>A started day on route R01 with printer MTP-2 (catalogues, start of day, client C001 with tank T-77 and
        /// the capacities, as the syncs and pages leave them); the cylinder menu's client C001, then the menu's button.</summary>
        public static Phone Menu(string button)
        {
            // The seeds run in order: a started day for user 1, one no-purchase reason (code 2),
            // client C001 on route R01, tank T-77 belonging to C001, and a single capacity, "25
            // lb". J47 picks that reason and expects T-77 as the only tank; the change tests pick
            // "25 lb" in their popup.
            var phone = TestPhone.Start(() =>
            {
                Seed.DayStarted(1);
                Local.SincronizaListaMotivoNOCompraAsync(new Cls_MOTIVOS_NOCOMPRA { Codigo = 2, Nombre = "Tiene producto" }).Wait();
                Local.SaveCLIENTESAsync(new Cls_CLIENTES { CODIGO = "C001", NOMBRE = "Pulperia Uno", NOMBRE_COMERCIAL = "La Uno", ID_VENDEDOR = "R01", DiasVisita = "LKMJVSD", ACTIVO = true }).Wait();
                Local.SincronizaListaTanquesAsync(new Cls_Registra_Tanque { IdNube = 1, IdCliente = "C001", SerieTanque = "T-77", PROCESADO = true }).Wait();
                Local.SincronizaListaCapacidadesAsync(new Cls_CAPACIDAD_CILINDROS { Codigo = 1, NOMBRE = "25 lb", Equivalencia = 11.6 }).Wait();
            });
            // Each step acts on the page the previous one opened: continue past the start screen,
            // open the client search, choose the row for C001, and then press the requested menu
            // button.
            phone.Tap("CONTINUAR");
            phone.Tap("buscar.png");
            phone.Select("lsvDetalle", "C001");
            phone.Tap(button);
            return phone;
        }

        /// <summary>The shell of a started session on route R01 with printer MTP-2, then a flyout entry.</summary>
        public static Phone Shell(string entry, Action prepare = null)
        {
            // The session for user 1 on route R01 with printer MTP-2 is seeded first, then the
            // caller's extra rows, all before the flyout entry is opened by its title.
            var phone = TestPhone.Start(() => { Seed.SessionUser(1, "R01", "MTP-2"); prepare?.Invoke(); });
            phone.Open(entry);
            return phone;
        }

        /// <summary>
        /// Checks the visible alert's text and then answers with its first choice. For the deletion
        /// prompts in J57, J74 and J97, the tests that follow show this first choice goes ahead
        /// with the deletion.
        /// </summary>
        public static void Alert(Phone phone, string message)
        {
            Assert.Equal(message, phone.Alert());
            phone.Answer(phone.Alert.Choices[0]);
        }

        /// <summary>A change as Frm_Registro_cambios stores it: header, a line and the signature.</summary>
        public static Cls_Registro_cambios Cambio(DateTime fecha, string tipo, int cantidad, string estado = "Lleno")
        {
            // Builds a change the way the change page stores it, with user "7", a test device,
            // route R01 and the phone's fixed GPS text.
            var c = new Cls_Registro_cambios { UsuarioIntGrado = "7", GPS = "LAT: 9.93|LONGI: -84.08|g: 0", Fecha = fecha, IdDispositivo = "TEST-DEVICE-1", idClienteInteGrado = "C001", Cliente = "Pulperia Uno", IdRutaIntegrado = "R01", Tipo = tipo };
            // The header is saved before the attachment and the line, because both of them link to
            // it through c.ID.
            Local.SaveRegistroCambiosAsync(c).Wait();
            // The signature attachment uses file name "Firma Cliente" and type "Registro_Cambio",
            // the same type J50 later finds in the server's image table.
            Local.SaveAdjuntoAsync(new Cls_Archivos_Adjuntos { FileName = "Firma Cliente", Tipo = "Registro_Cambio", CodigoRegistro = c.ID, Imagen = new byte[] { 0x89, 0x50, 0x4E, 0x47 } }).Wait();
            // A single detail line whose cylinder type repeats the header's movement type. Its
            // status defaults to "Lleno" and its count is the given quantity.
            Local.SaveDetallesRegistroCambiosAsync(new Cls_Registro_cambios_Detalles { CodigoEncabezado = c.ID, TipoCilindro = tipo, Capacidad = "25 lb", StatusCilindro = estado, CantidadCilindros = cantidad }).Wait();
            return c;
        }
    }

    /// <summary>J47 Frm_Motivo_NO_Compra and J80, J81 Frm_Consulta_Visitas.</summary>
    public class VisitsTests
    {
        [Fact]
        public void J47_a_visit_needs_reason_observation_and_position_and_keeps_the_tank()
        {
            // Each press of Guardar raises the first missing field in this order: reason, then
            // observations, then GPS. Filling one field moves the alert on to the next.
            var phone = Visits.Menu("VISITAS");
            Assert.IsType<Frm_Motivo_NO_Compra>(phone.Page);
            Assert.Equal(new[] { "T-77" }, phone.Find<Picker>("ComboCilindros").Items);
            phone.Tap("Guardar");
            Visits.Alert(phone, "Seleccionar Motivo de no compra");
            phone.Pick("ListaMotivos", "Tiene producto");
            phone.Tap("Guardar");
            Visits.Alert(phone, "Ingresar Observaciones");
            phone.Type("TxtObservacion", "Vuelve el lunes");
            phone.Tap("Guardar");
            Visits.Alert(phone, "Ingresar ubicacion GPS");
            phone.Tap("ubicacion.png");
            phone.Pick("ComboCilindros", "T-77");
            phone.Tap("Guardar");
            Visits.Alert(phone, "El registro se guardo correctamente");
            Assert.IsType<AppShell>(phone.App.MainPage);

            // The visit is stored with PROCESADO false. Sending happens from the visits query
            // page's Procesar, which J81 covers.
            var v = Visits.Local.GetVisitasClientesSAsync().Result.Single();
            Assert.Equal(("C001", "Pulperia Uno", "Tiene producto", "Vuelve el lunes", "LAT: 9.93|LONGI: -84.08|g: 0", "T-77", "R01", "7", "TEST-DEVICE-1", false),
                (v.IdCliente, v.Cliente, v.MotivoNoCompra, v.Observaciones, v.GPS, v.SerieTanque, v.IdRutaIntegrado, v.IDintGrado, v.IdDispositivo, v.PROCESADO));
        }

        /// <summary>
        /// Seeds a visit without using any page. The client name is "Cliente " plus the code, so
        /// Rows turns "C001" into "Cliente C001".
        /// </summary>
        static void Visita(string cliente, DateTime fecha) => Visits.Local.SaveMotivoNoCompraAsync(new Cls_VisitasClientes
        {
            IdCliente = cliente, Cliente = "Cliente " + cliente, fecha = fecha, GPS = "LAT: 9.93|LONGI: -84.08|g: 0", MotivoNoCompra = "Cerrado",
            Observaciones = "sin gente", IdRutaIntegrado = "R01", IDintGrado = "7", IdDispositivo = "TEST-DEVICE-1", SerieTanque = "",
        }).Wait();

        [Fact]
        public void J80_the_visits_of_the_chosen_day()
        {
            // One visit is today and one is yesterday. Before any date is chosen, the list shows
            // only today's.
            var phone = Visits.Shell("Consulta Visitas por fecha", () => { Visita("C001", Visits.Hoy); Visita("C002", Visits.Hoy.AddDays(-1)); });
            Assert.Equal(new[] { "Cliente C001" }, Rows(phone));
            // The date is set as yyyy-MM-dd text. The list changes only after Consultar is tapped.
            phone.SetDate("FechaIngreso", Visits.Hoy.AddDays(-1).ToString("yyyy-MM-dd"));
            phone.Tap("Consultar");
            Assert.Equal(new[] { "Cliente C002" }, Rows(phone));
        }

        /// <summary>
        /// Keeps the first " | " part of each row and strips its "Cliente: " label. For example,
        /// "Cliente: Cliente C001 | …" becomes "Cliente C001".
        /// </summary>
        static string[] Rows(Phone phone) => phone.Find<ListView>("lsvDetalle").Rows.Select(r => Phone.RowText(r).Split(" | ")[0].Replace("Cliente: ", "")).ToArray();

        [Fact]
        public void J81_pending_visits_are_sent_when_there_is_internet()
        {
            var phone = Visits.Shell("Consulta Visitas por fecha", () => { Visita("C001", Visits.Hoy); Visita("00245", Visits.Hoy.AddDays(-1)); });
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("Procesar");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Single());
            Assert.Empty(Visits.Server("SELECT ID FROM LordaTro_VisitasClientes"));

            Environment.SetEnvironmentVariable("PHONE_NETWORK", "on");
            phone.Tap("Procesar");
            // Once online, every pending visit is sent, including yesterday's, even though the
            // list shows a single day.
            Assert.Empty(Visits.Local.GetVisitasClientesSinProcesarAsync().Result);
            // The server's ordinal string order places "00245" before "C001".
            Assert.Equal(new[] { "00245", "C001" }, Visits.Server("SELECT idCliente FROM LordaTro_VisitasClientes ORDER BY idCliente").Select(r => (string)r[0]));
            // The visit's IDintGrado value "7" arrives in the server column idUsuarioIntgrado.
            Assert.Equal(new object[] { "Cliente C001", "Cerrado", "sin gente", "R01", "7", "TEST-DEVICE-1" },
                Visits.Server("SELECT Cliente, MotivoNoCompra, Observaciones, IdRutaIntegrado, idUsuarioIntgrado, IdDispositivo FROM LordaTro_VisitasClientes WHERE idCliente='C001'").Single());
        }
    }

    /// <summary>J50 Frm_Registro_cambios with PopUp_Agregar_Cilindros_Detalles; J72-J76 Frm_Consulta_Registro_Cambios and its details.</summary>
    public class ChangesTests
    {
        /// <summary>
        /// Adds one line through the popup. The status is picked only when one is given: null
        /// leaves the popup's own status, which is how the "Regalia Gas" line ends up stored as
        /// "N/A".
        /// </summary>
        static void Linea(Phone phone, string capacidad, string estado, string cantidad)
        {
            phone.Tap("Agregar");
            Assert.IsType<PopUp_Agregar_Cilindros_Detalles>(phone.Popup);
            phone.Pick("pickerCapacidad", capacidad);
            if (estado != null) phone.Pick("pickerStatus", estado);
            phone.Type("txtCantidad", cantidad);
            phone.Tap("Guardar");
        }

        [Fact]
        public void J50_a_signed_change_is_saved_sent_with_its_signature_and_printed()
        {
            var phone = Visits.Menu("REGISTRAR CAMBIOS/RECARGAS");
            Assert.IsType<Frm_Registro_cambios>(phone.Page);
            phone.Pick("CambiosRecargas", "Recarga");
            Linea(phone, "25 lb", "Lleno", "3");
            Linea(phone, "25 lb", "Vacío", "2");
            phone.Swipe("lsvDetalle", "2", "Borrar");
            Assert.Equal(new[] { "Capacidad: 25 lb | Tipo: Recarga | Cantidad: 3 | Status: Lleno" }, phone.Find<ListView>("lsvDetalle").Rows.Select(Phone.RowText));
            phone.Tap("ubicacion.png");
            phone.Type("TxtObservaciones", "Cliente satisfecho");
            // The first save has GPS and observations but no signature, so it stops at the
            // signature alert.
            phone.Tap("guardar");
            Visits.Alert(phone, "Ingresar firma del cliente.");
            phone.Sign();
            phone.Tap("guardar");
            Visits.Alert(phone, "El registro se guardo correctamente");
            Assert.IsType<AppShell>(phone.App.MainPage);

            var c = Visits.Local.DevuelveReporteRegistroCambios(Visits.Hoy).Result.Single();
            Assert.Equal(("Recarga", "C001", "Pulperia Uno", "Cliente satisfecho", "LAT: 9.93|LONGI: -84.08|g: 0", true), (c.Tipo, c.idClienteInteGrado, c.Cliente, c.Observaciones, c.GPS, c.PROCESADO));
            Assert.Empty(Visits.Local.GetAdjuntoSinProcesarAsync().Result);
            // The local IdNubeFinal equals the server's ID for the header, and Eliminado starts
            // false.
            Assert.Equal(new object[] { c.IdNubeFinal, "Recarga", "C001", "R01", "7", "Cliente satisfecho", false },
                Visits.Server("SELECT ID, Tipo, idClienteInteGrado, IdRutaIntegrado, UsuarioIntGrado, Observaciones, Eliminado FROM LordaTro_Registro_cambios").Single());
            // The detail row points at the header through IdNubeEncabezado. The line deleted
            // before saving never reaches the server.
            Assert.Equal(new object[] { c.IdNubeFinal, "Recarga", "25 lb", "Lleno", 3 },
                Visits.Server("SELECT IdNubeEncabezado, TipoCilindro, Capacidad, StatusCilindro, CantidadCilindros FROM LordaTro_Registro_cambios_Detalles").Single());
            // The server stores the signature as base64 in ArchivoFoto, with the header's cloud id
            // as text in Referencia and user "7".
            var imagen = Visits.Server("SELECT ArchivoFoto, Referencia, Tipo, Usuario FROM LordaTro_imagenes").Single();
            Assert.Equal(new object[] { c.IdNubeFinal.ToString(), "Registro_Cambio", "7" }, imagen.Skip(1));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, Convert.FromBase64String((string)imagen[0]).Take(4));

            Assert.Contains("**Cambios y Recargas**", Visits.Printed);
            // The ticket's layout is: a client line, a 32-asterisk separator, the movement type,
            // indented "capacity status: count" lines, another separator, and the total.
            Assert.Contains("Cliente: C001 Pulperia Uno\n********************************\nRecarga\n  25 lb Lleno: 3\n********************************\nTotal cilindros: 3\n", Visits.Printed);
        }

        [Fact]
        public void J50_the_type_is_required_valve_changes_take_valve_kinds_and_a_regalia_is_not_printed()
        {
            var phone = Visits.Menu("REGISTRAR CAMBIOS/RECARGAS");
            // Agregar is refused until a movement type has been chosen.
            phone.Tap("Agregar");
            Visits.Alert(phone, "Seleccionar Tipo Movimiento");

            phone.Pick("CambiosRecargas", "Cambio/Valvulas");
            phone.Tap("Agregar");
            // For valve changes the capacity picker lists valve kinds instead of capacities, and
            // the status is locked to "N/A".
            Assert.Equal(new[] { "Metal Recarga", "Metal Stock", "Aluminio Recarga", "Aluminio Stock" }, phone.Find<Picker>("pickerCapacidad").Items);
            Assert.Equal(("N/A", false), (phone.Find<Picker>("pickerStatus").SelectedItem, phone.Find<Picker>("pickerStatus").IsEnabled));
            // Back closes the popup without adding a line.
            phone.Back();
            Assert.Empty(phone.Find<ListView>("lsvDetalle").Rows);
            phone.Tap("ubicacion.png");
            phone.Sign();
            phone.Tap("guardar");
            // Even with GPS and a signature, a save with no lines is rejected, and nothing is
            // stored locally or on the server.
            Visits.Alert(phone, "Debe ingresar (Cambios/Recargas).");
            Assert.Empty(Visits.Local.GetCambiosAsync().Result);
            Assert.Empty(Visits.Server("SELECT ID FROM LordaTro_Registro_cambios"));

            phone.Pick("CambiosRecargas", "Regalia Gas");
            Linea(phone, "25 lb", null, "1");
            phone.Tap("ubicacion.png");
            phone.Sign();
            phone.Tap("guardar");
            Visits.Alert(phone, "El registro se guardo correctamente");
            Assert.Equal(new object[] { "Regalia Gas", "N/A", 1 }, Visits.Server("SELECT TipoCilindro, StatusCilindro, CantidadCilindros FROM LordaTro_Registro_cambios_Detalles").Single());
            Assert.Equal("", Visits.Printed);
        }

        [Fact]
        public void J72_J76_the_days_changes_open_on_their_lines_and_reprint()
        {
            // One change is dated today and one yesterday. Consultar lists only today's.
            var phone = Visits.Shell("Registro de Cambios/Recargas", () =>
            {
                Visits.Cambio(Visits.Hoy, "Cambios", 2, "Vacío");
                Visits.Cambio(Visits.Hoy.AddDays(-1), "Recarga", 5);
            });
            phone.Tap("Consultar");
            var row = Phone.RowText(phone.Find<ListView>("lsvDetalle").Rows.Single());
            Assert.Contains("Cliente: Pulperia Uno", row);
            Assert.Contains("Tipo: Cambios", row);

            // The details page is opened, left, and opened again to show that a second visit still
            // loads the lines.
            phone.Select("lsvDetalle", "1");
            Assert.IsType<Frm_Consulta_Registro_Cambios_Detalles>(phone.Page);
            phone.Back();
            phone.Select("lsvDetalle", "1");
            Assert.IsType<Frm_Consulta_Registro_Cambios_Detalles>(phone.Page);
            // A detail row reads "Tipo Cilindros | Capacidad | Status | Cantidad". The print icon
            // on this page reprints that change.
            Assert.Equal("Tipo Cilindros: Cambios | Capacidad: 25 lb | Status: Vacío | Cantidad: 2", Phone.RowText(phone.Find<ListView>("lsvDetalle").Rows.Single()));
            phone.Tap("imprimir.png");
            Assert.Contains("Cliente: C001 Pulperia Uno\n********************************\nCambios\n  25 lb Vacío: 2\n", Visits.Printed);
        }

        [Fact]
        public void J73_pending_changes_are_sent_with_their_lines()
        {
            // The seeded change is still pending, so Procesar has something to send.
            var phone = Visits.Shell("Registro de Cambios/Recargas", () => Visits.Cambio(Visits.Hoy, "Cambios", 2));
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("Procesar");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Single());
            // After the offline toast, no busy marker "(working...)" is left on screen, and the
            // change stays local.
            Assert.DoesNotContain("(working...)", phone.Screen());
            Assert.Single(Visits.Local.GetCambiosAsync().Result);

            Environment.SetEnvironmentVariable("PHONE_NETWORK", "on");
            phone.Tap("Procesar");
            Assert.Empty(Visits.Local.GetCambiosAsync().Result);
            var id = Visits.Server("SELECT ID FROM LordaTro_Registro_cambios WHERE Tipo='Cambios'").Single()[0];
            Assert.Equal(new object[] { id, 2 }, Visits.Server("SELECT IdNubeEncabezado, CantidadCilindros FROM LordaTro_Registro_cambios_Detalles").Single());
            Assert.Single(phone.Find<ListView>("lsvDetalle").Rows);
        }

        [Fact]
        public void J74_a_deleted_change_leaves_the_list_and_is_marked_on_the_server()
        {
            var phone = Visits.Shell("Registro de Cambios/Recargas", () =>
            {
                // The server row exists before the local change is marked as processed with 1. The
                // local delete therefore targets a row the server already has.
                TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_Registro_cambios (UsuarioIntGrado,Fecha,idClienteInteGrado,Cliente,Eliminado,Tipo) VALUES ('7','2026-01-01','C001','Pulperia Uno',0,'Cambios')");
                var c = Visits.Cambio(Visits.Hoy, "Cambios", 2);
                Visits.Local.PoneProcesadoRegistroCambioAsync(c.ID, 1).Wait();
            });
            phone.Tap("Consultar");
            // After the delete is confirmed, the row leaves the list at once, but the server's
            // Eliminado stays false until the next Procesar.
            phone.Swipe("lsvDetalle", "1", "Eliminar");
            Visits.Alert(phone, "¿Está de acuerdo en eliminar este documento?");
            Assert.Empty(phone.Find<ListView>("lsvDetalle").Rows);
            Assert.False((bool)Visits.Server("SELECT Eliminado FROM LordaTro_Registro_cambios").Single()[0]);

            // Procesar sends the pending deletion. The server row becomes Eliminado and no
            // deleted-but-unsent change remains.
            phone.Tap("Procesar");
            Assert.True((bool)Visits.Server("SELECT Eliminado FROM LordaTro_Registro_cambios").Single()[0]);
            Assert.Empty(Visits.Local.Get_Registro_cambios_SinProcesarEliminadoAsync().Result);
        }

        [Fact]
        public void J75_the_day_print_adds_up_the_days_lines_without_the_deleted_ones()
        {
            // Today's data is Recarga 2 and 3, Cambios 1 Vacío, and a Recarga of 40 that is then
            // marked deleted. Yesterday has a Recarga of 7. The day print must show Recarga 2+3=5
            // and Cambios 1, for a total of 6, leaving out the 40 and the 7.
            var phone = Visits.Shell("Registro de Cambios/Recargas", () =>
            {
                Visits.Cambio(Visits.Hoy, "Recarga", 2);
                Visits.Cambio(Visits.Hoy, "Recarga", 3);
                Visits.Cambio(Visits.Hoy, "Cambios", 1, "Vacío");
                Visits.Local.ActualizaEliminarCambio(Visits.Cambio(Visits.Hoy, "Recarga", 40).ID).Wait();
                Visits.Cambio(Visits.Hoy.AddDays(-1), "Recarga", 7);
            });
            phone.Tap("Imp desglose x día");
            var printed = Visits.Printed;
            Assert.Contains("**Cambios, Recargas y Revisiones del Dia**", printed);
            // The header uses dd/MM/yyyy for the date, followed by the session's route.
            Assert.Contains("Fecha: " + Visits.Hoy.ToString("dd/MM/yyyy") + "\nRuta: R01\n", printed);
            // Types are printed in alphabetical order, Cambios before Recarga, with each capacity
            // and status summed across the day's changes.
            Assert.Contains("\nCambios\n  25 lb Vacío: 1\nRecarga\n  25 lb Lleno: 5\n********************************\nTotal cilindros: 6\n", printed);
        }
    }

    /// <summary>Frm_GASTOS (flyout "Gastos/Depositos"): J54-J57; Frm_Gasto_Seleccionado as its only caller opens it.</summary>
    public class ExpensesTests
    {
        /// <summary>
        /// Seeds expense type 4, "Parqueo", and bank code 2 before the page opens, then runs any
        /// extra setup the caller supplies.
        /// </summary>
        static Phone Gastos(Action prepare = null) => Visits.Shell("Gastos/Depositos", () =>
        {
            Visits.Local.SincronizaListaGastosAsync(new Cls_Lista_Gastos { Codigo = 4, NombreGasto = "Parqueo" }).Wait();
            Visits.Local.SincronizaListaBancosAsync(new Cls_lista_Bancos { Codigo = 2, NombreBanco = "Banco Nacional" }).Wait();
            prepare?.Invoke();
        });

        /// <summary>
        /// Code 0 marks a deposit (type "Depósito"); any other code is stored as a "Parqueo"
        /// expense. The company is stored as a code such as "01" or "06", which the picker shows as
        /// a name.
        /// </summary>
        static void Gasto(string compania, string referencia, decimal monto, DateTime fecha, int codigo = 4) => Visits.Local.SaveGASTOSAsync(new Cls_GASTOS
        { Codigo = codigo, TipoGasto = codigo == 0 ? "Depósito" : "Parqueo", NumeroReferencia = referencia, monto = monto, fecha = fecha, Compania = compania, IDintGrado = "7", Ruta = "R01" }).Wait();

        /// <summary>
        /// Keeps the second " | " part of each row, the "# Referencia: …" text.
        /// </summary>
        static string[] Referencias(Phone phone) => phone.Find<ListView>("lsvDetalle").Rows.Select(r => Phone.RowText(r).Split(" | ")[1]).ToArray();

        [Fact]
        public void J54_an_expense_needs_company_type_reference_and_amount_and_is_sent()
        {
            var phone = Gastos();
            // "Gasto" switches the page to expense entry. Each Guardar then names the first
            // missing field.
            phone.Tap("Gasto");
            phone.Tap("Guardar");
            Visits.Alert(phone, "Seleccionar Compañia");
            phone.Pick("ComboCompania", "PRIVETIX");
            phone.Tap("Guardar");
            Visits.Alert(phone, "Seleccionar gasto");
            phone.Pick("comboGastos", "Parqueo");
            phone.Tap("Guardar");
            Visits.Alert(phone, "Ingresar # Referencia");
            phone.Type("TxtReferencia", "P-12");
            // The text "diez" does not count as an amount, so the alert asks for the amount as if
            // none were typed.
            phone.Type("txtMonto", "diez");
            phone.Tap("Guardar");
            Visits.Alert(phone, "Ingresar Monto");
            phone.Type("txtMonto", "1500");
            phone.Type("TxtDetalle", "Parqueo centro");
            phone.Tap("Guardar");
            Visits.Alert(phone, "El registro se guardo correctamente");

            Assert.Equal(new[] { "# Referencia: P-12" }, Referencias(phone));
            // Totals are shown with thousands separators and two decimals, so 1500 becomes
            // "1,500.00".
            Assert.Equal(("Gastos: 1,500.00", "Depositos: 0.00"), (phone.Find<Label>("totalGastos").Text, phone.Find<Label>("totalDeposito").Text));
            var g = Visits.Local.GetGASTOSAsync().Result.Single();
            // The picked company name is stored as code "01", and Procesado is true because saving
            // while online also sends the row.
            Assert.Equal((4, "Parqueo", "P-12", 1500m, "Parqueo centro", "01", "R01", "7", true), (g.Codigo, g.TipoGasto, g.NumeroReferencia, g.monto, g.Detalle, g.Compania, g.Ruta, g.IDintGrado, g.Procesado));
            // An expense reaches the server with an empty Banco and with Eliminado false.
            Assert.Equal(new object[] { g.IdNubeFinal, 4, "Parqueo", "P-12", 1500m, "01", "", false },
                Visits.Server("SELECT IdNube, idGasto, NombreGasto, Referencia, Monto, Compania, Banco, Eliminado FROM LordaTro_GASTOSDEPOSITOS").Single());
        }

        [Fact]
        public void J55_a_deposit_needs_its_bank()
        {
            var phone = Gastos();
            phone.Tap("Deposito");
            // In deposit mode the expense type picker is missing, so Find throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => phone.Find<Picker>("comboGastos"));
            phone.Pick("ComboCompania", "SUPER GAS");
            phone.Type("TxtReferencia", "D-77");
            phone.Type("txtMonto", "250000");
            phone.Tap("Guardar");
            // The bank is the only field left empty, and save stops on it.
            Visits.Alert(phone, "Seleccionar Banco");
            phone.Pick("ComboBANCO", "Banco Nacional");
            phone.Tap("Guardar");
            Visits.Alert(phone, "El registro se guardo correctamente");

            // A deposit counts toward Depositos, not Gastos, and reaches the server as idGasto 0
            // with the bank's name.
            Assert.Equal(("Gastos: 0.00", "Depositos: 250,000.00"), (phone.Find<Label>("totalGastos").Text, phone.Find<Label>("totalDeposito").Text));
            Assert.Equal(new object[] { 0, "Depósito", "D-77", 250000m, "06", "Banco Nacional" },
                Visits.Server("SELECT idGasto, NombreGasto, Referencia, Monto, Compania, Banco FROM LordaTro_GASTOSDEPOSITOS").Single());
        }

        [Fact]
        public void J54_offline_the_expense_waits_with_a_toast_and_goes_up_with_the_next_one()
        {
            var phone = Gastos();
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("Gasto");
            phone.Pick("ComboCompania", "PRIVETIX");
            phone.Pick("comboGastos", "Parqueo");
            phone.Type("TxtReferencia", "P-1");
            phone.Type("txtMonto", "1000");
            phone.Tap("Guardar");
            Visits.Alert(phone, "El registro se guardo correctamente");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Single());
            Assert.Empty(Visits.Server("SELECT IdNube FROM LordaTro_GASTOSDEPOSITOS"));

            Environment.SetEnvironmentVariable("PHONE_NETWORK", "on");
            phone.Type("TxtReferencia", "P-2");
            phone.Type("txtMonto", "2000");
            phone.Tap("Guardar");
            Visits.Alert(phone, "Seleccionar gasto");
            phone.Pick("comboGastos", "Parqueo");
            phone.Tap("Guardar");
            Visits.Alert(phone, "El registro se guardo correctamente");
            // The second save, made online, sends the waiting P-1 as well, in the order the rows
            // were created.
            Assert.Equal(new[] { "P-1", "P-2" }, Visits.Server("SELECT Referencia FROM LordaTro_GASTOSDEPOSITOS ORDER BY IdNube").Select(r => (string)r[0]));
            Assert.Empty(Visits.Local.GetGastoSinProcesarAsync().Result);
        }

        [Fact]
        public void J56_the_list_shows_todays_rows_of_the_chosen_company()
        {
            var phone = Gastos(() =>
            {
                // Four rows: two today for company "01" (an expense and a deposit), one today for
                // "06", and one yesterday for "01".
                Gasto("01", "A-1", 100, Visits.Hoy);
                Gasto("01", "A-2", 200, Visits.Hoy, 0);
                Gasto("06", "S-1", 300, Visits.Hoy);
                Gasto("01", "A-0", 400, Visits.Hoy.AddDays(-1));
            });
            // The list stays empty until a company is picked. After that it shows only that
            // company's rows from today.
            Assert.Empty(phone.Find<ListView>("lsvDetalle").Rows);
            phone.Pick("ComboCompania", "PRIVETIX");
            Assert.Equal(new[] { "# Referencia: A-1", "# Referencia: A-2" }, Referencias(phone));
            phone.Pick("ComboCompania", "SUPER GAS");
            Assert.Equal(new[] { "# Referencia: S-1" }, Referencias(phone));
        }

        [Fact]
        public void J57_a_row_is_deleted_on_the_server_first_then_on_the_phone()
        {
            var phone = Gastos(() =>
            {
                // The server holds A-1 before the local A-1, the first local row, is marked
                // processed with 1. A-2 is never sent first.
                TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_GASTOSDEPOSITOS (idGasto,NombreGasto,Referencia,Monto,Fecha,Compania,Eliminado) VALUES (4,'Parqueo','A-1',100,'2026-01-01','01',0)");
                Gasto("01", "A-1", 100, Visits.Hoy);
                Visits.Local.PoneProcesadoGastoAsync(1, 1).Wait();
                Gasto("01", "A-2", 200, Visits.Hoy, 0);
            });
            phone.Pick("ComboCompania", "PRIVETIX");
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            // While offline, selecting a row shows the toast and deletes nothing, so both local
            // rows remain.
            phone.Select("lsvDetalle", "A-1");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Single());
            Assert.Equal(2, Visits.Local.GetGASTOSAsync().Result.Count);

            Environment.SetEnvironmentVariable("PHONE_NETWORK", "on");
            // Online, the unsent A-2 is deleted: it disappears from the phone and the totals, and
            // it appears on the server as a row already marked Eliminado.
            phone.Select("lsvDetalle", "A-2");
            Visits.Alert(phone, "¿Deseas eliminar el registro seleccionado?");
            Assert.Equal(new[] { "# Referencia: A-1" }, Referencias(phone));
            Assert.Equal(("Gastos: 100.00", "Depositos: 0.00"), (phone.Find<Label>("totalGastos").Text, phone.Find<Label>("totalDeposito").Text));
            Assert.Equal(new[] { "A-1" }, Visits.Local.GetGASTOSAsync().Result.Select(g => g.NumeroReferencia));
            Assert.Equal(new[] { ("A-1", false), ("A-2", true) }, Visits.Server("SELECT Referencia, Eliminado FROM LordaTro_GASTOSDEPOSITOS ORDER BY IdNube").Select(r => ((string)r[0], (bool)r[1])));
            // The sent A-1 is then marked Eliminado on the server and removed from the list.
            // Afterwards every server row is flagged.
            phone.Select("lsvDetalle", "A-1");
            Visits.Alert(phone, "¿Deseas eliminar el registro seleccionado?");
            Assert.Empty(Referencias(phone));
            Assert.All(Visits.Server("SELECT Eliminado FROM LordaTro_GASTOSDEPOSITOS"), r => Assert.True((bool)r[0]));
        }

        [Fact]
        public void J97_the_selected_expense_page_shows_the_row_and_marks_it_deleted()
        {
            var phone = Gastos(() => Gasto("01", "A-1", 1234.5m, Visits.Hoy));
            var gasto = Visits.Local.GetGASTOSAsync().Result.Single();
            // The page is pushed on the phone's thread with the row already set, so the labels
            // show that row.
            phone.Run(() => phone.Page.Navigation.PushAsync(new Frm_Gasto_Seleccionado { EncabezadoGasto = gasto }));
            // Amounts use two decimals and thousands separators, so 1234.5 becomes "1,234.50".
            Assert.Equal(("Parqueo", "A-1", "1,234.50"), (phone.Find<Label>("TxtTipo").Text, phone.Find<Label>("txtReferencia").Text, phone.Find<Label>("txtMonto").Text));
            phone.Tap("Eliminar");
            Visits.Alert(phone, "¿Deseas eliminar el registro seleccionado?");
            // After the confirmation the app returns to Frm_GASTOS. The local row is kept, but
            // looking it up by ID shows it flagged Eliminado.
            Assert.IsType<Frm_GASTOS>(phone.Page);
            Assert.True(Visits.Local.GetGASTOSAsync(gasto.ID).Result.Eliminado);
        }
    }

    /// <summary>Frm_Suministro_Combustible_Unidades (J77) and Frm_Consulta_Suministro_Combustible_Unidades (J78, J79).</summary>
    public class FuelTests
    {
        /// <summary>The fleet, suppliers and fuels as the data sync (J51) stores them.</summary>
        static void Catalogos()
        {
            // Fleet unit code 5 with plate CL-100 is shown as "Camion 5". Supplier and fuel are
            // each stored under a separate ID and code.
            Visits.Local.SincronizaFLOTASAsync(new Cls_FLOTA { CODIGO = 5, ID_UNIDAD = 55, RESPONSABLE = "101110111", PLACA = "CL-100", NUMERO_UNIDAD = "Camion 5" }).Wait();
            Visits.Local.SincronizaListaProveedoresAsync(new Cls_Proveedores { ID = 3, Codigo = 10, NOMBRE = "Bomba Uno" }).Wait();
            Visits.Local.SincronizaListaCombustibleAsync(new Cls_Tipo_Combustible { ID = 4, Codigo = 2, NOMBRE = "Diesel" }).Wait();
        }

        [Fact]
        public void J77_a_fuel_supply_checks_each_field_then_is_saved_and_sent()
        {
            var phone = Visits.Shell("SUMINISTRO COMBUSTIBLE", Catalogos);
            // The driver entry starts already filled, and the test clears it so the driver check
            // can be reached in turn.
            Assert.Equal("Ana Mora", phone.Find<Entry>("TxtChofer").Text);
            phone.Type("TxtChofer", "");
            // Each pair is an alert, in the order the page checks its fields, and the input that
            // clears it. Each loop turn saves, expects that alert, and then fixes the field.
            var pasos = new (string Alerta, Action Arreglo)[]
            {
                ("Debe ingresar al Dispensador.", () => phone.Type("TxtDispensador", "Juan Perez")),
                ("Debe ingresar al Chofer.", () => phone.Type("TxtChofer", "Ana Mora")),
                ("Debe ingresar la Ruta.", () => phone.Type("TxtRuta", "R01")),
                ("Seleccionar Flota", () => phone.Pick("ComboFlota", "Camion 5")),
                ("Seleccionar Proveedor.", () => phone.Pick("ComboProveedor", "Bomba Uno")),
                ("Debe ingresar una cantidad valida.", () => phone.Type("TxtCantidadLitros", "45.5")),
                ("Seleccionar Tipo Combustible.", () => phone.Pick("ComboTipoCombustible", "Diesel")),
                ("Debe ingresar el kilometraje.", () => phone.Type("TxtKilometraje", "120500")),
                ("Debe ingresar el consecutivo de la Maria.", () => phone.Type("TxtMaria", "3321")),
            };
            // Non-numeric litres make the quantity check fail until the loop types 45.5 in its
            // place.
            phone.Type("TxtCantidadLitros", "mucho");
            foreach (var (alerta, arreglo) in pasos)
            {
                phone.Tap("guardar");
                Visits.Alert(phone, alerta);
                arreglo();
            }
            phone.Tap("guardar");
            Visits.Alert(phone, "El registro se guardo correctamente");
            Assert.IsType<AppShell>(phone.App.MainPage);

            var s = Visits.Local.DevuelveUltimoSuministroCombustible(Visits.Hoy).Result.Single();
            // The stored CodigoPlaca is the fleet's CODIGO, 5, and Procesado is true because the
            // save also sent the row.
            Assert.Equal(("CL-100", 5, "Bomba Uno", "Diesel", 45.5f, "LAT: 9.93|LONGI: -84.08|g: 0", true), (s.Nplaca, s.CodigoPlaca, s.Proveedor, s.TipoCombustible, s.CantidadLitros, s.GPS, s.Procesado));
            // On the server, litres, kilometres and the Maria consecutive come back as doubles, so
            // 45.5f is read back as 45.5.
            Assert.Equal(new object[] { "7", "Bomba Uno", 45.5, "Diesel", "CL-100", 5, 120500.0, 3321.0, "Juan Perez", "Ana Mora", "R01" },
                Visits.Server("SELECT UsuarioIntGrado, Proveedor, CantidadLitros, TipoCombustible, Nplaca, CodigoPlaca, Kilometraje, Maria, Dispensador, Chofer, Ruta FROM LordaTro_Suministro_Combustible_Unidades").Single());
            // FechaHora on the server carries today's date. The time part is not compared.
            Assert.Equal(Visits.Hoy.Date, ((DateTime)Visits.Server("SELECT FechaHora FROM LordaTro_Suministro_Combustible_Unidades").Single()[0]).Date);
        }

        [Fact]
        public void J77_litres_typed_with_a_decimal_comma_and_a_quoted_note_reach_the_server()
        {
            var phone = Visits.Shell("SUMINISTRO COMBUSTIBLE", Catalogos);
            CultureInfo cultura = null;
            // The culture is swapped on the phone's thread to es-CR, where the comma is the
            // decimal separator, so "12,5" reads as 12.5. The finally block restores the old
            // culture even if a step fails.
            phone.Run(() => { cultura = CultureInfo.CurrentCulture; CultureInfo.CurrentCulture = new CultureInfo("es-CR"); });
            try
            {
                phone.Type("TxtDispensador", "Juan Perez");
                phone.Type("TxtRuta", "R01");
                phone.Pick("ComboFlota", "Camion 5");
                phone.Pick("ComboProveedor", "Bomba Uno");
                phone.Type("TxtCantidadLitros", "12,5");
                phone.Pick("ComboTipoCombustible", "Diesel");
                phone.Type("TxtKilometraje", "120500");
                phone.Type("TxtMaria", "3321");
                phone.Type("TxtObservaciones", "Factura a nombre de 'Transportes Mora'");
                phone.Tap("guardar");
                Visits.Alert(phone, "El registro se guardo correctamente");
            }
            finally { phone.Run(() => CultureInfo.CurrentCulture = cultura); }
            // Nothing is left pending locally. The server row keeps the note with its single
            // quotes intact.
            Assert.Empty(Visits.Local.GetSuministroCombustibleAsync().Result);
            Assert.Equal(new object[] { 12.5, "Factura a nombre de 'Transportes Mora'", 120500.0 },
                Visits.Server("SELECT CantidadLitros, Observaciones, Kilometraje FROM LordaTro_Suministro_Combustible_Unidades").Single());
        }

        /// <summary>
        /// FechaHora is stored as yyyy-MM-dd HH:mm:ss text next to the Fecha date.
        /// </summary>
        static void Suministro(DateTime fecha, float litros) => Visits.Local.Save_Suministro_Combustible(new Cls_Suministro_Combustible_Unidades
        {
            Fecha = fecha, FechaHora = fecha.ToString("yyyy-MM-dd HH:mm:ss"), UsuarioIntGrado = "7", Proveedor = "Bomba Uno", CantidadLitros = litros, TipoCombustible = "Diesel",
            Nplaca = "CL-100", CodigoPlaca = 5, GPS = "LAT: 9.93|LONGI: -84.08|g: 0", Kilometraje = 1000, Maria = 1, Dispensador = "Juan", Chofer = "Ana Mora", Ruta = "R01",
        }).Wait();

        /// <summary>
        /// Keeps the third " | " part of each row, the litres text.
        /// </summary>
        static string[] Litros(Phone phone) => phone.Find<ListView>("lsvDetalle").Rows.Select(r => Phone.RowText(r).Split(" | ")[2]).ToArray();

        [Fact]
        public void J78_the_supplies_of_the_chosen_day()
        {
            // Today's 40 litres are listed first, shown without decimals. After the date change
            // only yesterday's 25 remain.
            var phone = Visits.Shell("CONSULTA SUMINISTRO COMBUSTIBLE UNIDAD", () => { Suministro(Visits.Hoy, 40); Suministro(Visits.Hoy.AddDays(-1), 25); });
            Assert.Equal(new[] { "Cantidad de Litros: 40" }, Litros(phone));
            phone.SetDate("FechaIngreso", Visits.Hoy.AddDays(-1).ToString("yyyy-MM-dd"));
            phone.Tap("Consultar");
            Assert.Equal(new[] { "Cantidad de Litros: 25" }, Litros(phone));
        }

        [Fact]
        public void J79_pending_supplies_are_sent_when_there_is_internet()
        {
            // While offline, both supplies stay pending after the toast.
            var phone = Visits.Shell("CONSULTA SUMINISTRO COMBUSTIBLE UNIDAD", () => { Suministro(Visits.Hoy, 40); Suministro(Visits.Hoy.AddDays(-1), 25); });
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("Procesar");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Single());
            Assert.Equal(2, Visits.Local.GetSuministroCombustibleAsync().Result.Count);

            Environment.SetEnvironmentVariable("PHONE_NETWORK", "on");
            // Once online, both are sent, including yesterday's, and read back from the server in
            // litre order as 25.0 and 40.0.
            phone.Tap("Procesar");
            Assert.Empty(Visits.Local.GetSuministroCombustibleAsync().Result);
            Assert.Equal(new[] { 25.0, 40.0 }, Visits.Server("SELECT CantidadLitros FROM LordaTro_Suministro_Combustible_Unidades ORDER BY CantidadLitros").Select(r => (double)r[0]));
        }
    }
}
