/*
 * Runs the invoice page from each sales menu button through lines, payment, printing, MIGO and
 * upload, on a phone seeded with a started day on route R01. OpenInvoice builds the local state in
 * the Start callback, then goes from CONTINUAR through the client search to the chosen menu
 * button. Line adds one product line through the detail page, and Finish answers alerts and print
 * popups until none remain. Assertions then read the last saved header and its lines locally, the
 * text appended to printers/MTP-2.txt, and the rows uploaded to LORDATRO.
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
    /// <summary>J31-J42: the invoice page (Frm_FACTURACION) opened from the sales menus, its lines, payment, printing and upload.</summary>
    public class InvoiceTests
    {
        /// <summary>A started day on route R01 with printer MTP-2: catalogues, start of day, the route, prices and client C001, as the syncs and pages leave them.</summary>
        static Phone OpenInvoice(int tipoFactura, string menuButton, Action<Cls_CLIENTES> client = null, Action prepare = null)
        {
            // The seed order matters: client edits C001 before it is saved, and prepare runs last,
            // after the prices and the client exist.
            var phone = TestPhone.Start(() =>
            {
                Seed.DayStarted(tipoFactura);
                App.Database.SaveRUTASAsync(new Cls_RUTAS { CODIGORUTA = "R01", NOMBRERUTA = "Ruta Norte", tipo_fact = tipoFactura, CODIGOCEDI = "C1", NOMBRECEDI = "Cedi Central" }).Wait();
                // Each price is stored with MONTO_VIEJO 500 below MONTO. For example, 25libPre has
                // 8500 now and 8000 as its old price, the value a line can switch to when the
                // client allows it.
                foreach (var (articulo, monto) in new[] { ("25libPre", 8500.0), ("10libRos", 4000.0), ("25LibPrez", 9000.0), ("25InsRosz", 5000.0), ("45LibPrez", 12000.0), ("Kdegas", 700.0), ("Ldegas", 400.0) })
                    App.Database.SincronizaPRECIOAsync(new Cls_PRECIO_PRODUCTOS { ID_ARTICULO = articulo, MONTO = monto, MONTO_VIEJO = monto - 500, ID_PRECIO = "", TIPO_PRECIO = "1" }).Wait();
                var c = new Cls_CLIENTES
                {
                    CODIGO = "C001", NOMBRE = "Pulperia Uno", NOMBRE_COMERCIAL = "La Uno", ID_PRECIO = "1", ID_VENDEDOR = "R01",
                    DiasVisita = "LKMJVSD", DIAS = 30, ACTIVO = true, IDENTIFICACION = "3101000001",
                };
                client?.Invoke(c);
                App.Database.SaveCLIENTESAsync(c).Wait();
                prepare?.Invoke();
            });
            phone.Tap("CONTINUAR");
            phone.Tap("buscar.png");
            phone.Select("lsvDetalle", "C001");
            phone.Tap(menuButton);
            // A session user with no printer lands on the PruebaImprimir selector instead of the
            // invoice page.
            Assert.IsType(App.UsuarioActualApp.IMPRESORA == null ? typeof(PruebaImprimir) : typeof(Frm_FACTURACION), phone.Page);
            return phone;
        }

        static void Line(Phone phone, string product, string cantidad)
        {
            phone.Tap(product);
            Assert.IsType<Frm_BUSCA_DETALLE_FACTURA>(phone.Page);
            phone.Type("txtcantidad", cantidad);
            phone.Tap("Guardar");
        }

        /// <summary>Answers the alerts and prints with the popup as it comes; returns the alerts' messages.</summary>
        static List<string> Finish(Phone phone)
        {
            var seen = new List<string>();
            // Alerts come first: each one is recorded and answered with its first choice. Imprimir
            // on the print popup is tapped only when no alert is pending, and the loop ends when
            // neither is showing.
            while (phone.Alert != null || phone.Popup is Frm_Popup_Impresiones)
            {
                if (phone.Alert != null) { seen.Add(phone.Alert()); phone.Answer(phone.Alert.Choices[0]); }
                else phone.Tap("Imprimir");
            }
            return seen;
        }

        /// <summary>
        /// Every print in a test appends to the same file, so it holds the original, the copies and
        /// the tramite in order.
        /// </summary>
        static string Printed => File.ReadAllText(Path.Combine(TestPhone.DataFolder, "printers", "MTP-2.txt"));
        /// <summary>
        /// The last saved header is the invoice just made, because headers seeded in prepare are
        /// saved earlier.
        /// </summary>
        static Cls_ENCABEZADO_FACTURA Header => App.Database.GetENCABEZADOAsync().Result.Last();
        static List<Cls_DETALLE_FACTURA> Lines(int id) => App.Database.GetDetallesFacturaAsync(id).Result;
        static List<object[]> Server(string sql) => TestPhone.Exec("LORDATRO", sql).Rows;
        /// <summary>
        /// Builds the TOM from yyMMdd of the adjusted date, then 0R01, 007, the company digit and
        /// the per-company number. Company 1 with the default number ends in 007101; company 2 with
        /// number 02 ends in 007202.
        /// </summary>
        static string Tom(string compania, string numero = "01") => App.Database.GetAdjustedDateTime().ToString("yyMMdd") + "0R01" + "007" + compania + numero;

        [Fact]
        public void J31_J39_credit_cylinder_invoice_is_saved_printed_and_uploaded()
        {
            var phone = OpenInvoice(1, "Facturar Privetix");
            // The client's DIAS of 30 makes this a Credito invoice with a 30-day term on company
            // 1.
            Assert.Equal(("Credito", "30", Tom("1")), (phone.Find<Label>("FormaPago").Text, phone.Find<Label>("Plazo").Text, phone.Find<Label>("NoTOM").Text));
            Line(phone, "Q25", "2");
            Line(phone, "Q10R", "1");
            // 2 x 8500 for Q25 plus 1 x 4000 for Q10R.
            Assert.Equal("21,000.00", phone.Find<Label>("total").Text);

            phone.Tap("GUARDAR");
            // Finish meets no payment page here: a credit invoice goes straight to the
            // confirmation and the two print prompts.
            Assert.Equal(new[] { "La factura se genero correctamente", "Imprimir Factura", "Imprimir Copia de Factura" }, Finish(phone));
            Assert.IsType<AppShell>(phone.App.MainPage);

            var h = Header;
            Assert.Equal((Tom("1"), "Credito", 30.0, 21000.0, "01", 1, "C001", "R01"), (h.TOM, h.FORMAPAGO, h.DIAS, h.TOTAL, h.Compania, h.TipoFactura, h.IDCLIENTEINTEGRADO, h.IDRUTAINTEGRADO));
            Assert.Equal("LAT: 9.93|LONGI: -84.08|g: 0", h.GPS);
            Assert.Equal(new[] { ("Q25", 2m, 17000.0), ("Q10R", 1m, 4000.0) }, Lines(h.ID).Select(d => (d.NOMBREPRODUCTO, d.CANTIDAD, d.TOTAL)));
            // Credit invoices store no payment row.
            Assert.Empty(App.Database.GetFORMA_PAGOFACTURAAsync(h.ID).Result);

            var printed = Printed;
            // The original and the copy each print the credit heading.
            Assert.Equal(2, printed.Split("**Factura de Credito**").Length - 1);
            Assert.Contains("ORIGINAL\nTOM: " + Tom("1"), printed);
            Assert.Contains("COPIA\nTOM: ", printed);
            Assert.Contains("Q25\n2.00 x 8,500.00    17,000.00\nQ10R\n1.00 x 4,000.00    4,000.00\n", printed);
            Assert.Contains("Total: 21,000.00\nPlazo: 30 dias\n", printed);

            // With the network on, the header is uploaded and marked processed. The server row
            // carries the client's name rather than its code, and both lines hang under
            // IdNubeFinal.
            Assert.True(h.PROCESADO);
            var nube = Server("SELECT IdNube, TOM, FORMAPAGO, TOTAL, Compania, TipoFactura, CLIENTE FROM LordaTro_Encabezado_Factura").Single();
            Assert.Equal(new object[] { h.IdNubeFinal, Tom("1"), "Credito", 21000.0, "01", 1, "Pulperia Uno" }, nube);
            Assert.Equal(2, Server($"SELECT ID FROM LordaTro_Detalle_Factura WHERE IdNubeFactura={h.IdNubeFinal}").Count);
        }

        [Fact]
        public void J32_J40_gardatra_cash_invoice_on_the_cilza_panel_paid_pending()
        {
            // DIAS 0 makes this a cash invoice. Of the two processed headers seeded for today,
            // only company 02's counts, which makes company 2's next number 02.
            var phone = OpenInvoice(1, "FACT GARDATRA", c => c.DIAS = 0, () =>
            {
                foreach (var compania in new[] { "01", "02" })
                    App.Database.SaveENCABEZADOAsync(new Cls_ENCABEZADO_FACTURA { Compania = compania, FECHA = App.Database.GetAdjustedDateTime().Date.AddHours(12), PROCESADO = true }).Wait();
            });
            Assert.Equal(("Contado", Tom("2", "02")), (phone.Find<Label>("FormaPago").Text, phone.Find<Label>("NoTOM").Text));
            // The Gardatra page offers no Q10R button.
            Assert.Throws<ArgumentException>(() => phone.Find<Button>("Q10R"));
            Line(phone, "Q25R", "1");
            // Q25R and Ins Cilindro take the 25LibPrez and 25InsRosz prices, 9000 + 5000 = 14000,
            // but Q25R's line is saved under code 25libPre.
            Line(phone, "Ins Cilindro", "1");

            phone.Tap("GUARDAR");
            Assert.IsType<Frm_FORMA_DE_PAGO>(phone.Page);
            Assert.Equal("14,000.00", phone.Find<Label>("SalTotal").Text);
            // Pendiente records the whole balance as a transfer with reference Pendiente and no
            // cash.
            phone.Tap("Pendiente");
            Finish(phone);

            var h = Header;
            Assert.Equal((Tom("2", "02"), "Contado", "02", 2, 14000.0), (h.TOM, h.FORMAPAGO, h.Compania, h.TipoFactura, h.TOTAL));
            Assert.Equal(new[] { ("25libPre", 9000.0), ("25InsRosz", 5000.0) }, Lines(h.ID).Select(d => (d.CODIGOPRODUCTO, d.PRECIOVENTA)));
            var pago = App.Database.GetFORMA_PAGOFACTURAAsync(h.ID).Result.Single();
            Assert.Equal((0m, 14000m, "Pendiente"), (pago.EFECTIVO, pago.TRANSFERENCIAMONTO, pago.TRANSFERENCIAREFERENCIA));

            var printed = Printed;
            // Company 02 prints under the cash heading with its own company name.
            Assert.StartsWith("**Factura de Contado**\n \nCOMERCIAL MODELO S,A.", printed);
            Assert.Contains("Transferencia: 14,000.00  #Pendiente", printed);
            Assert.Equal(new object[] { 14000m, "Pendiente", "02" },
                Server("SELECT P.TRANSFERENCIAMONTO, P.TRANSFERENCIAREFERENCIA, E.Compania FROM LordaTro_FORMA_PAGO P JOIN LordaTro_Encabezado_Factura E ON E.IdNube=P.IdNubeFactura").Single());
        }

        [Fact]
        public void J32_the_gardatra_q45_line_is_uploaded_as_45libPre()
        {
            var phone = OpenInvoice(1, "FACT GARDATRA");
            Line(phone, "Q45R", "1");
            phone.Tap("GUARDAR");
            Finish(phone);
            // Q45R is stored and uploaded under code 45libPre.
            Assert.Equal("45libPre", Lines(Header.ID).Single().CODIGOPRODUCTO);
            Assert.Equal("45libPre", Server("SELECT CODIGOPRODUCTO FROM LordaTro_Detalle_Factura").Single()[0]);
        }

        [Fact]
        public void J33_J41_J42_super_gas_invoice_prints_second_copy_and_tramite_then_asks_the_migo()
        {
            // TRAMITA_EN_CAJA turns the tramite print on by default, and REQUIERE_ORDEN_COMPRA
            // brings up the MIGO popup after printing.
            var phone = OpenInvoice(1, "FACT SUPER GAS", c => { c.TRAMITA_EN_CAJA = true; c.REQUIERE_ORDEN_COMPRA = true; });
            Line(phone, "Q25", "1");
            Line(phone, "Q10R", "3");
            phone.Tap("GUARDAR");
            phone.Answer("OK");

            // Going back after the confirmation opens the print popup instead of leaving the
            // invoice.
            phone.Back();
            Assert.IsType<Frm_Popup_Impresiones>(phone.Popup);
            Assert.True(phone.Find<Switch>("TRAMITE").IsToggled);
            // COPIA_DOS adds a second copy, so the printout holds the original, two copies and the
            // tramite.
            phone.Toggle("COPIA_DOS");
            phone.Tap("Imprimir");
            while (phone.Alert != null) phone.Answer("OK");

            phone.Back();
            Assert.IsType<frmSolicitaMIGO>(phone.Popup);
            // An empty MIGO is refused in the popup's error label, not with an alert.
            phone.Tap("Definir MIGO");
            Assert.Equal("El MIGO no es válido", phone.Find<Label>("lblError").Text);
            phone.Type("MIGO", "4500012345");
            phone.Tap("Definir MIGO");
            Assert.Equal("El # Migo se guardo correctamente", phone.Alert());
            phone.Answer("OK");
            Assert.IsType<AppShell>(phone.App.MainPage);

            var h = Header;
            // Super gas on a cylinder route uses company 06 and TipoFactura 6, and stores the
            // tramite flag as SI.
            Assert.Equal((Tom("6"), "06", 6, "4500012345", "SI"), (h.TOM, h.Compania, h.TipoFactura, h.MIGO, h.ImprimeTramite));
            Assert.Equal(2, Lines(h.ID).Count);
            // Pairs each printed line with the one after it and keeps the lines just above a TOM
            // line; those are the copy labels.
            var copias = Printed.Split('\n').Zip(Printed.Split('\n').Skip(1)).Where(l => l.Second.StartsWith("TOM: ")).Select(l => l.First);
            Assert.Equal(new[] { "ORIGINAL", "COPIA", "COPIA", "TRAMITE" }, copias);
            Assert.Equal("4500012345", Server("SELECT MIGO FROM LordaTro_Encabezado_Factura").Single()[0]);
        }

        [Fact]
        public void J41_J43_back_on_the_printer_selector_stores_no_printer_and_the_invoice_asks_again()
        {
            // The session user's printer is cleared before start, so the menu opens the printer
            // selector.
            var phone = OpenInvoice(1, "Facturar Privetix", prepare: () =>
            { var u = App.Database.Get_USUARIO_SQLITE_Async(0).Result; u.IMPRESORA = null; App.Database.Update_USUARIO_SQLITE_Async(u).Wait(); });
            // Leaving the selector without a choice stores nothing, and the selector comes back as
            // the only modal.
            phone.Back();
            Assert.Null(App.Database.Get_USUARIO_SQLITE_Async(0).Result.IMPRESORA);
            Assert.IsType<PruebaImprimir>(Assert.Single(phone.Page.Navigation.ModalStack));
        }

            [Fact]
        public void J34_granel_invoice_needs_both_tank_percentages_and_keeps_the_reading()
        {
            // A granel route with no earlier reading starts tank reading A at 0.
            var phone = OpenInvoice(2, "Facturar Granel");
            Assert.Equal("0", phone.Find<Entry>("TxtInicialA").Text);
            Line(phone, "KG", "100");
            Line(phone, "KG", "50");
            phone.Type("TxtFinalA", "1234");

            phone.Tap("GUARDAR");
            Assert.Equal("Debe ingresar el porcentaje inicial del tanque.", phone.Alert());
            phone.Answer("OK");
            // A decimal percentage gets the same refusal as an empty one, while 20 passes.
            phone.Type("PInicial", "20.5");
            phone.Tap("GUARDAR");
            Assert.Equal("Debe ingresar el porcentaje inicial del tanque.", phone.Alert());
            phone.Answer("OK");
            phone.Type("PInicial", "20");
            phone.Tap("GUARDAR");
            Assert.Equal("Debe ingresar el porcentaje final del tanque.", phone.Alert());
            phone.Answer("OK");
            // None of the three refusals saved a header.
            Assert.Empty(App.Database.GetENCABEZADOAsync().Result);

            phone.Type("PFinal", "80");
            phone.Tap("GUARDAR");
            Finish(phone);
            var h = Header;
            // The granel button saves TipoFactura 3 on company 01; 150 kg at the Kdegas price of
            // 700 gives 105000.
            Assert.Equal((3, "01", 0.0, 1234.0, 20, 80, 105000.0), (h.TipoFactura, h.Compania, h.InicialA, h.FinalA, h.PorcentajeInicial, h.PorcentajeFinal, h.TOTAL));
            Assert.Equal(new[] { 100m, 50m }, Lines(h.ID).Select(d => d.CANTIDAD));
            // The final reading is written back to the client's UCaraA, the field the centro
            // comercial test shows becoming the initial reading.
            Assert.Equal(1234.0, App.Database.DevuelveCliente("C001").Result.Single().UCaraA);
            Assert.Contains("Lectura A: 0.00 - 1,234.00\nPorcentaje: 20% - 80%\n", Printed);
            Assert.Equal(new object[] { 3, 1234.0, 20, 80 }, Server("SELECT TipoFactura, FinalA, PorcentajeInicial, PorcentajeFinal FROM LordaTro_Encabezado_Factura").Single());
        }

        [Fact]
        public void J35_J40_carburacion_cash_invoice_paid_in_cash_and_by_transfer_to_a_new_bank()
        {
            // Carburación hides the tank percentage entries.
            var phone = OpenInvoice(2, "FACT CARBURACIÓN", c => c.DIAS = 0);
            Assert.Throws<ArgumentException>(() => phone.Find<Entry>("PInicial"));
            Line(phone, "KG", "10");
            Line(phone, "KG", "5");
            phone.Tap("GUARDAR");
            // Going back from the payment page saves nothing and leaves the invoice's generate
            // button enabled.
            phone.Back();
            Assert.True(phone.Find<Button>("factGenerar").IsEnabled);
            Assert.Empty(App.Database.GetENCABEZADOAsync().Result);
            phone.Tap("GUARDAR");
            // 15 kg x 700 = 10500.
            Assert.Equal("10,500.00", phone.Find<Label>("total").Text);
            phone.Type("TxtEfectivo", "500");

            phone.Tap("Nuevo Banco");
            Assert.IsType<Frm_Nuevo_Banco>(phone.Page);
            phone.Type("txtCodigo", "7");
            phone.Type("txtNombreBanco", "Banco Siete");
            phone.Tap("Guardar");
            Assert.IsType<Frm_FORMA_DE_PAGO>(phone.Page);
            // The new bank is added after the existing one, and the balance stays 10500 - 500 cash
            // = 10000.
            Assert.Equal(new[] { "Banco Uno", "Banco Siete" }, phone.Find<Picker>("ComboBANCO2").Items);
            Assert.Equal("10,000.00", phone.Find<Label>("SalTotal").Text);

            phone.Pick("ComboBANCO2", "Banco Siete");
            phone.Type("MontoTransferencia", "9000");
            phone.Type("ReferenciaTransferencia", "778899");
            // A 9000 transfer leaves 1000 unpaid, and generating with a nonzero balance is refused
            // without saving.
            Assert.Equal("1,000.00", phone.Find<Label>("SalTotal").Text);
            phone.Tap("Generar Factura");
            Assert.Equal("El Monto total de la factura no es correcto", phone.Alert());
            phone.Answer("OK");
            Assert.Empty(App.Database.GetENCABEZADOAsync().Result);

            // A 10000 transfer brings the balance to zero, so the invoice saves as TipoFactura 4,
            // Contado.
            phone.Type("MontoTransferencia", "10000");
            phone.Tap("Generar Factura");
            Finish(phone);
            var h = Header;
            Assert.Equal((4, "Contado", 10500.0), (h.TipoFactura, h.FORMAPAGO, h.TOTAL));
            var pago = App.Database.GetFORMA_PAGOFACTURAAsync(h.ID).Result.Single();
            Assert.Equal((500m, 10000m, "Banco Siete", "778899"), (pago.EFECTIVO, pago.TRANSFERENCIAMONTO, pago.TRANSFERENCIABANCO, pago.TRANSFERENCIAREFERENCIA));
            Assert.Contains("Efectivo: 500.00\nCheque: 0.00\nTransferencia: 10,000.00 Banco Siete #778899\n", Printed);
            Assert.Equal(new object[] { 500m, 10000m, "Banco Siete", "778899" },
                Server("SELECT EFECTIVO, TRANSFERENCIAMONTO, TRANSFERENCIABANCO, TRANSFERENCIAREFERENCIA FROM LordaTro_FORMA_PAGO").Single());
        }

        [Fact]
        public void J36_centro_comercial_converts_the_cubic_feet_reading_to_litres()
        {
            // TipoPiesCubicos 1 with both factors at 1 picks the cubic-feet conversion, and UCaraA
            // 1000 becomes the initial reading.
            var phone = OpenInvoice(2, "FACT CENTRO COMERCIAL", c => { c.TipoPiesCubicos = 1; c.FConv = 1; c.FCorr = 1; c.UCaraA = 1000; });
            Assert.Equal("1000", phone.Find<Entry>("TxtInicialA").Text);
            // Both conversion buttons need a final reading first.
            phone.Tap("Pies 3³");
            Assert.Equal("Debe ingresar Lectura Final.", phone.Alert());
            phone.Answer("OK");
            phone.Tap("M3");
            Assert.Equal("Debe ingresar Lectura Final.", phone.Alert());
            phone.Answer("OK");

            phone.Type("TxtFinalA", "1353.1");
            phone.Tap("M3");
            // M3 refuses this client even with a reading present, while cubic feet converts it.
            Assert.Equal("Al cliente no se le asignó el TIPO.", phone.Alert());
            phone.Answer("OK");
            phone.Tap("Pies 3³");
            // Counted from the initial 1000, a reading of 1353.1 gives 1000.00 litres, and the
            // later 1388.41 gives 1100 from that same starting point.
            Assert.Equal("1000.00", phone.Find<Entry>("txtcantidad2").Text);
            phone.Tap("Guardar");
            Assert.Equal("Conversión: Ft³x100.", phone.Find<Label>("TxtTipoConversion").Text);
            phone.Type("TxtFinalA", "1388.41");
            phone.Tap("Pies 3³");
            phone.Tap("Guardar");

            phone.Tap("GUARDAR");
            Finish(phone);
            var h = Header;
            // 2100 litres at the Ldegas price of 400 is 840000, and the client's reading moves to
            // 1388.41.
            Assert.Equal((5, 1000.0, 1388.41, 840000.0), (h.TipoFactura, h.InicialA, h.FinalA, h.TOTAL));
            Assert.Equal(new[] { ("LTS", 1000m), ("LTS", 1100m) }, Lines(h.ID).Select(d => (d.NOMBREPRODUCTO, d.CANTIDAD)));
            Assert.Equal(1388.41, App.Database.DevuelveCliente("C001").Result.Single().UCaraA, 2);
            Assert.Contains("LTS\n1,100.00 x 400.00    440,000.00\n", Printed);
            Assert.Equal(2, Server("SELECT ID FROM LordaTro_Detalle_Factura WHERE NOMBREPRODUCTO='LTS'").Count);
        }

        [Fact]
        public void J37_super_gas_granel_starts_at_the_last_granel_reading_and_stays_pending_without_network()
        {
            // The earlier granel header with FinalA 500, dated yesterday, supplies the initial
            // reading. The network is off from start-up on.
            var phone = OpenInvoice(2, "FACT SUPER GAS", prepare: () =>
            {
                App.Database.SaveENCABEZADOAsync(new Cls_ENCABEZADO_FACTURA
                { TOM = "ANTERIOR", TipoFactura = 3, FinalA = 500, Compania = "01", FECHA = App.Database.GetAdjustedDateTime().AddDays(-1), PROCESADO = true }).Wait();
                Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            });
            Assert.Equal("500", phone.Find<Entry>("TxtInicialA").Text);
            Line(phone, "KG", "20");
            Line(phone, "KG", "30");
            phone.Type("TxtFinalA", "600");
            phone.Type("PInicial", "30");
            phone.Type("PFinal", "70");
            phone.Tap("GUARDAR");
            Finish(phone);
            // Offline, the invoice still saves and prints, and a toast reports no internet. The
            // header stays unprocessed and nothing reaches the server.
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Last());
            Assert.IsType<AppShell>(phone.App.MainPage);

            var h = Header;
            // The number is 01 on company 06, because the earlier header belongs to company 01.
            Assert.Equal((Tom("6"), 3, "06", 500.0, 600.0, false), (h.TOM, h.TipoFactura, h.Compania, h.InicialA, h.FinalA, h.PROCESADO));
            Assert.Equal(2, Lines(h.ID).Count);
            Assert.Contains("TOM: " + Tom("6"), Printed);
            Assert.Empty(Server("SELECT IdNube FROM LordaTro_Encabezado_Factura"));
        }

        [Fact]
        public void J38_lines_take_discount_and_old_price_a_row_tap_removes_one_and_no_lines_is_refused()
        {
            // Gives the client a fixed discount of 100 and permission to use the old price.
            var phone = OpenInvoice(1, "Facturar Privetix", c => { c.DESCUENTO_FIJO = 100; c.PermiteAnterior = true; });
            // Saving with no lines is refused.
            phone.Tap("GUARDAR");
            Assert.Equal("Debe ingresar el detalle de la factura.", phone.Alert());
            phone.Answer("OK");

            phone.Tap("Q25");
            Assert.Equal(("100", "8000"), (phone.Find<Entry>("txtDescuento").Text, phone.Find<Label>("txtprecioViejo").Text));
            // The switch takes the old price, 8500 - 500 = 8000.
            phone.Toggle("SwitchCambioPrecio");
            phone.Type("txtcantidad", "2");
            phone.Tap("Guardar");
            phone.Tap("Q10R");
            // Q10R proposes a discount of 40. An empty discount is refused, so this line ends up
            // with 0.
            Assert.Equal("40", phone.Find<Entry>("txtDescuento").Text);
            phone.Type("txtDescuento", "");
            phone.Tap("Guardar");
            Assert.Equal("Valor invalido.", phone.Alert());
            phone.Answer("OK");
            phone.Type("txtDescuento", "0");
            phone.Type("txtcantidad", "1");
            phone.Tap("Guardar");
            phone.Tap("Q25");
            // borrar leaves the detail page without adding a line.
            phone.Tap("borrar");
            Assert.Equal(new[] { "Q25 | Cantidad: 2.00", "Q10R | Cantidad: 1.00" }, phone.Find<ListView>("lsvDetalleFactura").Rows.Select(Phone.RowText));
            // 2 x (8000 - 100) + 1 x 4000 = 19800, with 2 x 100 = 200 shown as discount.
            Assert.Equal(("19,800.00", "200.00"), (phone.Find<Label>("total").Text, phone.Find<Label>("txtDescuento").Text));

            phone.Select("lsvDetalleFactura", "Q10R");
            Assert.Equal("¿Desea eliminar el registro seleccionado?", phone.Alert());
            phone.Answer("si");
            // Removing the Q10R line drops the total by its 4000.
            Assert.Equal("15,800.00", phone.Find<Label>("total").Text);

            phone.Tap("GUARDAR");
            Finish(phone);
            var d = Lines(Header.ID).Single();
            // The saved price is the old price less the discount, 8000 - 100 = 7900, and the
            // discount is kept per unit as 100.
            Assert.Equal((2m, 7900.0, 100.0, 15800.0), (d.CANTIDAD, d.PRECIOVENTA, d.DESCUENTONOMINAL, d.TOTAL));
        }

        [Fact]
        public void J39_an_invoice_dated_before_a_saved_one_and_an_inactive_client_are_refused()
        {
            // A processed header dated tomorrow makes today's invoice earlier than the last
            // document.
            var phone = OpenInvoice(1, "Facturar Privetix", prepare: () => App.Database.SaveENCABEZADOAsync(new Cls_ENCABEZADO_FACTURA
            { TOM = "MANANA", Compania = "01", FECHA = App.Database.GetAdjustedDateTime().AddDays(1), PROCESADO = true }).Wait());
            Line(phone, "Q25", "1");
            phone.Tap("GUARDAR");
            Assert.Equal("Fecha de documento es anterior al último documento procesado.", phone.Alert());
            phone.Answer("OK");
            // Only the seeded header exists after the refusal. A sync log row of type Fecha ultima
            // factura invalida is uploaded with the user code, route and device.
            Assert.Single(App.Database.GetENCABEZADOAsync().Result);
            Assert.Equal(new object[] { "7", "R01", "TEST-DEVICE-1", "Fecha ultima factura invalida" },
                Server("SELECT UsuarioIntGrado, IdRutaIntegrado, IdDispositivo, Tipo FROM LordaTro_Bitacora_Sincronizacion").Single());

            // A fresh phone starts with an inactive client. Its ComentarioCXC becomes the alert
            // message under the Cliente Inactivo title, and dismissing the alert returns to the
            // sales menu.
            phone = OpenInvoice(1, "Facturar Privetix", c => { c.ACTIVO = false; c.ComentarioCXC = "Saldo vencido"; });
            Assert.Equal(("Cliente Inactivo", "Saldo vencido"), (phone.Alert.Title, phone.Alert()));
            phone.Answer("OK");
            Assert.IsType<AppShell>(phone.App.MainPage);
            Assert.IsType<Frm_Menu_Info_GRANEL_CILINDROS>(phone.Page);
        }
    }
}
