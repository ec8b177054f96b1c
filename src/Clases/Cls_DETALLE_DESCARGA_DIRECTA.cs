/*
 * Stores one line of a Descarga_Directa per row, tied to it only by the plain int
 * IDDESCARGADIRECTA, which the database does not check.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_DETALLE_DESCARGA_DIRECTA
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; } 
        public int IDDESCARGADIRECTA { get; set; }
        public bool PROCESADO { get; set; } = false;
        public string CODIGOPRODUCTO { get; set; }
        public string NOMBREPRODUCTO { get; set; }
        /// <summary>
        /// CANTIDAD is decimal while PRECIOVENTA and TOTAL are double, so computing a line total
        /// needs an explicit cast of one side.
        /// </summary>
        public decimal  CANTIDAD { get; set; }
        public int IdNubeFinal { get; set; }
        public bool Eliminado { get; set; } = false;
        public bool EliminadoProcesado { get; set; } = false;
        public double PRECIOVENTA { get; set; }
        public double TOTAL { get; set; }
        public string EQUIVALENCIA { get; set; }
        public int PORCENTAJEIVA { get; set; }
        public int CANTIDADREFERENCIA { get; set; }

        public double DESCUENTONOMINAL { get; set; }

    }
}
