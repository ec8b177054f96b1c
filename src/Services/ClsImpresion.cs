/*
 * Builds receipts and reports as lists of text lines and sends each list to the IBlueToothService
 * printer from DependencyService. Every public Imprime... method hands Imprime a function that
 * builds the lines. Imprime chains these jobs through the shared static Cola task, so they print
 * one after another in call order even though callers cannot await them. Builders start from
 * Encabezado's company header and add fields and database rows. Imprime then adds the user, the
 * print time and blank lines, and writes any error into the Text of the Entry passed in. Pagos and
 * Gastos print the payment and expense totals for the closing and sales reports, and the cash
 * figure from Pagos feeds Gastos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LordaTro.Clases;
using LordaTro.DependencyServices;
using Xamarin.Forms;

namespace LordaTro.Services
{
    public static class ClsImpresion
    {
        /// <summary>
        /// Separator printed between the sections of every document.
        /// </summary>
        const string Linea = "********************************";

        /// <summary>
        /// Tail of the print queue: each Imprime call swaps in its own unfinished task and waits on
        /// the one it replaced. It starts completed, so the first job runs at once.
        /// </summary>
        static Task Cola = Task.CompletedTask;

        // Arma el documento y lo imprime, en el orden en que se pidieron; un error queda en el Entry oculto de la pantalla (ErrorImprimir).
        static async void Imprime(string impresora, Func<Task<List<string>>> documento, Entry err)
        {
            // These three steps run synchronously before the first await, so the tail is replaced
            // in call order and a job queued meanwhile waits behind this one.
            var anterior = Cola;
            var terminado = new TaskCompletionSource<bool>();
            Cola = terminado.Task;
            try
            {
                // Waits for the previous job only; because every job completes its task in finally
                // and never faults it, an earlier failure does not block later prints.
                await anterior;
                // "NOPRINTER" skips both building and printing; the finally below still releases
                // the queue.
                if (impresora == "NOPRINTER")
                {
                    return; // facturar sin impresora (PruebaImprimir "Fact sin Impresora")
                }
                // The document is built only when its turn comes, so its database queries run at
                // print time. It must return a mutable list, because the footer is appended to it.
                var lineas = await documento();
                lineas.Add(" ");
                // With no current user the ?. gives null and the line reads just "Usuario: ".
                lineas.Add("Usuario: " + App.UsuarioActualApp?.CEDULA);
                lineas.Add("Impreso: " + DateTime.Now.ToString());
                // Every document ends with these three blank lines.
                lineas.AddRange(new[] { " ", " ", " " });
                await DependencyService.Get<IBlueToothService>().PrintArreglo(impresora, lineas);
            }
            catch (Exception ex)
            {
                // Any exception from the builder, the database or the printer ends up here;
                // Imprime is async void, so nothing reaches the caller.
                err.Text = ex.Message;
            }
            finally
            {
                // Completing here releases the next job whether this one returned early, printed
                // or failed; if this were skipped, every later print would wait forever.
                terminado.SetResult(true);
            }
        }

        /// <summary>
        /// Returns a new list each call: the title, a blank line, then the header block of company
        /// "01", or the other block for any other code (null included), then a closing separator.
        /// </summary>
        static List<string> Encabezado(string titulo, string compania)
        {
            var lineas = new List<string> { titulo, " " };
            if (compania == "01")
            {
                lineas.AddRange(new[] { "DISTRIBUIDORA EJEMPLO S,A.", " ", Linea, "Cedula Jur. 3-000-000001", "Ciudad Ejemplo, Costa Rica", "Telefono: (506)0000-0001", "servicio@empresa-uno.example" });
            }
            else
            {
                lineas.AddRange(new[] { "COMERCIAL MODELO S,A.", " ", Linea, "Cedula Jur. 3-000-000002", "Ciudad Ejemplo, Costa Rica", "Telefono: (506)0000-0002", "contacto@empresa-dos.example" });
            }
            lineas.Add(Linea);
            return lineas;
        }

        /// <summary>
        /// Sums quantities per product name in order of first appearance, two decimals with culture
        /// separators; e.g. ("A", 2), ("B", 1), ("A", 3) give "A: 5.00" then "B: 1.00".
        /// </summary>
        static IEnumerable<string> PorProducto(IEnumerable<(string Producto, decimal Cantidad)> lineas)
            => lineas.GroupBy(l => l.Producto).Select(g => g.Key + ": " + g.Sum(l => l.Cantidad).ToString("n2"));

        /// <summary>
        /// Test print to the printer name given, not to the user's stored IMPRESORA; null text
        /// prints as an empty line, and Imprime appends its footer to this list.
        /// </summary>
        public static void ImprimeEjemplo(string texto, Entry err, string impresora)
        {
            var lineas = new List<string>();
            lineas.Add("**Prueba de Impresion**");
            lineas.Add(" ");
            lineas.Add(texto ?? "");
            Imprime(impresora, () => Task.FromResult(lineas), err);
        }

        /*FACTURAS*/
        public static void ImprimeTOM(Cls_ENCABEZADO_FACTURA factura, string copia, Entry err)
            => Imprime(App.UsuarioActualApp.IMPRESORA, () => Factura(factura, false, copia), err);

        /// <summary>
        /// Same invoice as ImprimeTOM but as a credit invoice: plazo and due date instead of
        /// payments, plus the signature lines.
        /// </summary>
        public static void ImprimeTOMCredito(Cls_ENCABEZADO_FACTURA factura, string copia, Entry err)
            => Imprime(App.UsuarioActualApp.IMPRESORA, () => Factura(factura, true, copia), err);

        /// <summary>
        /// Printed as credit unless FORMAPAGO is exactly "Contado" (any other value, null included,
        /// counts as credit). The "TRAMITE" copy label always adds the signature lines.
        /// </summary>
        public static void ImprimeTramite(Cls_ENCABEZADO_FACTURA factura, Entry err)
            => Imprime(App.UsuarioActualApp.IMPRESORA, () => Factura(factura, factura.FORMAPAGO != "Contado", "TRAMITE"), err);

        /// <summary>
        /// Builds the invoice for the header f; credito picks the title and whether the bottom
        /// shows the term or the payments. copia is printed as given.
        /// </summary>
        static async Task<List<string>> Factura(Cls_ENCABEZADO_FACTURA f, bool credito, string copia)
        {
            var lineas = Encabezado(credito ? "**Factura de Credito**" : "**Factura de Contado**", f.Compania);
            lineas.Add(copia);
            lineas.Add("TOM: " + f.TOM);
            lineas.Add("Fecha: " + f.FECHA.ToString("dd/MM/yyyy HH:mm"));
            lineas.Add("Ruta: " + f.IDRUTAINTEGRADO);
            lineas.Add("Cliente: " + f.IDCLIENTEINTEGRADO + " " + f.CLIENTE);
            lineas.Add(f.NOMBRECOMERCIAL ?? "");
            lineas.Add("Cedula: " + f.CedulaCliente);
            // Purchase order and MIGO lines appear only when filled in.
            if (!string.IsNullOrEmpty(f.ORDENCOMPRA)) lineas.Add("Orden de compra: " + f.ORDENCOMPRA);
            if (!string.IsNullOrEmpty(f.MIGO)) lineas.Add("MIGO: " + f.MIGO);
            // A reading pair is printed when either end is nonzero, so 0 - 0 is left out; the same
            // holds for B and for the percentages.
            if (f.InicialA != 0 || f.FinalA != 0) lineas.Add("Lectura A: " + f.InicialA.ToString("n2") + " - " + f.FinalA.ToString("n2"));
            if (f.InicialB != 0 || f.FinalB != 0) lineas.Add("Lectura B: " + f.InicialB.ToString("n2") + " - " + f.FinalB.ToString("n2"));
            if (f.PorcentajeInicial != 0 || f.PorcentajeFinal != 0) lineas.Add("Porcentaje: " + f.PorcentajeInicial + "% - " + f.PorcentajeFinal + "%");
            lineas.Add(Linea);
            lineas.Add("CANT x PRECIO          TOTAL");
            lineas.Add(Linea);
            // Detail rows are looked up by the invoice ID as text; each item takes two lines, its
            // name then quantity x price and the line total.
            foreach (var d in await App.Database.DevuelveDetalle(f.ID.ToString()))
            {
                lineas.Add(d.NOMBREPRODUCTO);
                lineas.Add(d.CANTIDAD.ToString("n2") + " x " + d.PRECIOVENTA.ToString("n2") + "    " + d.TOTAL.ToString("n2"));
            }
            lineas.Add(Linea);
            lineas.Add("Descuento: " + f.DESCUENTO.ToString("n2"));
            lineas.Add("Total: " + f.TOTAL.ToString("n2"));
            if (credito)
            {
                lineas.Add("Plazo: " + f.DIAS + " dias");
                // Due date is FECHA plus DIAS days; e.g. 05/03 with 30 days prints 04/04.
                lineas.Add("Vence: " + f.FECHA.AddDays(f.DIAS).ToString("dd/MM/yyyy"));
            }
            else
            {
                // One block per stored payment record; bank and reference follow an amount only
                // when that amount is nonzero.
                foreach (var p in await App.Database.GetFORMA_PAGOFACTURAAsync(f.ID))
                {
                    lineas.Add("Efectivo: " + p.EFECTIVO.ToString("n2"));
                    lineas.Add("Cheque: " + p.CHEQUEMONTO.ToString("n2") + (p.CHEQUEMONTO != 0 ? " " + p.CHEQUEBANCO + " #" + p.CHEQUEREFERENCIA : ""));
                    lineas.Add("Transferencia: " + p.TRANSFERENCIAMONTO.ToString("n2") + (p.TRANSFERENCIAMONTO != 0 ? " " + p.TRANSFERENCIABANCO + " #" + p.TRANSFERENCIAREFERENCIA : ""));
                }
            }
            // Signature lines for credit invoices and for the "TRAMITE" copy.
            if (credito || copia == "TRAMITE")
            {
                lineas.AddRange(new[] { " ", " ", "Recibido conforme: ______________", "Cedula: __________________________" });
            }
            return lineas;
        }

        /*DESCARGA DIRECTA*/
        public static void ImprimeDescargaDirecta(Cls_Descarga_Directa d, string copia, Entry err)
            => Imprime(App.UsuarioActualApp.IMPRESORA, async () =>
            {
                // Unlike Factura, tank, reason, reading and percentages are always printed, even
                // when zero or empty.
                var lineas = Encabezado("**Descarga Directa**", d.Compania);
                lineas.Add(copia);
                lineas.Add("TOM: " + d.TOM);
                lineas.Add("Fecha: " + d.FECHA.ToString("dd/MM/yyyy HH:mm"));
                lineas.Add("Ruta: " + d.IDRUTAINTEGRADO);
                lineas.Add("Cliente: " + d.IDCLIENTEINTEGRADO + " " + d.CLIENTE);
                lineas.Add(d.NOMBRECOMERCIAL ?? "");
                lineas.Add("Cedula: " + d.CedulaCliente);
                lineas.Add("Tanque: " + d.SerieTanque);
                lineas.Add("Motivo: " + d.Motivo);
                lineas.Add("Lectura: " + d.InicialA.ToString("n2") + " - " + d.FinalA.ToString("n2"));
                lineas.Add("Porcentaje: " + d.PorcentajeInicial.ToString("n2") + "% - " + d.PorcentajeFinal.ToString("n2") + "%");
                lineas.Add(Linea);
                foreach (var x in await App.Database.DevuelveDetalleDescarga(d.ID.ToString()))
                {
                    lineas.Add(x.NOMBREPRODUCTO);
                    lineas.Add(x.CANTIDAD.ToString("n2") + " x " + x.PRECIOVENTA.ToString("n2") + "    " + x.TOTAL.ToString("n2"));
                }
                lineas.Add(Linea);
                lineas.Add("Total: " + d.TOTAL.ToString("n2"));
                // Every direct-discharge receipt ends with a signature line.
                lineas.AddRange(new[] { " ", " ", "Recibido conforme: ______________" });
                return lineas;
            }, err);

        /// <summary>
        /// Daily report: lists each non-deleted discharge with its products, then totals per
        /// product and the counts.
        /// </summary>
        public static void ImprimeDescargaDirecta(DateTime fecha, string compania, Entry err)
            => Imprime(App.UsuarioActualApp.IMPRESORA, async () =>
            {
                var lineas = Encabezado("**Reporte de Descargas Directas**", compania);
                lineas.Add("Fecha: " + fecha.ToString("dd/MM/yyyy"));
                lineas.Add(Linea);
                // Collects (product, quantity) pairs from all discharges so PorProducto can total
                // them once at the end.
                var cantidades = new List<(string, decimal)>();
                var descargas = await App.Database.DevuelveUltimoSinEliminadoDescargaDirecta(fecha, compania);
                foreach (var d in descargas)
                {
                    lineas.Add("TOM " + d.TOM + " " + d.CLIENTE);
                    foreach (var x in await App.Database.DevuelveDetalleDescarga(d.ID.ToString()))
                    {
                        lineas.Add("  " + x.NOMBREPRODUCTO + ": " + x.CANTIDAD.ToString("n2"));
                        cantidades.Add((x.NOMBREPRODUCTO, x.CANTIDAD));
                    }
                }
                lineas.Add(Linea);
                lineas.AddRange(PorProducto(cantidades));
                lineas.Add("Descargas: " + descargas.Count);
                // Deleted discharges come from a separate query and are only counted.
                lineas.Add("Anuladas: " + (await App.Database.DevuelveDescargasEliminado(fecha, compania)).Count);
                return lineas;
            }, err);

        /*CIERRE*/
        // Pagos de las facturas; devuelve el efectivo recibido.
        static async Task<decimal> Pagos(List<string> lineas, List<Cls_ENCABEZADO_FACTURA> facturas)
        {
            // Totals across all payment records of all invoices given; an invoice with no payment
            // record adds nothing.
            decimal efectivo = 0, cheque = 0, transferencia = 0, pendiente = 0;
            foreach (var f in facturas)
            {
                foreach (var p in await App.Database.GetFORMA_PAGOFACTURAAsync(f.ID))
                {
                    efectivo += p.EFECTIVO;
                    cheque += p.CHEQUEMONTO;
                    // A transfer whose reference is exactly "Pendiente" counts as pending, not as
                    // received transfer. Only the cash total is returned, e.g. 100 and 50 across
                    // two invoices give 150.
                    if (p.TRANSFERENCIAREFERENCIA == "Pendiente") pendiente += p.TRANSFERENCIAMONTO;
                    else transferencia += p.TRANSFERENCIAMONTO;
                }
            }
            lineas.Add("Efectivo: " + efectivo.ToString("n2"));
            lineas.Add("Transferencia: " + transferencia.ToString("n2"));
            lineas.Add("Cheque: " + cheque.ToString("n2"));
            lineas.Add("Pendientes: " + pendiente.ToString("n2"));
            return efectivo;
        }

        // Gastos y depositos del dia (un deposito tiene Codigo 0); devuelve el efectivo a entregar.
        static async Task<decimal> Gastos(List<string> lineas, DateTime fecha, string compania, decimal efectivo)
        {
            var gastos = await App.Database.DevuelveUltimoGasto(fecha, compania);
            // Codigo 0 rows are deposits and every other code is an expense; both come out of the
            // cash, e.g. 500 cash, 80 expenses, 300 deposits give 120 to deliver.
            decimal depositos = gastos.Where(g => g.Codigo == 0).Sum(g => g.monto);
            decimal otros = gastos.Where(g => g.Codigo != 0).Sum(g => g.monto);
            lineas.Add("Gastos: " + otros.ToString("n2"));
            lineas.Add("Depositos: " + depositos.ToString("n2"));
            lineas.Add("Efectivo a Entregar: " + (efectivo - otros - depositos).ToString("n2"));
            return efectivo - otros - depositos;
        }

        /// <summary>
        /// opcion 0 titles a cash closing and any other value a sales report, but only opcion 1
        /// lists the invoices. Product lines appear only when detallado is exactly "si". total,
        /// totalCredito and totalContado are lines already formed by the caller and are printed as
        /// given.
        /// </summary>
        public static void ImprimeCierre(DateTime fecha, string compania, string total, string totalCredito, string totalContado, int opcion, Entry err, string detallado)
            => Imprime(App.UsuarioActualApp.IMPRESORA, async () =>
            {
                var lineas = Encabezado(opcion == 0 ? "**Cierre de Caja**" : "**Reporte de Ventas**", compania);
                lineas.Add("Fecha: " + fecha.ToString("dd/MM/yyyy"));
                lineas.Add("Ruta: " + App.UsuarioActualApp.RUTA);
                lineas.Add(Linea);
                var facturas = await App.Database.DevuelveUltimoSinEliminado(fecha, compania);
                if (opcion == 1)
                {
                    foreach (var f in facturas)
                    {
                        lineas.Add("TOM " + f.TOM + " " + f.FORMAPAGO + " " + f.TOTAL.ToString("n2"));
                        lineas.Add("  " + f.CLIENTE);
                        if (detallado == "si")
                        {
                            foreach (var d in await App.Database.DevuelveDetalle(f.ID.ToString()))
                            {
                                lineas.Add("  " + d.CANTIDAD.ToString("n2") + " " + d.NOMBREPRODUCTO + " " + d.TOTAL.ToString("n2"));
                            }
                        }
                    }
                    lineas.Add(Linea);
                }
                lineas.Add("Facturas: " + facturas.Count);
                lineas.Add("Anuladas: " + (await App.Database.DevuelveEncabezadoEliminado(fecha, compania)).Count);
                lineas.AddRange(new[] { total, totalCredito, totalContado });
                lineas.Add(Linea);
                // Pagos must run first: its lines come before the expenses, and its cash total is
                // what Gastos reduces.
                var entregar = await Gastos(lineas, fecha, compania, await Pagos(lineas, facturas));
                // Only the first stored bill count is used; with none, the whole count section is
                // left out.
                var billetes = (await App.Database.DevuelveUltimoBilletes(fecha, compania)).FirstOrDefault();
                if (billetes != null)
                {
                    lineas.Add(Linea);
                    lineas.Add("Desglose efectivo: " + billetes.MontoEfectivo.ToString("n2"));
                    lineas.Add("Desglose cheques: " + billetes.MontoTotalCheque.ToString("n2"));
                    lineas.Add("Total desglose: " + billetes.MontoTotal.ToString("n2"));
                    lineas.Add("KM final: " + billetes.KMFinal);
                    // Counted cash minus cash to deliver; e.g. 125 counted against 120 prints
                    // 5.00.
                    lineas.Add("Diferencia: " + (billetes.MontoEfectivo - entregar).ToString("n2"));
                }
                return lineas;
            }, err);

        /*FACTURA ELECTRONICA*/
        public static void ImprimeFacturaHacienda(Cls_Encabezado_Hacienda h, string titulo, Entry err)
            => Imprime(App.UsuarioActualApp.IMPRESORA, async () =>
            {
                // Electronic invoice. The title is wrapped in asterisks and the header uses the
                // document's own company code.
                var lineas = Encabezado("**" + titulo + "**", h.ID_COMPANIA);
                lineas.Add("Documento: " + h.NO_DOCUMENTO_HACIENDA);
                lineas.Add("Clave: " + h.ClaveNumerica);
                lineas.Add("Fecha: " + h.FECHA.ToString("dd/MM/yyyy HH:mm"));
                lineas.Add("Vendedor: " + h.ID_VENDEDOR);
                lineas.Add("Cliente: " + h.ID_CLIENTE + " " + h.NOMBRE_CLIENTE);
                lineas.Add(h.NOMBRE_COMERCIAL ?? "");
                lineas.Add("Cedula: " + h.IDENTIFICACION);
                if (!string.IsNullOrEmpty(h.NO_ORDEN_COMPRA)) lineas.Add("Orden de compra: " + h.NO_ORDEN_COMPRA);
                // Days follow the payment form only when DIAS is above zero.
                lineas.Add("Forma de pago: " + h.FormaPago + (h.DIAS > 0 ? " " + h.DIAS + " dias" : ""));
                lineas.Add(Linea);
                // Details come from DB_SQL by CODIGO, called through Task.Run on a pool thread;
                // items print their product code, not a name.
                foreach (var d in await Task.Run(() => DB_SQL.DevuelveDetalleHacienda(h.CODIGO)))
                {
                    lineas.Add(d.CODIGOPRODUCTO);
                    lineas.Add(d.CANTIDAD_HACIENDA.ToString("n2") + " x " + d.PRECIOVENTA.ToString("n2") + "    " + d.TOTAL.ToString("n2"));
                }
                lineas.Add(Linea);
                lineas.Add("Total: " + h.TOTAL_GENERAL.ToString("n2"));
                return lineas;
            }, err);

        /*CAMBIOS Y RECARGAS*/
        public static void ImprimeCambiosRecargas(List<Cls_Registro_cambios_Detalles> detalles, Entry err, string cliente, DateTime fecha, string ruta, string codigoCliente)
            => Imprime(App.UsuarioActualApp.IMPRESORA, () =>
            {
                // Prints the details passed in without querying the database, so the list is ready
                // at once; the company is the current user's.
                var lineas = Encabezado("**Cambios y Recargas**", App.UsuarioActualApp.Compania);
                lineas.Add("Fecha: " + fecha.ToString("dd/MM/yyyy HH:mm"));
                lineas.Add("Ruta: " + ruta);
                lineas.Add("Cliente: " + codigoCliente + " " + cliente);
                lineas.Add(Linea);
                foreach (var d in detalles)
                {
                    lineas.Add(d.TipoCilindro);
                    lineas.Add("  " + d.Capacidad + " " + d.StatusCilindro + ": " + d.CantidadCilindros);
                }
                lineas.Add(Linea);
                // Total of CantidadCilindros across every row, whatever its type or status.
                lineas.Add("Total cilindros: " + detalles.Sum(d => d.CantidadCilindros));
                return Task.FromResult(lineas);
            }, err);

        public static void ImprimeCambiosRecargasRevisionesXDia(Entry err, DateTime fecha)
            => Imprime(App.UsuarioActualApp.IMPRESORA, async () =>
            {
                var lineas = Encabezado("**Cambios, Recargas y Revisiones del Dia**", App.UsuarioActualApp.Compania);
                lineas.Add("Fecha: " + fecha.ToString("dd/MM/yyyy"));
                lineas.Add("Ruta: " + App.UsuarioActualApp.RUTA);
                lineas.Add(Linea);
                // Rows for the given date and the current user's IDUSUARIOINTEGRADO.
                var resumen = await App.Database.GetRegistroCambioDetallesAsync(fecha, App.UsuarioActualApp.IDUSUARIOINTEGRADO);
                foreach (var r in resumen)
                {
                    lineas.Add(r.TipoCilindro);
                    lineas.Add("  " + r.Capacidad + " " + r.StatusCilindro + ": " + r.CantidadCilindros);
                }
                lineas.Add(Linea);
                lineas.Add("Total cilindros: " + resumen.Sum(r => r.CantidadCilindros));
                return lineas;
            }, err);

        /*RESUMEN DE VENTAS*/
        static async Task<List<string>> Ventas(DateTime fecha, string compania, string ruta, List<Cls_ENCABEZADO_FACTURA> facturas, List<Cls_Descarga_Directa> descargas)
        {
            // A null ruta gives the daily report, which also prints expenses and deposits; with a
            // ruta those are left out and the route is printed.
            var lineas = Encabezado(ruta == null ? "**Ventas del Dia**" : "**Ventas por Ruta**", compania);
            lineas.Add("Fecha: " + fecha.ToString("dd/MM/yyyy"));
            if (ruta != null) lineas.Add("Ruta: " + ruta);
            lineas.Add(Linea);
            var cantidades = new List<(string, decimal)>();
            foreach (var f in facturas)
            {
                // Quantities of every invoice's details, totaled by product at 334.
                cantidades.AddRange((await App.Database.DevuelveDetalle(f.ID.ToString())).Select(d => (d.NOMBREPRODUCTO, d.CANTIDAD)));
            }
            lineas.AddRange(PorProducto(cantidades));
            lineas.Add(Linea);
            var efectivo = await Pagos(lineas, facturas);
            // Only the printed lines of Gastos are wanted here; its returned amount is dropped.
            if (ruta == null) await Gastos(lineas, fecha, compania, efectivo);
            // Contado and Credito match FORMAPAGO exactly; an invoice with any other value counts
            // only in Total.
            lineas.Add("Contado: " + facturas.Where(f => f.FORMAPAGO == "Contado").Sum(f => f.TOTAL).ToString("n2"));
            lineas.Add("Credito: " + facturas.Where(f => f.FORMAPAGO == "Credito").Sum(f => f.TOTAL).ToString("n2"));
            lineas.Add("Total: " + facturas.Sum(f => f.TOTAL).ToString("n2"));
            lineas.Add(Linea);
            lineas.Add("Descarga Directa:");
            // The list is emptied and reused for the direct-discharge products, since the invoice
            // totals are already printed.
            cantidades.Clear();
            foreach (var d in descargas)
            {
                cantidades.AddRange((await App.Database.DevuelveDetalleDescarga(d.ID.ToString())).Select(x => (x.NOMBREPRODUCTO, x.CANTIDAD)));
            }
            lineas.AddRange(PorProducto(cantidades));
            return lineas;
        }

        /// <summary>
        /// Both lists are fetched when the job's turn comes; direct discharges are always fetched
        /// for company code "08", whatever compania is.
        /// </summary>
        public static void ImprimeVentasXRuta(DateTime fecha, string compania, string idRuta, Entry err)
            => Imprime(App.UsuarioActualApp.IMPRESORA, async () => await Ventas(fecha, compania, idRuta,
                await App.Database.DevuelveUltimoSinEliminadoXRuta(fecha, compania, idRuta),
                await App.Database.DevuelveUltimoSinEliminadoDescargaDirectaXRuta(fecha, "08", idRuta)), err);

        /// <summary>
        /// Same report for all routes of the day; discharges again use company "08".
        /// </summary>
        public static void ImprimeVentasXDia(DateTime fecha, string compania, Entry err)
            => Imprime(App.UsuarioActualApp.IMPRESORA, async () => await Ventas(fecha, compania, null,
                await App.Database.DevuelveUltimoSinEliminado(fecha, compania),
                await App.Database.DevuelveUltimoSinEliminadoDescargaDirecta(fecha, "08")), err);
    }
}
