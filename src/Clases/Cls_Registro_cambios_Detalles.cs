/*
 * Detail line of cylinder type, capacity, status, count and equivalence, with two int header
 * references.
 */
namespace LordaTro.Clases
{
    public class Cls_Registro_cambios_Detalles
    {
        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement]


        public int ID { get; set; }
        /// <summary>
        /// Nothing here makes this value match an existing row.
        /// </summary>
        public int CodigoEncabezado { get; set; }
        public string TipoCilindro { get; set; }
        public string Capacidad { get; set; }
        public string StatusCilindro { get; set; }
        public int CantidadCilindros { get; set; }
        public int IdNubeEncabezado { get; set; }
        public double Equivalencia { get; set; }
    }

}
