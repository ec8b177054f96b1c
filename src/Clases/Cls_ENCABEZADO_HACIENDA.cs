/*
 * Holds a document header with no SQLite attributes; several names, such as NO_DOCUMENTO,
 * ID_CLIENTE, NOMBRE_COMERCIAL, IDENTIFICACION and TOTAL_GENERAL, match columns of the query built
 * by DevuelveSqlMaestroMetas.
 */
using System;

namespace LordaTro.Clases
{
    public class Cls_Encabezado_Hacienda
    {
        public string ID_COMPANIA { get; set; }
        public string CODIGO { get; set; }
        public string NO_DOCUMENTO { get; set; }
        public string NO_DOCUMENTO_HACIENDA { get; set; }
        public string NO_ORDEN_COMPRA { get; set; }

        /// <summary>
        /// FECHA is a non-nullable DateTime, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime FECHA { get; set; }
        public string NOMBRE_CLIENTE { get; set; }
        public string ID_VENDEDOR { get; set; }
        public string ID_CLIENTE { get; set; }
        public string NOMBRE_COMERCIAL { get; set; }
        public string IDENTIFICACION { get; set; }
        public string FormaPago { get; set; }
        public double DIAS { get; set; }
        public string ClaveNumerica { get; set; }
        public string ConsecutivoComprobante { get; set; }
        public double TOTAL_GENERAL { get; set; }
    }
}
