/*
 * Records one client visit: client, date, GPS text, no-purchase reason, notes, route, user, device
 * and tank serial, plus a PROCESADO flag.
 */
using System;

namespace LordaTro.Clases
{
    public class Cls_VisitasClientes
    {

        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement]


        public int ID { get; set; }
        public string IdCliente { get; set; }
        public string Cliente { get; set; }
        public DateTime fecha { get; set; }
        public string GPS { get; set; }
        /// <summary>
        /// This is a text value, and no link to a reasons table is declared here.
        /// </summary>
        public string MotivoNoCompra { get; set; }
        public string Observaciones { get; set; }
        public string IdRutaIntegrado { get; set; }
        public string IDintGrado { get; set; }
        public string IdDispositivo { get; set; }
        public bool PROCESADO { get; set; }
        public string SerieTanque { get; set; }
    }
}
