/*
 * Stores one invoice line per row, referring to its header through the plain ints IDFACTURA and
 * IDDESCARGADIRECTA, which sqlite-net does not check. It carries quantity, price, discount, tax
 * rate, meter counters and flags that start false.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_DETALLE_FACTURA
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int IDDESCARGADIRECTA { get; set; }
        public int IDFACTURA { get; set; }
        public bool PROCESADO { get; set; } = false;
        public string CODIGOPRODUCTO { get; set; }
        public string NOMBREPRODUCTO { get; set; }
        /// <summary>
        /// CANTIDAD is decimal but CANTIDAD_HACIENDA, the prices and TOTAL are double, so
        /// arithmetic between them needs explicit casts.
        /// </summary>
        public decimal CANTIDAD { get; set; }
        public double CANTIDAD_HACIENDA { get; set; }
        public double PRECIOVENTA { get; set; }
        public double TOTAL { get; set; }
        public string EQUIVALENCIA { get; set; }
        public int CANTIDADREFERENCIA { get; set; }
        public double DESCUENTONOMINAL { get; set; }
        public int ContadorInicialA { get; set; }
        public int ContadorFinalA { get; set; }
        public int ContadorInicialB { get; set; }
        public int ContadorFinalB { get; set; }
        public double PORCENTAJEIVA { get; set; }
        public int IdNubeFinal { get; set; }
        public bool Eliminado { get; set; } = false;
        public bool EliminadoProcesado { get; set; } = false;
        public double PRECIOVIEJO { get; set; }
        public bool PermiteAnterior { get; set; }
    }
}
