/*
 * End-to-end tests that drive the app through a simulated phone and check what the end-of-day
 * screens show, save, print and upload. StartDay seeds each test's local database and starts the
 * app, then the helper builders insert invoices, discharges, cash counts and expenses in the shape
 * the data-entry pages would save them. Each test then taps through the pages and checks the
 * screen text, the local records, the printer's text file (read through Printed) and rows on the
 * server database (read through Server). Several tests send data twice on purpose, because voids
 * are uploaded by a later send.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>J46 direct discharge, J48 sales summary, J58-J65 the day's invoices and the closing, J66-J69 the day's discharges, J70-J71 the cash count.</summary>
    public class ClosingTests
    {
        /// <summary>A started day on route R01 with printer MTP-2: catalogues, start of day, the route, prices, client C001 and its tank, as the syncs and pages leave them.</summary>
        static Phone StartDay(int tipoFactura, Action prepare = null) => TestPhone.Start(() =>
        {
            Seed.DayStarted(tipoFactura);
            App.Database.SaveRUTASAsync(new Cls_RUTAS { CODIGORUTA = "R01", NOMBRERUTA = "Ruta Norte", tipo_fact = tipoFactura }).Wait();
            foreach (var (articulo, monto) in new[] { ("Kdegas", 700.0), ("Ldegas", 400.0) })
                App.Database.SincronizaPRECIOAsync(new Cls_PRECIO_PRODUCTOS { ID_ARTICULO = articulo, MONTO = monto, ID_PRECIO = "", TIPO_PRECIO = "1" }).Wait();
            App.Database.SaveCLIENTESAsync(new Cls_CLIENTES
            { CODIGO = "C001", NOMBRE = "Hotel Sol", NOMBRE_COMERCIAL = "Sol SA", ID_PRECIO = "1", ID_VENDEDOR = "R01", DiasVisita = "LKMJVSD", ACTIVO = true, IDENTIFICACION = "3101000001" }).Wait();
            App.Database.SincronizaListaTanquesAsync(new Cls_Registra_Tanque { IdCliente = "C001", SerieTanque = "TS-500" }).Wait();
            prepare?.Invoke();
        });

        /// <summary>
        /// Every record date and "today" filter in these tests comes from the database's adjusted
        /// clock, so the seeded records fall on the same day that the app's screens query.
        /// </summary>
        static DateTime Today => App.Database.GetAdjustedDateTime();

        /// <summary>An invoice as Frm_FACTURACION saves it: header, one Q25 line per 8,500 and, for cash, its payment.</summary>
        static Cls_ENCABEZADO_FACTURA Invoice(string compania, string tom, double total, Cls_FORMA_PAGO pago = null, string cliente = "Hotel Sol", string ruta = "R01", DateTime? fecha = null, bool eliminado = false)
        {
            var h = new Cls_ENCABEZADO_FACTURA
            {
                TipoFactura = 1, Compania = compania, FECHA = fecha ?? Today, IDCLIENTEINTEGRADO = "C001", CLIENTE = cliente, NOMBRECOMERCIAL = "Sol SA", IDRUTAINTEGRADO = ruta,
                TOTAL = total, FORMAPAGO = pago == null ? "Credito" : "Contado", DIAS = pago == null ? 30 : 0, TOM = tom, PERSONAORDENO = "", observaciones = "",
                IDDISPOSITIVO = "TEST-DEVICE-1", IDUSUARIOINTEGRADO = "7", ReImprimirFactCopia = 2, ReImprimirFactOriginal = 1, ImprimeTramite = "NO",
                CedulaCliente = "3101000001", GPS = "LAT: 9.93|LONGI: -84.08|g: 0", Eliminado = eliminado,
            };
            App.Database.SaveENCABEZADOAsync(h).Wait();
            if (pago != null) { pago.IDFACTURA = h.ID; App.Database.SaveFORMA_PAGOAsync(pago).Wait(); }
            App.Database.SaveDetalleFacturaAsync(new Cls_DETALLE_FACTURA
            { IDFACTURA = h.ID, CODIGOPRODUCTO = "25libPre", NOMBREPRODUCTO = "Q25", CANTIDAD = (decimal)(total / 8500), PRECIOVENTA = 8500, TOTAL = total }).Wait();
            return h;
        }

        /// <summary>A direct discharge as Frm_Descarga_Directa saves it.</summary>
        static Cls_Descarga_Directa Discharge(string tom, string serie, decimal litros, string cliente = "Hotel Sol", DateTime? fecha = null)
        {
            var d = new Cls_Descarga_Directa
            {
                Motivo = "Tanque vacio", Compania = "08", FECHA = fecha ?? Today, PERSONAORDENO = "", IDCLIENTEINTEGRADO = "C001", CLIENTE = cliente, IDRUTAINTEGRADO = "R01",
                NOMBRECOMERCIAL = "Sol SA", TOM = tom, observaciones = "", IDDISPOSITIVO = "TEST-DEVICE-1", IDUSUARIOINTEGRADO = "7", ReImprimirFactOriginal = 1, ReImprimirFactCopia = 2,
                SerieTanque = serie, InicialA = 10, FinalA = 130, PorcentajeInicial = 15, PorcentajeFinal = 80, CedulaCliente = "3101000001", GPS = "LAT: 9.93|LONGI: -84.08|g: 0",
            };
            App.Database.SaveDescargaDirectaAsync(d).Wait();
            App.Database.SaveDetalleDescargaDirectaAsync(new Cls_DETALLE_DESCARGA_DIRECTA { IDDESCARGADIRECTA = d.ID, NOMBREPRODUCTO = "LTS", CODIGOPRODUCTO = "Ldegas", CANTIDAD = litros }).Wait();
            return d;
        }

        /// <summary>A cash count as FrmBilletesMonedas saves it.</summary>
        static void CashCount(string compania, decimal cincoMil, DateTime? fecha = null) =>
            App.Database.SaveBILLETESAsync(new ClsBilletesMonedas
            { Compania = compania, Fecha = fecha ?? Today, UsuarioIntgrado = "7", V5MIL = cincoMil, MontoEfectivo = cincoMil * 5000, MontoTotal = cincoMil * 5000, KMFinal = 1180 }).Wait();

        /// <summary>An expense (Codigo > 0) or deposit (Codigo 0) as Frm_GASTOS saves it.</summary>
        static void Expense(int codigo, decimal monto) =>
            App.Database.SaveGASTOSAsync(new Cls_GASTOS { Codigo = codigo, TipoGasto = codigo == 0 ? "Deposito" : "Combustible", NumeroReferencia = "R-" + codigo, monto = monto, fecha = Today, Ruta = "R01", IDintGrado = "7", Compania = "01" }).Wait();

        /// <summary>
        /// The printer writes to a text file named after the printer. Tests that print twice delete
        /// it between prints or count repeated blocks, because the file can hold more than one
        /// print.
        /// </summary>
        static string Printed => File.ReadAllText(Path.Combine(TestPhone.DataFolder, "printers", "MTP-2.txt"));
        /// <summary>
        /// Runs SQL on the server database and returns its raw rows, which is how the tests check
        /// what each upload actually sent.
        /// </summary>
        static List<object[]> Server(string sql) => TestPhone.Exec("LORDATRO", sql).Rows;
        /// <summary>
        /// Turns every row of a list view into its displayed text, with "lsvDetalle" as the default
        /// list.
        /// </summary>
        static string[] Rows(Phone phone, string list = "lsvDetalle") => phone.Find<ListView>(list).Rows.Select(Phone.RowText).ToArray();

        /// <summary>
        /// Uses invoice type 1, opens the invoice query and taps a company tab. The default tab is
        /// the one that lists the "01" invoices in these tests.
        /// </summary>
        static Phone OpenInvoices(Action prepare, string company = "TOMZA")
        {
            var phone = StartDay(1, prepare);
            phone.Open("Consulta Facturas");
            phone.Tap(company);
            return phone;
        }

        /// <summary>J52's "Enviar Datos": the upload that also sends what was voided or changed.</summary>
        static void SendData(Phone phone)
        {
            phone.Open("Sincroniza Datos");
            phone.Tap("Enviar Datos");
            phone.Answer("si");
        }

        // ------------------------------------------------------------------ J46 direct discharge

        static Phone OpenDischarge(Action prepare = null)
        {
            var phone = StartDay(2, prepare);
            phone.Tap("CONTINUAR");
            phone.Tap("buscar.png");
            phone.Select("lsvDetalle", "C001");
            phone.Tap("valvula.png");
            Assert.IsType<Frm_Descarga_Directa>(phone.Page);
            return phone;
        }

        /// <summary>
        /// Fills every field the discharge page checks, using 120 litres and the same readings,
        /// percentages, reason and tank as the Discharge helper, so saved and printed values can be
        /// compared to fixed text.
        /// </summary>
        static void FillDischarge(Phone phone)
        {
            phone.Tap("Ltrs");
            phone.Type("txtcantidad", "120");
            phone.Tap("Guardar");
            phone.Type("TxtInicial", "10"); phone.Type("TxtFinal", "130");
            phone.Type("TxtPorcentajeInicial", "15"); phone.Type("TxtPorcentajeFinal", "80");
            phone.Type("txtMotivo", "Tanque vacio");
            phone.Pick("ComboCilindros", "TS-500");
        }

        /// <summary>
        /// The expected TOM is the adjusted date in yyMMdd form followed by fixed pieces for the
        /// route, user and document type. It is built before the page opens so it can be compared
        /// with the label the page shows. The loop answers every alert and records its text, which
        /// proves the exact order: the success message, then the original print prompt, then the
        /// copy print prompt. The record is marked PROCESADO only because the upload succeeded, and
        /// the server row carries the local IdNubeFinal, which links the header and its detail line
        /// on the server.
        /// </summary>
        [Fact]
        public void J46_direct_discharge_is_saved_with_gps_and_tom_printed_twice_and_uploaded()
        {
            var phone = OpenDischarge();
            var tom = Today.ToString("yyMMdd") + "0R01" + "007" + "8" + "01";
            Assert.Equal(("Sol SA", tom), (phone.Find<Label>("txtNombreComercial").Text, phone.Find<Label>("NoTOM").Text));
            FillDischarge(phone);
            phone.Tap("DESCARGA DIRECTA");
            var alerts = new List<string>();
            while (phone.Alert != null) { alerts.Add(phone.Alert()); phone.Answer("OK"); }
            Assert.Equal(new[] { "La Descarga se genero correctamente", "Imprimir", "Imprimir Copia" }, alerts);
            Assert.IsType<AppShell>(phone.App.MainPage);

            var d = App.Database.GetUltimaDescarga().Result.Single();
            Assert.Equal((tom, "08", "TS-500", "Tanque vacio", "Hotel Sol", 10m, 130m, 15m, 80m, "LAT: 9.93|LONGI: -84.08|g: 0", true),
                         (d.TOM, d.Compania, d.SerieTanque, d.Motivo, d.CLIENTE, d.InicialA, d.FinalA, d.PorcentajeInicial, d.PorcentajeFinal, d.GPS, d.PROCESADO));
            Assert.Equal(("Ldegas", 120m), App.Database.GetDetalleDescargaDirecta(d.ID).Result.Select(x => (x.CODIGOPRODUCTO, x.CANTIDAD)).Single());

            Assert.Contains("ORIGINAL\nTOM: " + tom, Printed);
            Assert.Contains("COPIA\nTOM: " + tom, Printed);
            Assert.Contains("Tanque: TS-500\nMotivo: Tanque vacio\nLectura: 10.00 - 130.00\nPorcentaje: 15.00% - 80.00%\n", Printed);

            Assert.Equal(new object[] { d.IdNubeFinal, tom, "08", "TS-500", "Tanque vacio", "C001", 130m, false },
                         Server("SELECT IdNube, TOM, Compania, SerieTanque, Motivo, idClienteInteGrado, FinalA, Eliminado FROM LordaTro_Descarga_Directa").Single());
            Assert.Equal(new object[] { "Ldegas", 120m, d.IdNubeFinal }, Server("SELECT CodigoProducto, Cantidad, IdNubeFactura FROM LordaTro_DetalleDescargaDirecta").Single());
        }

        /// <summary>
        /// Save taps the button, reads the single alert and dismisses it. Each step fills one more
        /// field, so the messages prove the order of checks: detail, initial reading, final
        /// reading, initial percentage, final percentage, reason, tank. At the end the final
        /// reading is typed as "6O" with a letter, and the page rejects it with the same message as
        /// a blank field. The empty unprocessed list and the enabled button show that no failed
        /// attempt saved anything or left the button disabled.
        /// </summary>
        [Fact]
        public void J46_each_field_is_checked_in_turn_and_nothing_is_saved_until_all_are_given()
        {
            var phone = OpenDischarge();
            string Save() { phone.Tap("DESCARGA DIRECTA"); var m = phone.Alert(); phone.Answer("OK"); return m; }
            Assert.Equal("Debe ingresar el detalle de la descarga directa.", Save());
            phone.Tap("KG");
            phone.Type("txtcantidad", "50");
            phone.Tap("Guardar");
            Assert.Equal("Debe ingresar Lectura Inicial.", Save());
            phone.Type("TxtInicial", "10");
            Assert.Equal("Debe ingresar Lectura Final.", Save());
            phone.Type("TxtFinal", "60");
            Assert.Equal("Debe ingresar Porcentaje Inicial.", Save());
            phone.Type("TxtPorcentajeInicial", "15");
            Assert.Equal("Debe ingresar Porcentaje Final.", Save());
            phone.Type("TxtPorcentajeFinal", "40");
            Assert.Equal("Debe ingresar Motivo.", Save());
            phone.Type("txtMotivo", "Urgencia");
            Assert.Equal("Debe ingresar serie del tanque.", Save());
            phone.Pick("ComboCilindros", "TS-500");
            phone.Type("TxtFinal", "6O");
            Assert.Equal("Debe ingresar Lectura Final.", Save());
            Assert.Empty(App.Database.GetDescargaSinProcesarAsync().Result);
            Assert.True(phone.Find<Button>("DescargaGenerar").IsEnabled);
        }

        /// <summary>
        /// Sets the PHONE_NETWORK environment variable to "off" after the page is filled, so only
        /// the upload fails. The discharge is still saved and printed, the no-connection toast is
        /// shown, and the record stays unprocessed with nothing on the server, ready for the next
        /// upload.
        /// </summary>
        [Fact]
        public void J46_offline_the_discharge_is_printed_and_waits_for_the_next_upload()
        {
            var phone = OpenDischarge();
            FillDischarge(phone);
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("DESCARGA DIRECTA");
            while (phone.Alert != null) phone.Answer("OK");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Last());
            Assert.Contains("COPIA\nTOM: ", Printed);
            Assert.False(App.Database.GetDescargaSinProcesarAsync().Result.Single().PROCESADO);
            Assert.Empty(Server("SELECT IdNube FROM LordaTro_Descarga_Directa"));
        }

        // ------------------------------------------------------------------ J58-J60 the day's invoices and the closing

        [Fact]
        public void J58_the_days_invoices_by_company_with_search_and_totals()
        {
            var phone = OpenInvoices(() =>
            {
                Invoice("01", "T1", 17000);
                Invoice("01", "T2", 8500, new Cls_FORMA_PAGO { EFECTIVO = 8500 }, "Pulperia Uno");
                Invoice("01", "T3", 8500, new Cls_FORMA_PAGO { EFECTIVO = 8500 }, eliminado: true);
                Invoice("01", "T0", 8500, fecha: Today.AddDays(-1));
                Invoice("02", "G1", 8500, new Cls_FORMA_PAGO { EFECTIVO = 8500 }, eliminado: true);
                Invoice("06", "S1", 25500);
            });
            Assert.Equal("Lista de facturas TOMZA", phone.Find<Label>("txtTITULO").Text);
            Assert.Equal(new[] { "Consecutivo: T1 | Cliente: Hotel Sol | Nombre Comercial: Sol SA | Forma de Pago: Credito | Total: 17,000.00",
                                 "Consecutivo: T2 | Cliente: Pulperia Uno | Nombre Comercial: Sol SA | Forma de Pago: Contado | Total: 8,500.00" }, Rows(phone));
            Assert.Equal(new[] { "Total: 25,500.00", "Total Credito: 17,000.00", "Total Contado: 8,500.00" },
                         new[] { "total", "totalCredito", "totalContado" }.Select(n => phone.Find<Label>(n).Text));

            phone.Type("BuscaCliente", "pulp");
            Assert.Single(Rows(phone), r => r.Contains("T2"));

            phone.Tap("GARDATRA");
            Assert.Single(Rows(phone), r => r.Contains("G1"));
            phone.Tap("FENNONOR");
            Assert.Single(Rows(phone), r => r.Contains("S1"));
            Assert.Equal("Total Credito: 25,500.00", phone.Find<Label>("totalCredito").Text);
        }

        /// <summary>
        /// The first tap on "Imprimir Cierre" before any company is chosen only asks to load the
        /// list, yet by then the two invoices and the expense are on the server, so this tap also
        /// uploads. With the company chosen, the missing cash count sends the user to the cash
        /// count page. There 1 × 5,000 plus 7 × 500 gives 8,500, and saving it prints nothing. The
        /// third attempt prints the closing and asks to log out. Cash 8,500 minus 2,000 expenses
        /// and 0 deposits leaves 6,500 to hand over, and the 8,500 counted minus that 6,500 gives
        /// the printed difference of 2,000. Answering "si" returns to login with the local user
        /// table emptied.
        /// </summary>
        [Fact]
        public void J59_the_closing_uploads_asks_for_the_cash_count_first_prints_and_closes_the_session()
        {
            var phone = StartDay(1, () =>
            {
                Invoice("01", "T1", 17000);
                Invoice("01", "T2", 8500, new Cls_FORMA_PAGO { EFECTIVO = 8500 });
                Expense(1, 2000);
            });
            phone.Open("Consulta Facturas");
            phone.Tap("Imprimir Cierre");
            Assert.Equal("Cargar lista de facturas", phone.Alert());
            phone.Answer("OK");
            Assert.Equal(2, Server("SELECT IdNube FROM LordaTro_Encabezado_Factura").Count);
            Assert.Equal(new object[] { 2000m, "01" }, Server("SELECT Monto, Compania FROM LordaTro_GASTOSDEPOSITOS").Single());

            phone.Tap("TOMZA");
            phone.Tap("Imprimir Cierre");
            Assert.Equal("Debe ingresar el desglose de Billetes, monedas y cheques.", phone.Alert());
            phone.Answer("OK");
            Assert.IsType<FrmBilletesMonedas>(phone.Page);
            phone.Type("TxtKmFinal", "1180");
            phone.Type("txt5Mil", "1");
            phone.Type("txt500", "7");
            phone.Tap("Guardar desglose");
            phone.Answer("OK");
            Assert.False(File.Exists(Path.Combine(TestPhone.DataFolder, "printers", "MTP-2.txt")));

            phone.Open("Consulta Facturas");
            phone.Tap("TOMZA");
            phone.Tap("Imprimir Cierre");
            Assert.Equal("¿Desea cerrar la sesión del sistema?", phone.Alert());
            Assert.StartsWith("**Cierre de Caja**\n \nDISTRIBUIDORA EJEMPLO", Printed);
            Assert.Contains("Ruta: R01\n", Printed);
            Assert.Contains("Facturas: 2\nAnuladas: 0\nTotal: 25,500.00\nTotal Credito: 17,000.00\nTotal Contado: 8,500.00\n", Printed);
            Assert.Contains("Efectivo: 8,500.00\n", Printed);
            Assert.Contains("Gastos: 2,000.00\nDepositos: 0.00\nEfectivo a Entregar: 6,500.00\n", Printed);
            Assert.Contains("Desglose efectivo: 8,500.00\n", Printed);
            Assert.Contains("KM final: 1180\nDiferencia: 2,000.00\n", Printed);
            phone.Answer("si");
            Assert.IsType<LoginPage>(phone.Page);
            Assert.Empty(App.Database.Get_USUARIO_SQLITE_Async().Result);
        }

        /// <summary>
        /// Answering "si" prints each invoice with its line, where quantities come from total /
        /// 8500 (2.00 and 1.00). The printer file is deleted so the second print, answered "No",
        /// can be checked alone: each invoice is followed only by its client and then the closing
        /// stars. The server holding both invoices shows that the report also uploads them.
        /// </summary>
        [Fact]
        public void J60_the_sales_report_prints_each_invoice_with_or_without_its_lines()
        {
            var phone = OpenInvoices(() =>
            {
                Invoice("01", "T1", 17000);
                Invoice("01", "T2", 8500, new Cls_FORMA_PAGO { EFECTIVO = 8500 });
                CashCount("01", 1);
            });
            phone.Tap("Reporte Cierre");
            Assert.Equal("¿Desea mostrar el detalle de cada factura?", phone.Alert());
            phone.Answer("si");
            Assert.Null(phone.Alert);
            Assert.StartsWith("**Reporte de Ventas**", Printed);
            Assert.Contains("TOM T1 Credito 17,000.00\n  Hotel Sol\n  2.00 Q25 17,000.00\nTOM T2 Contado 8,500.00\n  Hotel Sol\n  1.00 Q25 8,500.00\n", Printed);

            File.Delete(Path.Combine(TestPhone.DataFolder, "printers", "MTP-2.txt"));
            phone.Tap("Reporte Cierre");
            phone.Answer("No");
            Assert.Contains("TOM T1 Credito 17,000.00\n  Hotel Sol\nTOM T2 Contado 8,500.00\n  Hotel Sol\n****", Printed);
            Assert.Equal(2, Server("SELECT IdNube FROM LordaTro_Encabezado_Factura").Count);
        }

        // ------------------------------------------------------------------ J61-J65 one invoice

        static Phone OpenInvoice(string tom, Action prepare)
        {
            var phone = OpenInvoices(prepare);
            phone.Select("lsvDetalle", tom);
            Assert.IsType<Frm_Consulta_Factura_Detalle>(phone.Page);
            return phone;
        }

        /// <summary>
        /// T1 is a credit invoice saved first; T2 is the last, paid by a transfer of 8,500 whose
        /// reference is "Pendiente".
        /// </summary>
        static void TwoInvoices()
        {
            Invoice("01", "T1", 17000);
            Invoice("01", "T2", 8500, new Cls_FORMA_PAGO { TRANSFERENCIAMONTO = 8500, TRANSFERENCIAREFERENCIA = "Pendiente", TRANSFERENCIABANCO = "Banco Uno" }, "Pulperia Uno");
        }

        /// <summary>
        /// TxtID shows 2 because T2 was the second header saved. The cash invoice shows its payment
        /// split and the change-payment button. The credit invoice shows its 30-day term instead.
        /// Find throws ArgumentException for the payment label and the button there, which is how
        /// the test proves they are absent.
        /// </summary>
        [Fact]
        public void J61_an_invoice_shows_its_header_payment_and_lines()
        {
            var phone = OpenInvoice("T2", TwoInvoices);
            Assert.Equal(new[] { "2", "Sol SA", "ORBITA:", "T2", "Contado", "8,500.00", "0.00", "8,500.00", "Pendiente" },
                         new[] { "TxtID", "TxtCliente", "num_compania", "txtTOM", "txtFormaPago", "txtTotal", "txtEfectivo", "txtTransferencia", "txtTransrefe" }.Select(n => phone.Find<Label>(n).Text));
            Assert.Equal("Art | Cant | P.Uni | Total | Dto | Q25 | 1.00 | 8,500.00 | 8,500.00 | 0.00", Rows(phone, "lsvDetalleFactura").Single());
            Assert.NotNull(phone.Find<Button>("Cambiar Forma de Pago"));

            phone.Back();
            phone.Select("lsvDetalle", "T1");
            Assert.Equal(("Credito", "30"), (phone.Find<Label>("txtFormaPago").Text, phone.Find<Label>("txtPlazoDias").Text));
            Assert.Throws<ArgumentException>(() => phone.Find<Label>("txtEfectivo"));
            Assert.Throws<ArgumentException>(() => phone.Find<Button>("Cambiar Forma de Pago"));
        }

        /// <summary>
        /// T1 is not the last invoice, so both reprints are refused and no printer file is created.
        /// T2 reprints both without an alert. Its counters start at 1 original and 2 copies from
        /// the Invoice helper and each reprint takes one off, leaving 0 and 1.
        /// </summary>
        [Fact]
        public void J62_only_the_last_invoice_is_reprinted_and_each_reprint_counts_down()
        {
            var phone = OpenInvoice("T1", TwoInvoices);
            phone.Tap("ReImprimir Original");
            Assert.Equal("Este documento ya no tiene permitido reimprimir.", phone.Alert());
            phone.Answer("OK");
            phone.Tap("ReImprimir Copia");
            Assert.Equal("Este documento ya no tiene permitido reimprimir.", phone.Alert());
            phone.Answer("OK");
            Assert.False(File.Exists(Path.Combine(TestPhone.DataFolder, "printers", "MTP-2.txt")));

            phone.Back();
            phone.Select("lsvDetalle", "T2");
            phone.Tap("ReImprimir Original");
            phone.Tap("ReImprimir Copia");
            Assert.Null(phone.Alert);
            Assert.StartsWith("**Factura de Contado**", Printed);
            Assert.Contains("ORIGINAL\nTOM: T2\n", Printed);
            Assert.Contains("COPIA\nTOM: T2\n", Printed);
            Assert.Contains("Transferencia: 8,500.00 Banco Uno #Pendiente\n", Printed);
            var h = App.Database.GetUltimaFactura().Result.Single();
            Assert.Equal((0, 1), (h.ReImprimirFactOriginal, h.ReImprimirFactCopia));
        }

        /// <summary>
        /// Prints the credit invoice as a tramite copy, with its 30-day term and blank lines for
        /// the receiver's signature and id.
        /// </summary>
        [Fact]
        public void J63_the_tramite_is_printed_with_the_signature_lines()
        {
            var phone = OpenInvoice("T1", TwoInvoices);
            phone.Tap("Imprimir Trámite");
            Assert.StartsWith("**Factura de Credito**", Printed);
            Assert.Contains("TRAMITE\nTOM: T1\n", Printed);
            Assert.Contains("Plazo: 30 dias\n", Printed);
            Assert.Contains("Recibido conforme: ______________\nCedula: __________________________\n", Printed);
        }

        /// <summary>
        /// The payment page opens with the invoice total of 8,500. The new split, 3,500 cash plus a
        /// 5,000 cheque, adds up to it. Back on the detail page, the transfer has dropped to 0.00
        /// and the change button is gone. The stored payment of invoice ID 2 ends with the new
        /// amounts and Eliminado set to true.
        /// </summary>
        [Fact]
        public void J64_a_pending_payment_is_changed_through_the_payment_page_and_flagged_for_the_upload()
        {
            var phone = OpenInvoice("T2", TwoInvoices);
            phone.Tap("Cambiar Forma de Pago");
            Assert.IsType<Frm_FORMA_DE_PAGO>(phone.Page);
            Assert.Equal("8,500.00", phone.Find<Label>("SalTotal").Text);
            phone.Type("TxtEfectivo", "3500");
            phone.Type("MontoCheque", "5000");
            phone.Pick("ComboBANCO", "Banco Uno");
            phone.Type("ChequeReferencia", "778");
            phone.Tap("Generar Factura");

            Assert.IsType<Frm_Consulta_Factura_Detalle>(phone.Page);
            Assert.Equal(("3,500.00", "5,000.00", "0.00"), (phone.Find<Label>("txtEfectivo").Text, phone.Find<Label>("txtCheque").Text, phone.Find<Label>("txtTransferencia").Text));
            Assert.Throws<ArgumentException>(() => phone.Find<Button>("Cambiar Forma de Pago"));
            var p = App.Database.GetFORMA_PAGOFACTURAAsync(2).Result.Single();
            Assert.Equal((3500m, 5000m, "Banco Uno", "778", 0m, true), (p.EFECTIVO, p.CHEQUEMONTO, p.CHEQUEBANCO, p.CHEQUEREFERENCIA, p.TRANSFERENCIAMONTO, p.Eliminado));
        }

        /// <summary>
        /// T2 is uploaded first so the void has to travel in a later send. T1 cannot be voided
        /// because it is not the last invoice. Confirming without a reason is rejected and leaves
        /// T2 untouched. With a reason, the header, its line and its payment are all marked
        /// Eliminado. The log entry is today's date in dd/MM/yyyy form, then a comma and the
        /// reason, and it is built here from DateTime.Now. After the second send the server holds
        /// T2 and its payment as voided while T1 stays as it was, and locally EliminadoProcesado
        /// records that the void went up.
        /// </summary>
        [Fact]
        public void J65_only_the_last_invoice_is_voided_with_a_reason_and_the_void_is_uploaded_later()
        {
            var phone = StartDay(1, TwoInvoices);
            SendData(phone);
            Assert.Equal(new object[] { "T2", false }, Server("SELECT TOM, Eliminado FROM LordaTro_Encabezado_Factura WHERE TOM='T2'").Single());

            phone.Open("Consulta Facturas");
            phone.Tap("TOMZA");
            phone.Select("lsvDetalle", "T1");
            phone.Tap("Eliminar Factura");
            Assert.Equal("Este documento ya no puede ser eliminado.", phone.Alert());
            phone.Answer("OK");
            phone.Back();
            phone.Select("lsvDetalle", "T2");
            phone.Tap("Eliminar Factura");
            phone.Answer("si");
            Assert.Equal("Debe ingresar el motivo de eliminación de la factura.", phone.Alert());
            phone.Answer("OK");
            Assert.False(App.Database.GetUltimaFactura().Result.Single().Eliminado);

            phone.Type("TxtBitacora", "Cliente no recibio");
            phone.Tap("Eliminar Factura");
            phone.Answer("si");
            Assert.Equal("La Factura se elimino correctamente", phone.Alert());
            phone.Answer("OK");
            Assert.IsType<AppShell>(phone.App.MainPage);
            var bitacora = DateTime.Now.ToString("dd/MM/yyyy") + ",Cliente no recibio";
            var h = App.Database.GetUltimaFactura().Result.Single();
            Assert.Equal((true, bitacora), (h.Eliminado, h.bitacora));
            Assert.True(App.Database.GetDetalleFactura(h.ID).Result.Single().Eliminado);
            Assert.True(App.Database.GetFORMA_PAGOFACTURAAsync(h.ID).Result.Single().Eliminado);

            SendData(phone);
            Assert.Equal(new object[] { true, bitacora }, Server("SELECT Eliminado, bitacora FROM LordaTro_Encabezado_Factura WHERE TOM='T2'").Single());
            Assert.Equal(new object[] { true }, Server("SELECT Eliminado FROM LordaTro_FORMA_PAGO").Single());
            Assert.Equal(new object[] { false }, Server("SELECT Eliminado FROM LordaTro_Encabezado_Factura WHERE TOM='T1'").Single());
            Assert.True(App.Database.GetUltimaFactura().Result.Single().EliminadoProcesado);
        }

        // ------------------------------------------------------------------ J66-J69 the day's discharges

        static Phone OpenDischarges(Action prepare)
        {
            var phone = StartDay(2, prepare);
            phone.Open("Consulta Descargas Directas");
            phone.Tap("Consultar");
            return phone;
        }

        /// <summary>
        /// D1 (120 litres) is saved first and D2 (80 litres, other client name) last, so D2 is the
        /// only one that may be reprinted or voided.
        /// </summary>
        static void TwoDischarges()
        {
            Discharge("D1", "TS-500", 120);
            Discharge("D2", "TS-600", 80, "Pulperia Uno");
        }

        /// <summary>
        /// Yesterday's D0 and the voided D3 are left out of the list. The search for "pulperia"
        /// leaves exactly one row matching D2. D2's detail shows local ID 2, the fixed readings and
        /// percentages, and a litres line with no price, so the price, total and discount columns
        /// are 0.00.
        /// </summary>
        [Fact]
        public void J66_the_days_discharges_are_listed_and_searched()
        {
            var phone = OpenDischarges(() =>
            {
                TwoDischarges();
                Discharge("D0", "TS-400", 50, fecha: Today.AddDays(-1));
                App.Database.ActualizaEliminarDescargaDirecta(Discharge("D3", "TS-700", 40).ID).Wait();
            });
            Assert.Equal(new[] { "Consecutivo: D1 | Cliente: Hotel Sol | Nombre Comercial: Sol SA | Serie Tanque: TS-500",
                                 "Consecutivo: D2 | Cliente: Pulperia Uno | Nombre Comercial: Sol SA | Serie Tanque: TS-600" }, Rows(phone));
            phone.Type("BuscaCliente", "pulperia");
            Assert.Single(Rows(phone), r => r.Contains("D2"));

            phone.Select("lsvDetalle", "D2");
            Assert.Equal(new[] { "2", "Sol SA", "TS-600", "D2", "10.00", "130.00", "15%", "80%", "Tanque vacio" },
                         new[] { "TxtID", "TxtCliente", "txtSerieTanque", "txtTOM", "txtInicial", "txtFinal", "txtPorcentajeInicial", "txtPorcentajeFinal", "txtMotivo" }.Select(n => phone.Find<Label>(n).Text));
            Assert.Equal("Art | Cant | P.Uni | Total | Dto | LTS | 80.00 | 0.00 | 0.00 | 0.00", Rows(phone, "lsvDetalleFactura").Single());
        }

        /// <summary>
        /// Tapping the report before "Consultar" only asks for the list to be loaded. The real
        /// report prints D1 and D2 and sums 120 + 80 = 200 litres, and counts the voided D3 under
        /// "Anuladas". The same tap uploads the invoice and the expense but not the discharges,
        /// which is why the server's discharge table stays empty.
        /// </summary>
        [Fact]
        public void J67_the_day_report_uploads_expenses_and_invoices_and_prints_the_discharges()
        {
            var phone = StartDay(2, () =>
            {
                TwoDischarges();
                App.Database.ActualizaEliminarDescargaDirecta(Discharge("D3", "TS-700", 40).ID).Wait();
                Invoice("01", "T1", 17000);
                Expense(1, 2000);
            });
            phone.Open("Consulta Descargas Directas");
            phone.Tap("Reporte Descargas");
            Assert.Equal("Cargar lista", phone.Alert());
            phone.Answer("OK");

            phone.Tap("Consultar");
            phone.Tap("Reporte Descargas");
            Assert.StartsWith("**Reporte de Descargas Directas**", Printed);
            Assert.Contains("TOM D1 Hotel Sol\n  LTS: 120.00\nTOM D2 Pulperia Uno\n  LTS: 80.00\n****", Printed);
            Assert.Contains("LTS: 200.00\nDescargas: 2\nAnuladas: 1\n", Printed);
            Assert.Single(Server("SELECT IdNube FROM LordaTro_Encabezado_Factura"));
            Assert.Single(Server("SELECT IdNube FROM LordaTro_GASTOSDEPOSITOS"));
            Assert.Empty(Server("SELECT IdNube FROM LordaTro_Descarga_Directa"));
        }

        /// <summary>
        /// D1 is refused for both reprints. D2 prints original and copy. Splitting the printer text
        /// on the header and subtracting one counts how many times the header appears, which must
        /// be exactly 2.
        /// </summary>
        [Fact]
        public void J68_only_the_last_discharge_is_reprinted_original_and_copy()
        {
            var phone = OpenDischarges(TwoDischarges);
            phone.Select("lsvDetalle", "D1");
            foreach (var boton in new[] { "ReImprimir Original", "ReImprimir Copia" })
            {
                phone.Tap(boton);
                Assert.Equal("Este documento ya no tiene permitido reimprimir.", phone.Alert());
                phone.Answer("OK");
            }
            phone.Back();
            phone.Select("lsvDetalle", "D2");
            phone.Tap("ReImprimir Original");
            phone.Tap("ReImprimir Copia");
            Assert.Equal(2, Printed.Split("**Descarga Directa**").Length - 1);
            Assert.Contains("ORIGINAL\nTOM: D2\n", Printed);
            Assert.Contains("COPIA\nTOM: D2\n", Printed);
            Assert.Contains("Tanque: TS-600\n", Printed);
        }

        /// <summary>
        /// Both discharges are uploaded first, so the void has to go up in the second send. Only
        /// D2, the last one, can be voided. Voiding marks both the header and its detail line.
        /// After the second send, D2 is the only server row marked voided, and EliminadoProcesado
        /// is set locally.
        /// </summary>
        [Fact]
        public void J69_only_the_last_discharge_is_voided_and_the_void_is_uploaded_later()
        {
            var phone = StartDay(2, TwoDischarges);
            SendData(phone);
            Assert.Equal(2, Server("SELECT IdNube FROM LordaTro_Descarga_Directa WHERE Eliminado=0").Count);

            phone.Open("Consulta Descargas Directas");
            phone.Tap("Consultar");
            phone.Select("lsvDetalle", "D1");
            phone.Tap("Eliminar Descarga");
            Assert.Equal("Este documento ya no puede ser eliminado.", phone.Alert());
            phone.Answer("OK");
            phone.Back();
            phone.Select("lsvDetalle", "D2");
            phone.Tap("Eliminar Descarga");
            phone.Answer("si");
            Assert.Equal("La Descarga se elimino correctamente", phone.Alert());
            phone.Answer("OK");
            Assert.IsType<AppShell>(phone.App.MainPage);
            var d = App.Database.GetUltimaDescarga().Result.Single();
            Assert.True(d.Eliminado);
            Assert.True(App.Database.GetDetalleDescargaDirecta(d.ID).Result.Single().Eliminado);

            SendData(phone);
            Assert.Equal(new object[] { "D2" }, Server("SELECT TOM FROM LordaTro_Descarga_Directa WHERE Eliminado=1").Single());
            Assert.True(App.Database.GetUltimaDescarga().Result.Single().EliminadoProcesado);
        }

        // ------------------------------------------------------------------ J70-J71 the cash count

        [Fact]
        public void J70_the_days_cash_counts_by_company()
        {
            // Today's count for "01" (3 × 5,000 = 15,000) and for "02" (1 × 5,000 = 5,000) each
            // appear under their own company tab. Yesterday's count of 9 is left out, and the
            // third tab has no count today, so its list is empty.
            var phone = StartDay(1, () => { CashCount("01", 3); CashCount("02", 1); CashCount("01", 9, Today.AddDays(-1)); });
            phone.Open("Registro desglose cierre.");
            phone.Tap("PRIVETIX");
            Assert.Matches(@"^COMPAÑIA: 01 \| FECHA: \d\d/\d\d/\d{4} \| .* 5MIL COLONES: 3 \| .* MONTO TOTAL EFECTIVO: 15,000.00", Rows(phone).Single());
            phone.Tap("GARDATRA");
            Assert.Contains("MONTO TOTAL EFECTIVO: 5,000.00", Rows(phone).Single());
            phone.Tap("SUPER GAS");
            Assert.Empty(Rows(phone));
        }

        /// <summary>
        /// Saving without the final km is refused. The cash total then traced is 2 × 20,000 + 3 ×
        /// 100 + 1 × 5 = 40,305, with the 500 field left empty. The saved record is marked
        /// Procesado and matches the server row. KMFinal is compared as a float locally but as a
        /// double from the server. A second count for the same company on the same day is refused
        /// with a message, and the local table still holds one record.
        /// </summary>
        [Fact]
        public void J71_the_cash_count_needs_the_final_km_is_uploaded_and_only_one_per_day_and_company()
        {
            var phone = StartDay(1);
            phone.Open("Registro desglose cierre.");
            phone.Tap("INGRESAR DESGLOSE");
            Assert.IsType<FrmBilletesMonedas>(phone.Page);
            phone.Pick("ComboCompania", "GARDATRA");
            phone.Tap("Guardar desglose");
            Assert.Equal("Ingresar kilometraje final", phone.Alert());
            phone.Answer("OK");
            phone.Type("TxtKmFinal", "1180.5");
            phone.Type("txt20Mil", "2");
            phone.Type("txt100", "3");
            phone.Type("txt5", "1");
            phone.Type("txt500", "");
            phone.Tap("Guardar desglose");
            Assert.Equal("El registro se guardo correctamente", phone.Alert());
            phone.Answer("OK");
            Assert.IsType<AppShell>(phone.App.MainPage);

            var b = App.Database.GetBILLETESAsync().Result.Single();
            Assert.Equal(("02", 2m, 3m, 1m, 40305m, 40305m, 1180.5f, "7", true), (b.Compania, b.V20MIL, b.V100, b.V5, b.MontoEfectivo, b.MontoTotal, b.KMFinal, b.UsuarioIntgrado, b.Procesado));
            Assert.Equal(new object[] { b.IdNubeFinal, "7", "02", 2m, 3m, 40305m, 1180.5, false },
                         Server("SELECT IdNube, UsuarioIntgrado, Compania, V20MIL, V100, MontoEfectivo, KMFinal, Eliminado FROM LordaTro_BilletesMonedas").Single());

            phone.Open("Registro desglose cierre.");
            phone.Tap("INGRESAR DESGLOSE");
            phone.Pick("ComboCompania", "GARDATRA");
            phone.Type("TxtKmFinal", "1190");
            phone.Tap("Guardar desglose");
            Assert.Equal("Ya existe un registro para el desglose del cierre.", phone.Alert());
            phone.Answer("OK");
            Assert.Single(App.Database.GetBILLETESAsync().Result);
        }

        // ------------------------------------------------------------------ J48 sales summary

        [Fact]
        public void J48_sales_summary_by_route_and_by_day_with_their_prints()
        {
            var phone = StartDay(2, () =>
            {
                App.Database.SaveRUTASAsync(new Cls_RUTAS { CODIGORUTA = "R02", NOMBRERUTA = "Ruta Sur", tipo_fact = 2 }).Wait();
                Invoice("01", "T1", 17000);
                Invoice("01", "T2", 8500, new Cls_FORMA_PAGO { EFECTIVO = 5000, TRANSFERENCIAMONTO = 3500, TRANSFERENCIAREFERENCIA = "Pendiente" });
                Invoice("01", "T3", 8500, ruta: "R02");
                Invoice("01", "T4", 8500, eliminado: true);
                Expense(1, 2000);
                Expense(0, 1000);
                TwoDischarges();
            });
            phone.Tap("CONTINUAR");
            phone.Tap("RESUMEN VENTAS");
            Assert.IsType<FrmResumenVentaProductos>(phone.Page);

            phone.Tap("VENTAS POR RUTA");
            phone.Pick("ComboRutas", "R01");
            phone.Tap("Consultar");
            var porRuta = phone.Find<Label>("LblResultado").Text.Replace(Environment.NewLine, "\n");
            Assert.StartsWith("Compañia: PRIVETIX\nRuta: R01\n", porRuta);
            Assert.Contains("25 Pre: 3.00\n", porRuta);
            Assert.Contains("Efectivo: 5,000.00\nTransferencia: 0.00\nCheque: 0.00\nPendientes: 3,500.00\n", porRuta);
            Assert.Contains("Litros: 200.00", phone.Find<Label>("LblResultadoDescargaDirecta").Text);
            phone.Tap("Imprimir");
            Assert.StartsWith("**Ventas por Ruta**", Printed);
            Assert.Contains("Ruta: R01\n****", Printed);
            Assert.Contains("Q25: 3.00\n", Printed);
            Assert.Contains("Descarga Directa:\nLTS: 200.00\n", Printed);

            phone.Tap("VENTAS DEL DÍA");
            phone.Tap("Consultar");
            var porDia = phone.Find<Label>("LblResultado").Text.Replace(Environment.NewLine, "\n");
            Assert.Contains("25 Pre: 4.00\n", porDia);
            Assert.Contains("Gastos: 2,000.00\nDepositos: 1,000.00\nContado: 8,500.00\nCrédito : 25,500.00\n \nEfectivo a Entregar : 2,000.00\nTotal : 34,000.00\n", porDia);
            Assert.Contains("Litros: 200.00", phone.Find<Label>("LblResultadoDescargaDirecta").Text);
            phone.Tap("Imprimir ventas del Día");
            Assert.Contains("**Ventas del Dia**", Printed);
            Assert.Equal(2, Printed.Split("Descarga Directa:\nLTS: 200.00\n").Length - 1);
            Assert.Contains("Q25: 4.00\n", Printed);
            Assert.Contains("Efectivo a Entregar: 2,000.00\nContado: 8,500.00\nCredito: 25,500.00\nTotal: 34,000.00\n", Printed);
        }
    }
}
