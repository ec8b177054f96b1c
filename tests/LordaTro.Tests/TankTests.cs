/*
 * Drives the tank lookup and update pages on a fresh phone logged in on route R01. ServerTank puts
 * one tank, serial TS-500, on the server. OpenTank looks it up by serial and opens its row in
 * Frm_Registro_Tanque. The tests then check the list text, the server row after saving, the
 * pending local copy when offline, and the validation when the contract is empty. The contract
 * goes into the SQL as written, so callers pass it quoted or as NULL.
 */
using System;
using System.Linq;
using LordaTro.Clases;
using LordaTro.Views;
using PhoneStandIn;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;
using Xunit;

namespace LordaTro.Tests
{
    /// <summary>J83 fetch a tank by serial (Frm_Menu_Tanque, flyout "Actualizar Tanque") and J84 update it (Frm_Registro_Tanque).</summary>
    public class TankTests
    {
        /// <summary>The tank as the server's administrator registered it.</summary>
        static void ServerTank(string contrato = "'C-77'") => TestPhone.Exec("LORDATRO",
            "INSERT INTO LordaTro_Tanques (IdCliente,NombreCliente,NumeroContrato,MarcaTanque,Posicion,SerieTanque,Fabricante,ContratoActivo,EstadoTanque,Provincia,GPS,Ruta,IdIntgrado,IdDispositivo,NombreNegocio,CapacidadLitros,FechaClave,idUbicacion) VALUES " +
            $"('C2001','Hotel Sol',{contrato},'Trinity','Horizontal','TS-500','Trinity Ind','Si','Buen estado','2','LAT: 10|LONGI: -84|g: 0','R01','7','OLD-DEV','Hotel Sol SA',1000,'2023-01-05 00:00:00',3)");

        /// <summary>
        /// Single() requires exactly one server tank row. The values come back in the order the
        /// columns are listed.
        /// </summary>
        static object[] ServerRow(string columns) => TestPhone.Exec("LORDATRO", $"SELECT {columns} FROM LordaTro_Tanques").Rows.Single();

        /// <summary>Fetches TS-500 on the tank page and opens it.</summary>
        static Phone OpenTank(string contrato = "'C-77'")
        {
            var phone = TestPhone.Start(() => { Seed.LoggedIn(2, "R01"); ServerTank(contrato); });
            phone.Open("Actualizar Tanque");
            phone.Type("serieTanque", "TS-500");
            phone.Tap("tanque.png");
            // Picking the listed row opens the registration form.
            phone.Select("lsvDetalle", "TS-500");
            Assert.IsType<Frm_Registro_Tanque>(phone.Page);
            return phone;
        }

        [Fact]
        public void J83_the_serial_fetches_the_tank_from_the_server()
        {
            var phone = TestPhone.Start(() => { Seed.LoggedIn(2, "R01"); ServerTank(); });
            phone.Open("Actualizar Tanque");
            phone.Type("serieTanque", "TS-500");
            phone.Tap("tanque.png");
            Assert.Equal("Numero serie: TS-500 | Marca: Trinity | Posición: Horizontal | Capacidad: 1000 | Estado: Buen estado | Contrato Activo: Si | Cliente: Hotel Sol",
                         Phone.RowText(phone.Find<ListView>("lsvDetalle").Rows.Single()));

            // An unknown serial empties the list, and neither lookup stores tanks locally.
            phone.Type("serieTanque", "NO-EXISTE");
            phone.Tap("tanque.png");
            Assert.Empty(phone.Find<ListView>("lsvDetalle").Rows);
            Assert.Empty(App.Database.GetTanques().Result);
        }

        [Fact]
        public void J84_the_updated_tank_is_saved_uploaded_and_the_local_tanks_cleared()
        {
            var phone = OpenTank();
            Assert.Equal("Hotel Sol", phone.Find<Label>("TxtCliente").Text);
            phone.Type("TxtContrato", "C-78");
            phone.Pick("ComboEstadoTanque", "Excelente estado");
            // Takes the location from PHONE_GPS, which the saved row shows as LAT: 9.93|LONGI:
            // -84.08|g: 0.
            phone.Tap("ubicacion.png");
            phone.Tap("Guardar");
            Assert.Equal("El registro se guardo correctamente", phone.Alert());
            phone.Answer("OK");

            Assert.IsType<Frm_Menu_Info_GRANEL_CILINDROS>(phone.Page);
            // The save rewrites the existing server row: OLD-DEV becomes TEST-DEVICE-1 and
            // idUbicacion 3 becomes 7, while client, province and business name stay as seeded.
            Assert.Equal(new object[] { "C2001", "C-78", "Excelente estado", "2", "LAT: 9.93|LONGI: -84.08|g: 0", "R01", "7", "TEST-DEVICE-1", "Hotel Sol SA", 7 },
                         ServerRow("IdCliente,NumeroContrato,EstadoTanque,Provincia,GPS,Ruta,IdIntgrado,IdDispositivo,NombreNegocio,idUbicacion"));
            Assert.Empty(App.Database.GetTanques().Result);
        }

        [Fact]
        public void J84_offline_the_update_waits_on_the_phone()
        {
            var phone = OpenTank();
            phone.Type("TxtContrato", "C-78");
            // Offline, the save keeps the record pending with IdNube 1 and the page stays open,
            // while the server still reads C-77.
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "off");
            phone.Tap("Guardar");
            Assert.Equal("No hay Internet Verifique Conexión", Host.Toasts.Last());
            Assert.IsType<Frm_Registro_Tanque>(phone.Page);
            var pendiente = App.Database.Get_Registro_Tanque_SinProcesarAsync().Result.Single();
            Assert.Equal(("C-78", "TS-500", 1), (pendiente.NumeroContrato, pendiente.SerieTanque, pendiente.IdNube));
            Assert.Equal("C-77", ServerRow("NumeroContrato")[0]);
        }

        [Fact]
        public void J84_a_missing_field_stops_the_save()
        {
            // A NULL contract leaves the field empty, so Guardar stops at the contract check and
            // nothing is stored locally or on the server.
            var phone = OpenTank(contrato: "NULL");
            phone.Tap("Guardar");
            Assert.Equal("Ingresar Numero de Contrato", phone.Alert());
            phone.Answer("OK");
            Assert.Empty(App.Database.Get_Registro_Tanque_SinProcesarAsync().Result);
            Assert.Equal(DBNull.Value, ServerRow("NumeroContrato")[0]);
        }
    }
}
