/*
 * Holds a current and a previous price amount for an article and price type.
 */
namespace LordaTro.Clases
{
    public class Cls_PRECIO_PRODUCTOS
    {
        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// This is not a key, so the same article may appear in several rows.
        /// </summary>
        public string ID_ARTICULO { get; set; }

        public double MONTO { get; set; }
        public double MONTO_VIEJO { get; set; }
        public string ID_PRECIO { get; set; }
        public string TIPO_PRECIO { get; set; }
        public string NOMBRE_ARTICULO { get; set; }
    }
}
