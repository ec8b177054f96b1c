/*
 * Fuel type record holding a name and an int Codigo, with an ID the database assigns.
 */
namespace LordaTro.Clases
{
    public class Cls_Tipo_Combustible
    {
        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement]
        public int ID { get; set; }
        public string NOMBRE { get; set; }
        public int Codigo { get; set; }
    }
}
