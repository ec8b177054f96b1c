/*
 * Drives two flyout pages end to end through the test phone: the e-invoice lookup by TOM number
 * and the monthly sales-goal page. Each test seeds the server's INTGRADO tables inside the
 * TestPhone.Start callback, so the data exists before the app runs. It then types, taps and
 * answers alerts as a user would. The lookup test reads the result row and the printer's text
 * file. The goal tests read the result label's lines and the three chart views, whose four entries
 * match the first, second, third and fifth text lines.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microcharts.Forms;
using PhoneStandIn;
using Xamarin.Forms;
using Xunit;

namespace LordaTro.Tests
{
    /// <summary>J82 the e-invoice lookup (Frm_ConsultaFacturaHacienda) and J87 the sales goals (Frm_MetasVentas), flyout pages.</summary>
    public class ConsultaMetasTests
    {
        /// <summary>An invoice of the ERP, with its client, payment terms and line, as the server's administrator has it.</summary>
        static void ServerInvoice()
        {
            // Client, payment terms and invoice all belong to company 1; the invoice points at
            // them by client code 2001 and terms code 30, and the detail points at the invoice by
            // code F-900.
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_CLIENTES (ID_COMPANIA,CODIGO,NOMBRE,IDENTIFICACION,NOMBRE_COMERCIAL) VALUES (1,'2001','Hotel Sol','3-101-000123','Hotel Sol SA')");
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_FORMAS_PAGO (ID_COMPANIA,CODIGO,NOMBRE,DIAS) VALUES (1,'30','Credito 30',30)");
            // NO_DOCUMENTO is what the Tom box is matched against in the lookup test.
            TestPhone.Exec("INTGRADO", "INSERT INTO PR_FACTURACION (ID_COMPANIA,CODIGO,NO_DOCUMENTO,FECHA,ID_VENDEDOR,ID_CLIENTE,ID_FORMAPAGO,ClaveNumerica,NO_ORDEN_COMPRA,TOTAL_GENERAL) VALUES " +
                "(1,'F-900',2412100001701,'2024-12-10 09:30:00','R01','2001','30','50610122400031010001230010000101','OC-5',45200.5)");
            TestPhone.Exec("INTGRADO", "INSERT INTO PR_FACTURACION_DETALLE (ID_COMPANIA,ID_CODIGO_FACTURACION,ID_ARTICULO_SERVICIO,CANTIDAD,PRECIO_VENTA,TOTAL) VALUES (1,'F-900','25LIB',4,11300.125,45200.5)");
        }

        [Fact]
        public void J82_the_TOM_finds_the_e_invoice_and_prints_it()
        {
            var phone = TestPhone.Start(() =>
            {
                Environment.SetEnvironmentVariable("PHONE_PRINTERS", "MTP-2");
                // The session user's printer and the PHONE_PRINTERS value both name MTP-2, so the
                // print lands in printers/MTP-2.txt under the data folder.
                Seed.SessionUser(1, "R01", "MTP-2");
                ServerInvoice();
            });
            phone.Open("Consultar Factura Electronica");
            phone.Type("Tom", "2412100001701");
            phone.Tap("buscar.png");
            var row = Phone.RowText(phone.Find<ListView>("lsvDetalle").Rows.Single());
            // The row joins invoice, client and terms: the stored timestamp shows day first, the
            // total keeps its stored 45200.5 without formatting, and the terms show by name
            // instead of code 30.
            Assert.Equal("Consecutivo: 2412100001701 | Orden de compra: OC-5 | Fecha: 10/12/2024 | Nombre Cliente: Hotel Sol | Identificación: 3-101-000123 | Forma de Pago: Credito 30 | Total: 45200.5 | Clave Numérica: 50610122400031010001230010000101", row);

            phone.Select("lsvDetalle", "1");
            Assert.Equal("¿Desea imprimir el registro seleccionado?", phone.Alert());
            phone.Answer("si");
            var printed = File.ReadAllText(Path.Combine(TestPhone.DataFolder, "printers", "MTP-2.txt"));
            Assert.StartsWith("**FACTURA ELECTRONICA**\n \nDISTRIBUIDORA EJEMPLO S,A.\n", printed);
            Assert.Contains("Documento: 2412100001701\n", printed);
            Assert.Contains("Cliente: 2001 Hotel Sol\nHotel Sol SA\n", printed);
            // Quantity and unit price print with two decimals and thousands separators, so 4 x
            // 11300.125 shows as 4.00 x 11,300.12 beside 45,200.50.
            Assert.Contains("25LIB\n4.00 x 11,300.12    45,200.50\n", printed);

            // A number with no invoice empties the list, so each search replaces the earlier rows
            // instead of adding to them.
            phone.Type("Tom", "999");
            phone.Tap("buscar.png");
            Assert.Empty(phone.Find<ListView>("lsvDetalle").Rows);
        }

        /// <summary>December 2024 for route R01: 10 working days, a goal of 1000 cylinders (11607 kg), sales on the 2nd and 3rd.</summary>
        static void ServerGoals()
        {
            TestPhone.Exec("INTGRADO", "INSERT INTO CTG_VENDEDORES (ID_COMPANIA,CODIGO,NOMBRE,ID_DIVISION) VALUES (1,'R01','Ruta Norte','C1')");
            TestPhone.Exec("INTGRADO", "INSERT INTO CONSUL_DIAS_HABILES (ID_COMPANIA,DIA,MES,ANO) VALUES " +
                string.Join(",", new[] { 2, 3, 4, 5, 6, 9, 10, 11, 12, 13 }.Select(d => $"(1,{d},12,2024)")));
            // The goal is kilograms: 11607 kg reads as 1000 cylinders, so 11.607 kg make one
            // cylinder.
            TestPhone.Exec("INTGRADO", "INSERT INTO CONSUL_MENTAS_VENTAS_PRODUCTOS (ID_COMPANIA,ID_RUTA,MES,CANTIDADKILOS) VALUES (1,'R01',12,11607)");
            // At that rate each 1160.7 kg row is 100 cylinders. The 5th's 500 kg falls after the
            // 3rd, and the R02 row is another route, so neither counts in the 200 sold by the 3rd.
            TestPhone.Exec("INTGRADO", "INSERT INTO RESUMEN_VENTAS_PRODUCTOS_DIA (ID_COMPANIA,ID_RUTA,FECHA,CANTIDADKILOS) VALUES " +
                "(1,'R01','2024-12-02 00:00:00',1160.7),(1,'R01','2024-12-03 00:00:00',1160.7),(1,'R01','2024-12-05 00:00:00',500),(1,'R02','2024-12-03 00:00:00',999)");
        }

        /// <summary>
        /// Opens the goal page as R01's session user, checks that the route comes prefilled, enters
        /// a dd/MM/yyyy day and confirms the load. prepare runs after the goals are seeded, so it
        /// can remove them before the app starts.
        /// </summary>
        static Phone Goals(string dia, Action prepare = null)
        {
            var phone = TestPhone.Start(() => { Seed.SessionUser(1, "R01"); ServerGoals(); prepare?.Invoke(); });
            phone.Open("META VENTAS");
            Assert.Equal("R01", phone.Find<Entry>("Ruta").Text);
            phone.Type("Dia", dia);
            phone.Tap("Cargar Resultado");
            Assert.Equal("Desea Cargar las Metas", phone.Alert());
            phone.Answer("si");
            return phone;
        }

        /// <summary>The result's lines, long decimals rounded to one place.</summary>
        static string[] Lines(Phone phone) => phone.Find<Label>("LblResultado").Text
            .Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
            .Select(l => Regex.Replace(l, @"\d+\.\d{3,}", m => Math.Round(double.Parse(m.Value, CultureInfo.InvariantCulture), 1).ToString(CultureInfo.InvariantCulture)))
            .ToArray();

        [Fact]
        public void J87_the_days_goals_for_the_route_as_text_and_charts()
        {
            // By the 3rd, two of the ten working days have passed, so the goal to date is 2 x 100
            // = 200 and the date difference is 0. Porcentaje is 200 of 1000 = 20. Meta 105 is 105%
            // of 1000 = 1050, and the last line is 1050 - 200 = 850.
            var phone = Goals("03/12/2024");
            Assert.Equal(new[] { "Cilindros Vendidos 200", "Meta Mes 1000", "Diferencia Mes 800", "Meta a la Fecha 200", "Diferencia Fecha 0",
                                 "Porcentaje 20", "Porcentaje a Fecha 100", "Meta 105 1050", "Dif Meta 105 x Dia 850" }, Lines(phone));
            // Bar, pie and line charts all receive the same four entries.
            foreach (var chart in new[] { "chartViewBar", "chartViewPie", "chartViewLine" })
                Assert.Equal(new[] { "Cilindros Vendidos=200", "Meta Cilindros=1000", "Diferencia Mes=800", "Diferencia a la Fecha=0" },
                             phone.Find<ChartView>(chart).Chart.Entries.Select(e => e.Label + "=" + Math.Round(e.Value)));
        }

        [Fact]
        public void J87_a_day_leaves_out_the_next_days_sales_and_the_months_last_day_reads_that_month()
        {
            // The 4th still reads 200 because the next sale is on the 5th. The 31st adds 500 /
            // 11.607 ≈ 43.1, which gives 243.1 once Lines rounds it.
            Assert.Equal("Cilindros Vendidos 200", Lines(Goals("04/12/2024"))[0]);
            Assert.Equal(new[] { "Cilindros Vendidos 243.1", "Meta Mes 1000" }, Lines(Goals("31/12/2024")).Take(2));
        }

        [Fact]
        public void J87_a_day_before_any_working_day_shows_no_result()
        {
            // The 1st comes before the first working day (the 2nd), and every line and bar reads
            // zero, including the month goal.
            var phone = Goals("01/12/2024");
            Assert.Equal(new[] { "Cilindros Vendidos 0", "Meta Mes 0", "Diferencia Mes 0", "Meta a la Fecha 0", "Diferencia Fecha 0",
                                 "Porcentaje 0", "Porcentaje a Fecha 0", "Meta 105 0", "Dif Meta 105 x Dia 0" }, Lines(phone));
            Assert.All(phone.Find<ChartView>("chartViewBar").Chart.Entries, e => Assert.Equal(0, e.Value));
        }

        [Fact]
        public void J87_a_route_with_sales_and_no_goal_row_shows_its_sales_against_no_goal()
        {
            // The delete runs in prepare, after ServerGoals, so the route keeps its sales but
            // loses its goal. The differences become -200 and both percentages read 100.
            var phone = Goals("03/12/2024", () => TestPhone.Exec("INTGRADO", "DELETE FROM CONSUL_MENTAS_VENTAS_PRODUCTOS"));
            Assert.Equal(new[] { "Cilindros Vendidos 200", "Meta Mes 0", "Diferencia Mes -200", "Meta a la Fecha 0", "Diferencia Fecha -200",
                                 "Porcentaje 100", "Porcentaje a Fecha 100", "Meta 105 0", "Dif Meta 105 x Dia -200" }, Lines(phone));
        }
    }
}
