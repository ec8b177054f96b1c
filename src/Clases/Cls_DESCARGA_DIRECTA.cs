/*
 * Stores one Descarga_Directa header per row in SQLite: date, client, route, user and device
 * identifiers, totals, meter readings, tank series and reprint counters. sqlite-net assigns ID on
 * insert; the flags start false and the double totals start at zero.
 */
using System;
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_Descarga_Directa
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; } 
        public bool PROCESADO { get; set; } = false;
        public DateTime FECHA { get; set; }
        public string PERSONAORDENO { get; set; }
        public string IDCLIENTEINTEGRADO { get; set; }
        public string IDRUTAINTEGRADO { get; set; }
        public string CLIENTE { get; set; }
        public string NOMBRECOMERCIAL { get; set; }
        public string CedulaCliente { get; set; }
        public string TOM { get; set; }
        public string observaciones { get; set; }
        public double TOTAL { get; set; } = 0.00;
        public double IMPUESTO { get; set; } = 0.00;
        public double DESCUENTO { get; set; } = 0.00;
        public string IDUSUARIOINTEGRADO { get; set; }
        public string IDDISPOSITIVO { get; set; }
        public string Compania { get; set; }
        public int IdNubeFinal { get; set; }
        public bool Eliminado { get; set; } = false;
        public bool EliminadoProcesado { get; set; } = false;
        public string Motivo { get; set; }
        public string GPS { get; set; }
        /// <summary>
        /// InicialA, FinalA and the two percentages are decimal here but double and int in
        /// Cls_ENCABEZADO_FACTURA, so copying them across needs explicit casts, and casting to int
        /// drops the fraction, e.g. 45.7 becomes 45.
        /// </summary>
        public decimal InicialA { get; set; }
        public decimal FinalA { get; set; }
        public decimal PorcentajeInicial { get; set; }
        public decimal PorcentajeFinal { get; set; }
        public int ReImprimirFactOriginal { get; set; } = 0;
        public int ReImprimirFactCopia { get; set; } = 0;
        public string SerieTanque { get; set; }
    }
}
