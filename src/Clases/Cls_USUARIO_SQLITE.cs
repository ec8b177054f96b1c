/*
 * Local user profile: login fields, route, CEDI, printer, device, per-menu text flags, invoice
 * type, company, name and an hours setting.
 */
namespace LordaTro.Clases
{
    public class Cls_USUARIO_SQLITE
    {
        /// <summary>
        /// There is no AutoIncrement, so the caller must set ID, and inserting a second row with an
        /// existing ID violates the primary key.
        /// </summary>
        [SQLite.PrimaryKey]
        public int ID { get; set; }
        public string IDUSUARIOINTEGRADO { get; set; }
        public string CORREO { get; set; }
        public string CEDULA { get; set; }
        public string PASSWORD { get; set; }
        public string RUTA { get; set; }
        public string CEDI { get; set; }
        public string IMPRESORA { get; set; }
        public string IDDispositivo { get; set; }
        /// <summary>
        /// The menu access values are strings, not bools.
        /// </summary>
        public string MenuCilindros { get; set; }
        public string MenuCilza { get; set; }
        public string MenuGranel { get; set; }
        public string MenuCarburación { get; set; }
        public string MenuCentroComerciales { get; set; }
        public string EsAdministrador { get; set; }

        public int TipoFactura { get; set; }
        public string Compania { get; set; }

        public string nombre { get; set; }

        public bool requiereCambioHora { get; set; }
        public int CantidadHoras { get; set; }
    }
}
