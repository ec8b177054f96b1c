/*
 * Records one change entry for a client: user, GPS text, date, device, route, type and notes, with
 * flags for processed and deleted states.
 */
using System;

namespace LordaTro.Clases
{
    public class Cls_Registro_cambios
    {

        /// <summary>
        /// Blank lines do not detach this attribute from ID below.
        /// </summary>
        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement]


        public int ID { get; set; }
        public string UsuarioIntGrado { get; set; }
        public string GPS { get; set; }
        public DateTime Fecha { get; set; }
        public string IdDispositivo { get; set; }
        public string idClienteInteGrado { get; set; }
        public string Cliente { get; set; }
        public string IdRutaIntegrado { get; set; }
        public string Observaciones { get; set; }
        public string Tipo { get; set; }
        public bool PROCESADO { get; set; }

        public int IdNubeFinal { get; set; }

        public bool Eliminado { get; set; }
        public bool EliminadoProcesado { get; set; }
    }
}
