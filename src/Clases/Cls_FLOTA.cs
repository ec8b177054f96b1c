/*
 * Stores one unit per row: company, code, unit number, responsible, plate, type, year, model,
 * purchase date, route, capacity and brand.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_FLOTA
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        /// <summary>
        /// As a float, ID_COMPANIA holds whole numbers exactly only up to 16,777,216.
        /// </summary>
        public float ID_COMPANIA { get; set; }
        public int CODIGO { get; set; }
        public string NUMERO_UNIDAD { get; set; }
        public string RESPONSABLE { get; set; }
        public string PLACA { get; set; }
        public int ID_TIPO { get; set; }
        public string ANO { get; set; }
        public string MODELO { get; set; }
        public string FECHA_COMPRA { get; set; }
        public string ID_RUTA { get; set; }
        public string CAPACIDAD { get; set; }
        public int ID_UNIDAD { get; set; }
        public string MARCA { get; set; }
    }
}
