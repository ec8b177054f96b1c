/*
 * Describes one tank tied to a client and contract: brand, position, serial, capacity in litres,
 * maker, dates, state, province, GPS text, route, and device and user identifiers. ID is an
 * auto-incremented primary key, and PROCESADO starts false on a new object.
 */
using System;

namespace LordaTro.Clases
{
    public class Cls_Registra_Tanque
    {
        /// <summary>
        /// The attribute still applies to ID despite the blank lines after it.
        /// </summary>
        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement] 
        
        
        public int ID { get; set; }
        public string IdCliente { get; set; }
        public string NombreCliente { get; set; }
        public string NumeroContrato { get; set; }
        public string MarcaTanque { get; set; }
        public string Posicion { get; set; }
        public string SerieTanque { get; set; }
        public decimal CapacidadLitros { get; set; }
        public string Fabricante { get; set; }
        public DateTime FechaFabricacion { get; set; }
        public DateTime FechaClave { get; set; }
        public string ContratoActivo { get; set; }
        public string EstadoTanque { get; set; }
        public string Provincia { get; set; }
        public bool PROCESADO { get; set; }
        public string GPS { get; set; }
        public string Ruta { get; set; }
        public string IdIntgrado { get; set; }
        public string IdDispositivo { get; set; }
        public int IdNube { get; set; }
        public int idUbicacion { get; set; }

        public string NombreComercial { get; set; }
    }
}
