/*
 * Records one fuel supply to a vehicle: supplier, plate, litres, fuel type, mileage, GPS,
 * dispenser, driver, route and notes, with a Procesado flag.
 */
using System;

namespace LordaTro.Clases
{
  public class Cls_Suministro_Combustible_Unidades
    {

        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement]
        public int ID { get; set; }
        public string Proveedor { get; set; }
        public DateTime Fecha { get; set; }
        public string Nplaca { get; set; }

        public int CodigoPlaca { get; set; }

        /// <summary>
        /// FechaHora is text beside the DateTime Fecha, and nothing keeps the two in step.
        /// </summary>
        public string FechaHora { get; set; }
        public string UsuarioIntGrado { get; set; }
        public float CantidadLitros { get; set; }
        public string TipoCombustible { get; set; }
        public string Observaciones { get; set; }
        public bool Procesado { get; set; }

        public string GPS { get; set; }


        /// <summary>
        /// A float keeps about seven digits, so 123456.78 is stored as 123456.78125.
        /// </summary>
        public float Kilometraje { get; set; }
        public float Maria { get; set; }

        public string Dispensador { get; set; }

        public string Chofer { get; set; }

        public string Ruta { get; set; }
    }
}
