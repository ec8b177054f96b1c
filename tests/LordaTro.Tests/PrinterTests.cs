/*
 * Tests the printer selector page, which is pushed modally after a session row is written. The
 * paired printers come from the PHONE_PRINTERS environment variable as a comma-separated list, or
 * from no list when it is null. Printing writes a text file named after the printer under the data
 * folder's printers directory, and the tests read that file back or check it is absent. Saving
 * writes the choice into the session row's IMPRESORA and pops the modal. The GPS test supplies a
 * position through PHONE_GPS.
 */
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
    /// <summary>J43, J44, J45: the printer selector (PruebaImprimir), opened as the pages do when no printer is stored.</summary>
    public class PrinterTests
    {
        static PhoneStandIn.Phone OpenSelector(string printers)
        {
            var phone = TestPhone.Start(() =>
            {
                // The printer list is set inside the seeding action, so it is already in place
                // when the app starts.
                Environment.SetEnvironmentVariable("PHONE_PRINTERS", printers);
                Environment.SetEnvironmentVariable("PHONE_PRINTER_DIR", null);
            });
            // Row id 0 holds the cedula that later appears on the test print as "Usuario:
            // 101110111".
            var session = new Cls_USUARIO_SQLITE { ID = 0, CEDULA = "101110111", IDUSUARIOINTEGRADO = "7" };
            App.Database.Insert_USUARIO_SQLITE_Async(session).Wait();
            // UsuarioActualApp is assigned before the page is constructed. Both steps run through
            // phone.Run, on the app side.
            phone.Run(() => { App.UsuarioActualApp = session; phone.Page.Navigation.PushModalAsync(new PruebaImprimir()); });
            Assert.IsType<PruebaImprimir>(phone.Page);
            return phone;
        }

        /// <summary>
        /// Builds the path where a print to the named printer is written: data folder, then
        /// printers, then name.txt.
        /// </summary>
        static string PrinterFile(string name) => Path.Combine(TestPhone.DataFolder, "printers", name + ".txt");

        [Fact]
        public void J43_lists_the_paired_printers_test_prints_then_saves_the_printer()
        {
            var phone = OpenSelector("MTP-2,Zebra-1");
            Assert.Equal(new[] { "MTP-2", "Zebra-1" }, phone.Find<Picker>("picker").Items);
            // Guardar starts disabled. In these tests it only becomes usable after a print that
            // succeeds.
            Assert.False(phone.Find<Button>("Guardar").IsEnabled);

            phone.Pick("picker", "Zebra-1");
            phone.Type("Mensaje", "Hola impresora");
            phone.Tap("Imprimir");
            var printed = File.ReadAllText(PrinterFile("Zebra-1"));
            // The print begins with the heading line, a line holding a single space, then the
            // typed message, each ending in "\n".
            Assert.StartsWith("**Prueba de Impresion**\n \nHola impresora\n", printed);
            Assert.Contains("Usuario: 101110111\n", printed);

            phone.Tap("Guardar");
            Assert.Equal("La impresora se guardo correctamente", phone.Alert());
            phone.Answer("OK");
            // A successful save leaves the modal stack empty, so the selector has closed.
            Assert.Empty(phone.Page.Navigation.ModalStack);
            Assert.Equal("Zebra-1", App.Database.Get_USUARIO_SQLITE_Async(0).Result.IMPRESORA);
        }

        [Fact]
        public void J43_without_a_choice_nothing_is_printed_or_saved()
        {
            // A null list leaves the picker empty, so Imprimir has nothing chosen. It only shows
            // the error toast, writes no file and leaves Guardar disabled.
            var phone = OpenSelector(null);
            phone.Tap("Imprimir");
            Assert.Equal("Error al imprimir verificar si la impresora es válida.", Host.Toasts.Last());
            Assert.False(phone.Find<Button>("Guardar").IsEnabled);
            Assert.False(File.Exists(PrinterFile("MTP-2")));

        }

        [Fact]
        public void J43_a_printer_that_is_no_longer_paired_reaches_the_page_as_a_print_error()
        {
            var phone = OpenSelector("MTP-2");
            phone.Pick("picker", "MTP-2");
            // The variable is changed after the pick, so the chosen printer is gone from the
            // paired list by print time. The error text lands in the mensajeError entry as well as
            // in a toast.
            Environment.SetEnvironmentVariable("PHONE_PRINTERS", "Zebra-1");
            phone.Tap("Imprimir");
            Assert.Contains("'MTP-2' is not paired", phone.Page.FindByName<Entry>("mensajeError").Text);
            Assert.Equal("Error al imprimir verificar si la impresora es válida.", Host.Toasts.Last());
            Assert.False(File.Exists(PrinterFile("MTP-2")));
        }

        [Fact]
        public void J44_without_printer_stores_NOPRINTER()
        {
            var phone = OpenSelector(null);
            phone.Tap("Fact sin Impresora");
            Assert.Equal("¿Está de acuerdo en facturar sin impresora?", phone.Alert());
            // After confirming with "si", "NOPRINTER" is stored as the printer name and the
            // selector closes like an ordinary save.
            phone.Answer("si");
            Assert.Equal("El registro se guardo correctamente", phone.Alert());
            phone.Answer("OK");
            Assert.Empty(phone.Page.Navigation.ModalStack);
            Assert.Equal("NOPRINTER", App.Database.Get_USUARIO_SQLITE_Async(0).Result.IMPRESORA);
        }

        [Fact]
        public void J45_gps_test_shows_the_position()
        {
            var phone = OpenSelector(null);
            // The position is read when Probar GPS is tapped. The alert joins latitude, longitude
            // and a g field with "|".
            Environment.SetEnvironmentVariable("PHONE_GPS", "10.5,-85.25");
            phone.Tap("Probar GPS");
            Assert.Equal("LAT: 10.5|LONGI: -85.25|g: 0", phone.Alert());
        }
    }
}
