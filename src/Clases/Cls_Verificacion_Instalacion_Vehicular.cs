/*
 * Records one vehicle installation check: user, date, fleet number, plate, verification type id
 * and notes, with a PROCESADO flag that starts false.
 */
using System;

namespace LordaTro.Clases
{
    public class Cls_Verificacion_Instalacion_Vehicular
    {

        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement]
        public int ID { get; set; }

        public string UsuarioIntGrado { get; set; }

        public DateTime Fecha { get; set; }

        public int Flota { get; set; }

        public string Placa { get; set; }

        public string ID_Tipo_verificacion { get; set; }

        public bool PROCESADO { get; set; }

        public string Observaciones { get; set; }
    }
}
