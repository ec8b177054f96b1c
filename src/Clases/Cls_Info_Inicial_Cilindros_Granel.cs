/*
 * Holds one vehicle's starting values: plate, odometer and readings, up to two helpers, route,
 * device and user text, plus two bool flags. The sqlite-net attributes make ID an auto-incremented
 * primary key, so the database numbers each inserted row.
 */
using System;

namespace LordaTro.Clases
{
    public class Cls_Info_Inicial_Cilindros_Granel
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int ID { get; set; }
        public string Nplaca { get; set; }

        public int CodigoPlaca { get; set; }
        public decimal KMInicial { get; set; }
        public string AYUDANTE { get; set; }
        /// <summary>
        /// Each helper has three identifiers: an int, a string ID and a CEDULA string, and nothing
        /// keeps them consistent.
        /// </summary>
        public int IDAYUDANTE1 { get; set; }
        public string CEDULA_AYUDANTE1 { get; set; }
        public string ID_Ayudante { get; set; }
        public string AYUDANTE2 { get; set; }
        public string ID_Ayudante2 { get; set; }
        public int IDAYUDANTE2 { get; set; }
        public string CEDULA_AYUDANTE2 { get; set; }
        public decimal Lect_Inicial { get; set; }
        public decimal P_Inicial { get; set; }
        public string TIPO { get; set; }
        public System.DateTime Date { get; set; }
        public bool SINCRONIZADO { get; set; }
        public string Ruta { get; set; }
        public bool Procesado { get; set; }

        public string UsuarioIntGrado { get; set; }
        public string Dispositivo { get; set; }
        public string Version { get; set; }
    }
}
