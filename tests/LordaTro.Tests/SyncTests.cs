/*
 * Drives the data sync page end to end on a fresh phone logged in on route R01. Each test seeds
 * server tables through TestPhone.Exec and local rows through App.Database inside the prepare
 * callback, taps buttons, answers the confirm alerts, then reads both databases back.
 * ServerCatalogs feeds the load tests, and PendingRows gives the send tests one unsent row of
 * every kind. UploadTables and Pending then count what reached the server and what is still
 * waiting. Initial seeding has to run inside the prepare callback, because TestPhone.Start resets
 * the server and the data folder before calling it. The offline tests switch the network through
 * PHONE_NETWORK, which each new phone sets back to on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LordaTro.Clases;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;
using Xunit;

namespace LordaTro.Tests
{
    /// <summary>The data sync page Frm_CargaDatos ("Sincroniza Datos"): J51 Cargar Datos, J52 Enviar Datos, J53 the hidden buttons.</summary>
    public class SyncTests
    {
        /// <summary>
        /// Read on every use rather than cached, so a test never holds on to the database of an
        /// earlier phone after TestPhone.NewDataFolder clears App's database field.
        /// </summary>
        static Data.DB_LITE Local => App.Database;

        /// <summary>The catalogues on the server, as its administrator keeps them (client 2001 on route R01, 2002 on another route).</summary>
        static void ServerCatalogs()
        {
            Seed.ServerRoutes();
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_DIVISIONES (ID_COMPANIA,CODIGO,NOMBRE,ELIMINADO) VALUES (1,'C1','Cedi Central',0)");
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_VENDEDORES (ID_COMPANIA,CODIGO,NOMBRE,ID_DIVISION,TIPO_FA_LORDATRO) VALUES (1,'R01','Ruta Norte','C1','1')");
            TestPhone.Exec("INTGRADO", "INSERT INTO ADN_VALIDA_PRECIO_EJEMPLO (ID_ARTICULO,MONTO,TIPO_PRECIO) VALUES ('10libRos',5000,'1')");
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_FORMAS_PAGO (ID_COMPANIA,CODIGO,NOMBRE,DIAS) VALUES (1,'01','Contado',0)");
            // Client 2002 sits on route R09 while the session route is R01. J51 expects it to be
            // missing on the phone after the route-filtered load, and J53's unfiltered Cargar
            // clientes brings both.
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_CLIENTES (ID_COMPANIA,CODIGO,NOMBRE,NOMBRE_COMERCIAL,ID_PRECIO,ID_VENDEDOR,ID_FORMAPAGO,DiasVisita,ACTIVO) VALUES " +
                "(1,'2001','Pulperia La Esquina','La Esquina','1','R01','01','L',1),(1,'2002','Soda Ajena','Ajena','1','R09','01','L',1)");
            TestPhone.Exec("INTGRADO", "INSERT INTO ADN_FLOTAS (ID,FLOTA,DETALLE,REF_PLACA,RESPONSABLE,ELIMINADO) VALUES (5,'CL-100','Camion 5',55,'101110111',0)");
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_EMPLEADOS (ID_COMPANIA,CODIGO,NOMBRE,Tel1,FUNCION,ACTIVO,ELIMINADO) VALUES (1,'E5','Pedro Vargas','8888','AYUDANTE',1,0)");
            // Links employee E5 to route R01. J51 expects this employee as the only helper, with
            // the employee code stored in IDUSUARIOINTEGRADO.
            TestPhone.Exec("INTGRADO", "INSERT INTO PrivetixApp_RUTAS_AYUDANTES (ID_RUTA,CODIGO_EMPLEADO) VALUES ('R01','E5')");
            TestPhone.Exec("INTGRADO", "INSERT INTO comb_proveedores (ID,ID_COMPANIA,CODIGO,NOMBRE,ALIAS,ELIMINADO) VALUES (3,1,'10','Bomba Uno','B1',0)");
            TestPhone.Exec("INTGRADO", "INSERT INTO comb_tipo_combustible (ID,ID_COMPANIA,CODIGO,NOMBRE,ELIMINADO) VALUES (4,1,'2','Diesel',0)");
            // The version row J51 compares with the app. Raising it to 1.1 makes the load end on
            // the version warning.
            TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_Parametros (PARAMETRO,VALOR) VALUES ('VERSION','1.0')");
            TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_TIPOS_GASTOS (CODIGO,NOMBRE,Auditoria) VALUES (1,'Combustible','A')");
            TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_Bancos (CODIGO,NOMBRE,Auditoria) VALUES (2,'Banco Nacional','A')");
            TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_MOTIVOS_NOCOMPRA (CODIGO,NOMBRE,Auditoria) VALUES (3,'Cerrado','A')");
            // Both clients get a tank, but J51 expects only 2001's T-77 on the phone, with
            // NombreNegocio read back as NombreComercial.
            TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_Tanques (IdCliente,NombreCliente,NombreNegocio,SerieTanque,Posicion,CapacidadLitros) VALUES ('2001','Pulperia La Esquina','La Esquina','T-77','HORIZONTAL',1000),('2002','Soda Ajena','Ajena','T-88','VERTICAL',500)");
            TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_CilindrosEquivalencias (ID,CODIGO,EquivalenciaLitros) VALUES (1,'25 lb',11.6)");
            TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_Caracteristicas (TIPO,CODIGO,NOMBRE) VALUES ('TIPO_CILINDRO_REMESA',1,'Recarga')");
        }

        /// <summary>One pending row of each kind J52 sends, stored as the pages store them (the client's name and a fraction on the amounts as given).</summary>
        static void PendingRows(string cliente = "Pulperia La Esquina", decimal fraccion = 0)
        {
            // Every dated field below shares this one value from the database's adjusted clock.
            var hoy = Local.GetAdjustedDateTime();
            var factura = new Cls_ENCABEZADO_FACTURA { FECHA = hoy, IDCLIENTEINTEGRADO = "2001", CLIENTE = cliente, IDRUTAINTEGRADO = "R01", FORMAPAGO = "Contado", TOM = "TOM-1", TOTAL = 5000, IDUSUARIOINTEGRADO = "7", IDDISPOSITIVO = "TEST-DEVICE-1", Compania = "01", TipoFactura = 1 };
            // Saving fills factura.ID, which the detail and payment rows use as their IDFACTURA
            // link, so the header must be saved first.
            Local.SaveENCABEZADOAsync(factura).Wait();
            Local.SaveDetalleFacturaAsync(new Cls_DETALLE_FACTURA { IDFACTURA = factura.ID, CODIGOPRODUCTO = "10libRos", NOMBREPRODUCTO = "Q10R", CANTIDAD = 1, PRECIOVENTA = 5000, TOTAL = 5000 }).Wait();
            // fraccion is added to cash, tank capacity, bill amount, kilometres and discharge
            // quantities. With 0.5 the cash becomes 5000.5, which a comma-decimal culture formats
            // as 5000,5.
            Local.SaveFORMA_PAGOAsync(new Cls_FORMA_PAGO { IDFACTURA = factura.ID, EFECTIVO = 5000 + fraccion, CHEQUEFECHA = hoy, TRANSFERENCIAFECHA = hoy }).Wait();
            Local.SaveClienteLordaTroAsync(new Cls_Clientes_LordaTro { NOMBRE = cliente, IDENTIFICACION = "109870654", TELEFONO = "88887777", RUTA = "R01" }).Wait();
            Local.SaveGASTOSAsync(new Cls_GASTOS { Codigo = 1, TipoGasto = "Combustible", NumeroReferencia = "REF-9", monto = 2500, fecha = hoy, Compania = "01", IDintGrado = "7", Ruta = "R01" }).Wait();
            Local.SaveMotivoNoCompraAsync(new Cls_VisitasClientes { IdCliente = "2001", Cliente = cliente, fecha = hoy, GPS = "LAT: 9.93|LONGI: -84.08|g: 0", MotivoNoCompra = "Cerrado", Observaciones = "sin gente", IdRutaIntegrado = "R01", IDintGrado = "7", IdDispositivo = "TEST-DEVICE-1" }).Wait();
            Local.Save_INFO_INICIAL_Async(new Cls_Info_Inicial_Cilindros_Granel { TIPO = "CILINDROS", Nplaca = "CL-100", CodigoPlaca = 5, KMInicial = 1000, Date = hoy, Ruta = "R01", UsuarioIntGrado = "7", Version = "1.0", Dispositivo = "TEST-DEVICE-1" }).Wait();
            // Server tank row for 2001 with capacity 1000. The pending registration below carries
            // IdNube 1, and J52 expects this single row to end with the new brand and 1200 litres,
            // so the upload updates it instead of adding a row.
            TestPhone.Exec("LORDATRO", "INSERT INTO LordaTro_Tanques (IdCliente,SerieTanque,CapacidadLitros) VALUES ('2001','T-77',1000)");
            Local.SaveRegistroTanqueAsync(new Cls_Registra_Tanque { IdNube = 1, IdCliente = "2001", NombreCliente = cliente, NumeroContrato = "K-1", MarcaTanque = "Tomza", Posicion = "HORIZONTAL", SerieTanque = "T-77", CapacidadLitros = 1200 + fraccion, FechaClave = hoy, idUbicacion = 7 }).Wait();
            // KMFinal is a float, so the fraction is cast: 1234 + 0.5 gives 1234.5.
            Local.SaveBILLETESAsync(new ClsBilletesMonedas { UsuarioIntgrado = "7", Fecha = hoy, Compania = "01", MontoEfectivo = 1500 + fraccion, KMFinal = 1234 + (float)fraccion }).Wait();
            // Same order as the invoice: the discharge is saved first so descarga.ID exists for
            // its detail line.
            var descarga = new Cls_Descarga_Directa { FECHA = hoy, IDCLIENTEINTEGRADO = "2001", IDRUTAINTEGRADO = "R01", CLIENTE = cliente, TOM = "DD-1", IDUSUARIOINTEGRADO = "7", IDDISPOSITIVO = "TEST-DEVICE-1", Compania = "01", InicialA = 10 + fraccion, FinalA = 20 };
            Local.SaveDescargaDirectaAsync(descarga).Wait();
            Local.SaveDetalleDescargaDirectaAsync(new Cls_DETALLE_DESCARGA_DIRECTA { IDDESCARGADIRECTA = descarga.ID, CODIGOPRODUCTO = "Ldegas", NOMBREPRODUCTO = "LTS", CANTIDAD = 10 + fraccion, PRECIOVENTA = 300, TOTAL = 3000 }).Wait();
            var cambio = new Cls_Registro_cambios { UsuarioIntGrado = "7", GPS = "LAT: 9.93|LONGI: -84.08|g: 0", Fecha = hoy, IdDispositivo = "TEST-DEVICE-1", idClienteInteGrado = "2001", Cliente = "Pulperia La Esquina", IdRutaIntegrado = "R01", Tipo = "Cambio" };
            Local.SaveRegistroCambiosAsync(cambio).Wait();
            // The attachment points at the change record through CodigoRegistro = cambio.ID, so
            // the change must already be saved. J52 expects the server image row's Referencia to
            // read "1".
            Local.SaveAdjuntoAsync(new Cls_Archivos_Adjuntos { FileName = "Firma Cliente", Tipo = "Registro_Cambio", CodigoRegistro = cambio.ID, Imagen = new byte[] { 1, 2, 3 } }).Wait();
            Local.SaveDetallesRegistroCambiosAsync(new Cls_Registro_cambios_Detalles { CodigoEncabezado = cambio.ID, TipoCilindro = "Recarga", Capacidad = "25 lb", StatusCilindro = "Bueno", CantidadCilindros = 2 }).Wait();
        }

        /// <summary>
        /// The thirteen server tables that one J52 run fills with exactly one row each from
        /// PendingRows. LordaTro_Tanques is left out because the tank registration updates the
        /// existing server row.
        /// </summary>
        static readonly string[] UploadTables =
        {
            "LordaTro_Encabezado_Factura", "LordaTro_Detalle_Factura", "LordaTro_FORMA_PAGO", "LordaTro_CLIENTES", "LordaTro_GASTOSDEPOSITOS",
            "LordaTro_VisitasClientes", "LordaTro_Info_Inicial_Cilindros_Granel", "LordaTro_BilletesMonedas", "LordaTro_Descarga_Directa",
            "LordaTro_DetalleDescargaDirecta", "LordaTro_Registro_cambios", "LordaTro_Registro_cambios_Detalles", "LordaTro_imagenes",
        };

        /// <summary>
        /// Single() fails the test when the query returns no rows or several. The result is the
        /// first column of that row, boxed as the server typed it.
        /// </summary>
        static object Server(string sql) => TestPhone.Exec("LORDATRO", sql).Rows.Single()[0];

        /// <summary>How many local rows each upload of J52 still has to send.</summary>
        static int[] Pending() => new[]
        {
            Local.GetENCABEZADOSinProcesarAsync().Result.Count, Local.GetClientesLordaTroSinProcesarAsync().Result.Count, Local.GetGastoSinProcesarAsync().Result.Count,
            Local.GetVisitasClientesSinProcesarAsync().Result.Count, Local.GetInfoInicialSinProcesarAsync().Result.Count, Local.Get_Registro_Tanque_SinProcesarAsync().Result.Count,
            Local.GetDesgloseBilletesSinProcesarAsync().Result.Count, Local.GetDescargaSinProcesarAsync().Result.Count, Local.GetCambiosAsync().Result.Count,
            Local.GetAdjuntoSinProcesarAsync().Result.Count,
        };

        /// <summary>
        /// Seed.LoggedIn runs, then the test's own seeding, then the app starts, so the page sees
        /// all of it on its first load.
        /// </summary>
        static PhoneStandIn.Phone SyncPage(Action prepare)
        {
            var phone = TestPhone.Start(() => { Seed.LoggedIn(1, "R01"); prepare(); });
            phone.Open("Sincroniza Datos");
            return phone;
        }

        /// <summary>
        /// The question must match exactly, including the trailing space of the send question.
        /// Answering si runs the routine behind the button.
        /// </summary>
        static void Confirm(PhoneStandIn.Phone phone, string button, string question)
        {
            phone.Tap(button);
            Assert.Equal(question, phone.Alert());
            phone.Answer("si");
        }

        static void Load(PhoneStandIn.Phone phone) => Confirm(phone, "Cargar Datos", "Desea sincronizar los Catalogos");

        [Fact]
        public void J51_cargar_datos_fills_every_catalogue_where_the_pages_read_it()
        {
            var phone = SyncPage(() =>
            {
                ServerCatalogs();
                // A pending initial record saved before the load. The last two asserts show Cargar
                // Datos also uploads it and clears it from the pending list.
                Local.Save_INFO_INICIAL_Async(new Cls_Info_Inicial_Cilindros_Granel { TIPO = "CILINDROS", Nplaca = "CL-100", Date = Local.GetAdjustedDateTime(), Ruta = "R01" }).Wait();
            });
            Load(phone);
            // No alert remains, so neither the checks nor the version comparison raised a message.
            Assert.Null(phone.Alert);
            Assert.Equal("Ana Mora", Local.GetUSUARIOSAsync().Result.Single().NOMBRE);
            Assert.Equal("Pulperia La Esquina", Local.DevuelveCliente("2001").Result.Single().NOMBRE);
            // Client 2002 is on route R09, so the route filter keeps it off the phone.
            Assert.Empty(Local.DevuelveCliente("2002").Result);
            // Two routes in this order, so the route list is not cut down to R01 the way the
            // clients are.
            Assert.Equal(new[] { "Ruta Norte", "Ruta Granel" }, Local.GetRUTASAsync().Result.Select(r => r.NOMBRERUTA));
            Assert.Equal(("10libRos", "1", 5000.0), Local.GetPRECIOAsync().Result.Select(p => (p.ID_ARTICULO, p.TIPO_PRECIO, p.MONTO)).Single());
            Assert.Single(Local.version("1.0").Result);
            Assert.Equal("Combustible", Local.GetListaGASTOSAsync().Result.Single().NombreGasto);
            Assert.Equal("Banco Nacional", Local.GetListaBancosSAsync().Result.Single().NombreBanco);
            Assert.Equal("CL-100", Local.GetFLOTASAsync().Result.Single().PLACA);
            Assert.Equal("Cerrado", Local.GetListaMotivoNoCompraSAsync().Result.Single().Nombre);
            var tanque = Local.GetSeriesTanquesAsync("2001").Result.Single();
            // One local tank in total, so 2002's T-88 stays on the server.
            Assert.Equal(("T-77", "La Esquina", 1), (tanque.SerieTanque, tanque.NombreComercial, Local.GetTanques().Result.Count));
            Assert.Equal("25 lb", Local.GetListaCapacidadesAsync().Result.Single().NOMBRE);
            Assert.Equal("Recarga", Local.GetListaTiposRemesaAsync().Result.Single().NOMBRE);
            Assert.Equal(("Pedro Vargas", "E5"), Local.GetayudanteAsync().Result.Select(a => (a.Nombre, a.IDUSUARIOINTEGRADO)).Single());
            Assert.Equal("Diesel", Local.GetListaTipoCombustiblesAsync().Result.Single().NOMBRE);
            Assert.Equal("Bomba Uno", Local.GetListaProveedoresAsync().Result.Single().NOMBRE);
            Assert.Equal("CL-100", Server("SELECT Nplaca FROM LordaTro_Info_Inicial_Cilindros_Granel"));
            Assert.Empty(Local.GetInfoInicialSinProcesarAsync().Result);
        }

        [Fact]
        public void J51_a_new_load_replaces_the_catalogues_with_the_servers_current_rows()
        {
            var phone = SyncPage(ServerCatalogs);
            Load(phone);
            // Changes the server price between loads. The second load must show 5500 and still
            // hold one row per catalogue, so a load replaces rows rather than appending them.
            TestPhone.Exec("INTGRADO", "UPDATE ADN_VALIDA_PRECIO_EJEMPLO SET MONTO=5500");
            Load(phone);
            Assert.Equal(5500.0, Local.GetPRECIOAsync().Result.Single().MONTO);
            Assert.Single(Local.GetListaProveedoresAsync().Result);
            Assert.Single(Local.GetListaTipoCombustiblesAsync().Result);
            Assert.Single(Local.GetayudanteAsync().Result);
            Assert.Single(Local.GetCLIENTESAsync().Result);
            Assert.Equal(2, Local.GetRUTASAsync().Result.Count);
        }

        [Fact]
        public void J51_warns_when_the_server_expects_another_version()
        {
            // Server VERSION 1.1 against the app's 1.0.
            var phone = SyncPage(() => { ServerCatalogs(); TestPhone.Exec("LORDATRO", "UPDATE LordaTro_Parametros SET VALOR='1.1'"); });
            Load(phone);
            Assert.Equal("No está usando la última versión Verifique.", phone.Alert());
            // The client still arrives, so the version warning comes after a completed load
            // instead of stopping it.
            Assert.Single(Local.GetCLIENTESAsync().Result);
        }

        [Theory]
        [InlineData("usuario", "Usuario invalido.")]
        [InlineData("dispositivo", "Su dispositivo está pendiente de validar.")]
        [InlineData("ruta", "Debes asignar la ruta al usuario actual.")]
        public void J51_the_user_check_and_the_device_gate_stop_the_load(string falla, string alerta)
        {
            // Built without SyncPage because each case leaves out a different part of the login
            // seeding.
            var phone = TestPhone.Start(() =>
            {
                // usuario omits the server user, dispositivo seeds the device as not validated,
                // and ruta gives the session user route -1, so exactly one check fails per case.
                if (falla != "usuario") Seed.ServerUser();
                Seed.Device(falla != "dispositivo");
                Seed.SessionUser(1, falla == "ruta" ? "-1" : "R01");
                ServerCatalogs();
                // A client from an earlier load. The asserts show a failed check leaves clients
                // and prices empty, unlike the server-error theory further down, which keeps local
                // copies.
                Local.SaveCLIENTESAsync(new Cls_CLIENTES { CODIGO = "2001", NOMBRE = "Copia local" }).Wait();
            });
            phone.Open("Sincroniza Datos");
            Load(phone);
            Assert.Equal(alerta, phone.Alert());
            Assert.Empty(Local.GetCLIENTESAsync().Result);
            Assert.Empty(Local.GetPRECIOAsync().Result);
            // Every case ends with the session route at -1, including the two that started on R01.
            Assert.Equal("-1", Local.Get_USUARIO_SQLITE_Async(0).Result.RUTA);
        }

        [Fact]
        public void J52_enviar_datos_sends_every_pending_kind_and_marks_it_sent()
        {
            var phone = SyncPage(() => PendingRows());
            Assert.All(Pending(), n => Assert.Equal(1, n));
            Confirm(phone, "Enviar Datos", "Desea Enviar datos ");
            // A successful send shows no toast.
            Assert.Empty(Host.Toasts);
            Assert.All(UploadTables, t => Assert.Equal(1L, Convert.ToInt64(Server("SELECT COUNT(*) FROM " + t))));
            Assert.All(Pending(), n => Assert.Equal(0, n));
            // The detail row points at its header through the header's server IdNube.
            Assert.Equal(Server("SELECT IdNube FROM LordaTro_Encabezado_Factura"), Server("SELECT IdNubeFactura FROM LordaTro_Detalle_Factura"));
            Assert.Equal("1", Server("SELECT Referencia FROM LordaTro_imagenes"));
            // Brand and the 1200 capacity overwrite the single server tank row that was seeded
            // with 1000.
            Assert.Equal(("Tomza", 1200m), ((string)Server("SELECT MarcaTanque FROM LordaTro_Tanques"), (decimal)Server("SELECT CapacidadLitros FROM LordaTro_Tanques")));
            // A sync log row on the server records the finished run.
            Assert.Equal("Sincronización completa", Server("SELECT Tipo FROM LordaTro_Bitacora_Sincronizacion"));
        }

        /// <summary>The clients and routes an earlier load left on the phone.</summary>
        static void LocalCopies()
        {
            Local.SaveCLIENTESAsync(new Cls_CLIENTES { CODIGO = "2001", NOMBRE = "Copia local" }).Wait();
            Local.SaveRUTASAsync(new Cls_RUTAS { CODIGORUTA = "R01", NOMBRERUTA = "Ruta Norte" }).Wait();
        }

        static void LocalCopiesKept()
        {
            Assert.Equal("Copia local", Local.GetCLIENTESAsync().Result.Single().NOMBRE);
            Assert.Equal("Ruta Norte", Local.GetRUTASAsync().Result.Single().NOMBRERUTA);
        }

        [Fact]
        public void J52_names_with_a_quote_and_amounts_with_a_fraction_under_a_decimal_comma_culture_reach_the_server()
        {
            var phone = SyncPage(() =>
            {
                // A quote in the client name and 0.5 on each fractional amount.
                PendingRows("Soda D'Pino", 0.5m);
                var factura = Local.GetENCABEZADOSinProcesarAsync().Result.Single();
                // Marks the invoice deleted with a bitacora text holding a comma and a quote. The
                // final assert expects that text, and the payment flagged deleted, on the server.
                factura.Eliminado = true;
                factura.bitacora = "11/12/2026,Don D'Pino no lo quiso";
                Local.SaveENCABEZADOAsync(factura).Wait();
                // Sets cash to 5000.5 and a bank name with a quote, read back below as EFECTIVO
                // and TRANSFERENCIABANCO.
                Local.ActualizaFormaPagoSqlite(factura.ID, 5000.5m, 0, 0, "", "", "Banco D'Oro", "").Wait();
            });
            // es-CR writes decimals with a comma. The finally restores the culture even if the
            // confirm fails, so later tests keep the default.
            phone.Run(() => CultureInfo.CurrentCulture = new CultureInfo("es-CR"));
            try { Confirm(phone, "Enviar Datos", "Desea Enviar datos "); }
            finally { phone.Run(() => CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture); }

            Assert.All(UploadTables, t => Assert.Equal(1L, Convert.ToInt64(Server("SELECT COUNT(*) FROM " + t))));
            Assert.All(Pending(), n => Assert.Equal(0, n));
            // Deleted invoices and payments are no longer pending either.
            Assert.Empty(Local.GetENCABEZADOSinSinProcesarEliminadoAsync().Result);
            Assert.Empty(Local.GetFORMA_PAGOSinSinProcesarEliminadoAsync().Result);
            foreach (var sql in new[] { "SELECT Cliente FROM LordaTro_VisitasClientes", "SELECT NOMBRE FROM LordaTro_CLIENTES", "SELECT NombreCliente FROM LordaTro_Tanques", "SELECT Cliente FROM LordaTro_Descarga_Directa" })
                Assert.Equal("Soda D'Pino", Server(sql));
            // Decimal columns come back as decimal and KMFinal as double, so the expected array
            // mixes 1200.5m with 1234.5. Object equality fails on a type mismatch even when the
            // numbers agree.
            Assert.Equal(new object[] { 1200.5m, 10.5m, 10.5m, 1500.5m, 1234.5 }, new[] { "CapacidadLitros FROM LordaTro_Tanques", "InicialA FROM LordaTro_Descarga_Directa",
                "Cantidad FROM LordaTro_DetalleDescargaDirecta", "MontoEfectivo FROM LordaTro_BilletesMonedas", "KMFinal FROM LordaTro_BilletesMonedas" }.Select(c => Server("SELECT " + c)));
            Assert.Equal(new object[] { "11/12/2026,Don D'Pino no lo quiso", 5000.5m, "Banco D'Oro", true },
                TestPhone.Exec("LORDATRO", "SELECT E.bitacora, P.EFECTIVO, P.TRANSFERENCIABANCO, P.Eliminado FROM LordaTro_FORMA_PAGO P JOIN LordaTro_Encabezado_Factura E ON E.IdNube=P.IdNubeFactura").Rows.Single());
        }

        [Fact]
        public void J52_an_invoice_or_discharge_whose_lines_the_server_refused_is_sent_whole_once_at_the_next_upload()
        {
            var phone = SyncPage(() => PendingRows());
            // Renaming the server's payment and discharge-detail tables after the app has started
            // makes those inserts fail.
            TestPhone.Exec("LORDATRO", "ALTER TABLE LordaTro_FORMA_PAGO RENAME TO FORMA_PAGO_FUERA; ALTER TABLE LordaTro_DetalleDescargaDirecta RENAME TO DETALLE_FUERA");
            Confirm(phone, "Enviar Datos", "Desea Enviar datos ");
            // The invoice and the discharge both stay pending after their lines were refused.
            Assert.Equal((1, 1), (Local.GetENCABEZADOSinProcesarAsync().Result.Count, Local.GetDescargaSinProcesarAsync().Result.Count));
            TestPhone.Exec("LORDATRO", "ALTER TABLE FORMA_PAGO_FUERA RENAME TO LordaTro_FORMA_PAGO; ALTER TABLE DETALLE_FUERA RENAME TO LordaTro_DetalleDescargaDirecta");

            // The second send must leave one row per table, so the refused attempt leaves no extra
            // header on the server, and the lines point at the headers of this send.
            Confirm(phone, "Enviar Datos", "Desea Enviar datos ");
            Assert.All(UploadTables, t => Assert.Equal(1L, Convert.ToInt64(Server("SELECT COUNT(*) FROM " + t))));
            Assert.All(Pending(), n => Assert.Equal(0, n));
            var factura = Server("SELECT IdNube FROM LordaTro_Encabezado_Factura");
            Assert.Equal(new[] { factura, factura }, new[] { Server("SELECT IdNubeFactura FROM LordaTro_Detalle_Factura"), Server("SELECT IdNubeFactura FROM LordaTro_FORMA_PAGO") });
            Assert.Equal(Server("SELECT IdNube FROM LordaTro_Descarga_Directa"), Server("SELECT IdNubeFactura FROM LordaTro_DetalleDescargaDirecta"));
        }

        [Fact]
        public void J51_J52_offline_each_sync_shows_its_toast_and_nothing_moves()
        {
            var phone = SyncPage(() => { ServerCatalogs(); PendingRows(); LocalCopies(); });
            // Stays off until the next TestPhone.Start, whose NewDataFolder sets it back to on.
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            Load(phone);
            Assert.Equal(new[] { "No hay Internet Verifique Conexión" }, Host.Toasts);
            Assert.Empty(Local.GetPRECIOAsync().Result);
            // The offline load leaves the earlier clients and routes untouched.
            LocalCopiesKept();

            Confirm(phone, "Enviar Datos", "Desea Enviar datos ");
            Assert.Equal(2, Host.Toasts.Count(t => t == "No hay Internet Verifique Conexión"));
            Assert.All(Pending(), n => Assert.Equal(1, n));
            // Nothing reached the server, and every row is still pending.
            Assert.All(UploadTables, t => Assert.Equal(0L, Convert.ToInt64(Server("SELECT COUNT(*) FROM " + t))));

            // Shows every button on the page, including the hidden ones.
            phone.Run(() => { foreach (var b in All(phone.Page).OfType<Button>()) b.IsVisible = true; });
            Confirm(phone, "Enviar Iniciales", "Desea Enviar los Datos Iniciales");
            Assert.Null(phone.Alert);
            // Enviar Iniciales offline raises no alert and adds a third toast.
            Assert.Equal(3, Host.Toasts.Count);
        }

        [Theory]
        [InlineData("INTGRADO", "SEG_USUARIOS")]
        [InlineData("LORDATRO", "LordaTro_Validar_Dispositivo")]
        public void J51_a_server_failure_at_the_checks_stops_the_load_and_keeps_the_clients_and_routes(string catalogo, string tabla)
        {
            // Dropping SEG_USUARIOS or LordaTro_Validar_Dispositivo turns the user check or the
            // device gate into a server error rather than a negative answer. Unlike the earlier
            // theory, no alert appears, the local copies survive and the route stays R01.
            var phone = SyncPage(() => { LocalCopies(); TestPhone.Exec(catalogo, "DROP TABLE " + tabla); });
            Load(phone);
            Assert.Null(phone.Alert);
            LocalCopiesKept();
            Assert.Equal("R01", Local.Get_USUARIO_SQLITE_Async(0).Result.RUTA);
        }

        [Fact]
        public void J51_offline_the_phone_keeps_its_users_so_the_next_login_works()
        {
            var phone = SyncPage(() => Local.SaveUSUARIOSAsync(new Cls_USUARIOS { CODIGO = "7", NOMBRE = "Ana Mora", CEDULA = "101110111", PASSWORD = "clave" }).Wait());
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            Load(phone);
            Assert.Equal(new[] { "No hay Internet Verifique Conexión" }, Host.Toasts);
            // Logging out and back in with the stored identification and password reaches
            // Frm_CARGA_RUTA_CEDI, so the offline load left the local users in place.
            phone.Open("Cerrar Sesión");
            phone.Tap("LOGIN");
            phone.Type("txtusuario", "101110111");
            phone.Type("txtcontrasena", "clave");
            phone.Tap("Ingresar");
            Assert.IsType<LordaTro.Views.Frm_CARGA_RUTA_CEDI>(phone.Page);
        }

        /// <summary>
        /// Pre-order walk: the element itself, then each logical child's subtree in turn. It is
        /// lazy, so it is enumerated inside phone.Run where the buttons are changed.
        /// </summary>
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(All));

        [Fact]
        public void J53_the_hidden_buttons_run_the_same_routines()
        {
            var phone = SyncPage(() => { ServerCatalogs(); PendingRows(); });
            phone.Run(() => { foreach (var b in All(phone.Page).OfType<Button>()) b.IsVisible = true; });

            Confirm(phone, "Cargar rutas", "Desea sincronizar las Rutas");
            Confirm(phone, "Cargar PRECIOS", "Desea sincronizar los Productos");
            Confirm(phone, "Cargar USUARIOS", "Desea sincronizar los Usuarios");
            Confirm(phone, "Cargar clientes Por Ruta", "Desea sincronizar los clientes por Rutas");
            // After the four loads: two routes, one price, one user and one client, since the
            // per-route client load keeps only 2001.
            Assert.Equal((2, 1, 1, 1), (Local.GetRUTASAsync().Result.Count, Local.GetPRECIOAsync().Result.Count, Local.GetUSUARIOSAsync().Result.Count, Local.GetCLIENTESAsync().Result.Count));
            Confirm(phone, "Cargar clientes", "Desea sincronizar los clientes");
            // The unfiltered client load adds 2002 from route R09.
            Assert.Equal(new[] { "2001", "2002" }, Local.GetCLIENTESAsync().Result.Select(c => c.CODIGO).OrderBy(c => c));

            Confirm(phone, "Enviar Iniciales", "Desea Enviar los Datos Iniciales");
            // Unlike the offline case, a successful Enviar Iniciales ends on this alert, which
            // must be answered before the next tap.
            Assert.Equal("Sincronizo correctamente", phone.Alert());
            phone.Answer("OK");
            Confirm(phone, "Enviar Gastos", "Desea Enviar las Gastos a INTEGRADO");
            Assert.Equal(("CL-100", "REF-9"), (Server("SELECT Nplaca FROM LordaTro_Info_Inicial_Cilindros_Granel"), Server("SELECT Referencia FROM LordaTro_GASTOSDEPOSITOS")));

            phone.Tap("Probar GPS");
            // PHONE_GPS 9.93,-84.08 comes back in the same LAT|LONGI|g form the pending rows use.
            Assert.Equal("LAT: 9.93|LONGI: -84.08|g: 0", phone.Alert());
        }
    }
}
