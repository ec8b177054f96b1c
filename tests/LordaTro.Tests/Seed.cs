using LordaTro.Clases;

namespace LordaTro.Tests
{
    /// <summary>Rows put where the app's syncs or pages would put them, and the server's rows as its administrator adds them.</summary>
    public static class Seed
    {
        /// <summary>
        /// CODIGO '7' and the cédula match the session user and the login tests. ID_COMPANIA is 1
        /// and ELIMINADO is 0.
        /// </summary>
        public static void ServerUser() => TestPhone.Exec("INTGRADO",
            "INSERT INTO SEG_USUARIOS (CODIGO,NOMBRE,PASSWORD,CORREO,CEDULA,ID_COMPANIA,ELIMINADO,ID_ROL) VALUES ('7','Ana Mora','clave','ana@example.com','101110111',1,0,20)");

        /// <summary>
        /// With valido false the device is stored with Valido 0.
        /// </summary>
        public static void Device(bool valido) => TestPhone.Exec("LORDATRO",
            $"INSERT INTO LordaTro_Validar_Dispositivo (Dispositivo,CedulaUsuario,Marca,Valido) VALUES ('TEST-DEVICE-1','101110111','StandIn',{(valido ? 1 : 0)})");

        /// <summary>
        /// Routes 1 and 2 belong to user '7'. Route 3 belongs to user '8' and must never be listed
        /// for user 7. TIPO_FA_LORDATRO 1 and 2 become the session's TipoFactura.
        /// </summary>
        public static void ServerRoutes() => TestPhone.Exec("INTGRADO",
            "INSERT INTO LordaTro_RUTAS_USUARIO (CODIGO,ID_PROCESO,VENDEDOR,CODIGO_RUTA,NOMBRE_RUTA,TIPO_FA_LORDATRO,EMPLEADO,CODIGO_CEDI,NOMBRE_CEDI,ID_USUARIO,Procesado) VALUES " +
            "('1',1,'V1','R01','Ruta Norte','1','E1','C1','Cedi Central','7',0)," +
            "('2',1,'V2','R02','Ruta Granel','2','E1','C2','Cedi Sur','7',0)," +
            "('3',1,'V3','R03','Ruta Ajena','1','E2','C1','Cedi Central','8',0)");

        /// <summary>The session user LOGIN stores, with the route and invoice type the route page stores.</summary>
        public static void SessionUser(int tipoFactura = 0, string ruta = null, string impresora = null) =>
            App.Database.Insert_USUARIO_SQLITE_Async(new Cls_USUARIO_SQLITE
            {
                ID = 0, IDUSUARIOINTEGRADO = "7", CEDULA = "101110111", PASSWORD = "clave", nombre = "Ana Mora",
                IDDispositivo = "TEST-DEVICE-1", Compania = "00", TipoFactura = tipoFactura, RUTA = ruta, IMPRESORA = impresora,
            }).Wait();

        /// <summary>The catalogues the home page checks (banks, no-purchase reasons, expense types), as the data sync stores them.</summary>
        public static void Catalogs()
        {
            App.Database.SincronizaListaBancosAsync(new Cls_lista_Bancos { Codigo = 1, NombreBanco = "Banco Uno" }).Wait();
            App.Database.SincronizaListaMotivoNOCompraAsync(new Cls_MOTIVOS_NOCOMPRA { Codigo = 1, Nombre = "Cerrado" }).Wait();
            App.Database.SincronizaListaGastosAsync(new Cls_Lista_Gastos { Codigo = 1, NombreGasto = "Combustible" }).Wait();
        }

        /// <summary>A started day on route R01 with printer MTP-2: the catalogues and today's start-of-day row (plate CL-100, 1000 km).</summary>
        public static void DayStarted(int tipoFactura)
        {
            // MTP-2 is stored so pages needing a printer do not open the selector.
            SessionUser(tipoFactura, "R01", "MTP-2");
            Catalogs();
            // tipoFactura 1 gives CILINDROS. Any other value gives GRANEL.
            App.Database.Save_INFO_INICIAL_Async(new Cls_Info_Inicial_Cilindros_Granel
            { TIPO = tipoFactura == 1 ? "CILINDROS" : "GRANEL", Nplaca = "CL-100", KMInicial = 1000, Date = App.Database.GetAdjustedDateTime(), Ruta = "R01" }).Wait();
        }

        /// <summary>A user who logged in on an approved device, as LOGIN leaves it.</summary>
        public static void LoggedIn(int tipoFactura = 0, string ruta = null)
        {
            // The server user, an approved device and the session row together match what a
            // completed LOGIN leaves behind.
            ServerUser();
            Device(true);
            SessionUser(tipoFactura, ruta);
        }
    }
}
