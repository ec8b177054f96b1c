/*
 * Route record with route and CEDI names and codes, all as text, plus int tipo_fact and
 * LORDATRO_COMPANIA values, and an ID the database assigns.
 */
namespace LordaTro.Clases
{
    public class Cls_RUTAS
    {
        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement]
        public int ID { get; set; }
        public string NOMBRERUTA { get; set; }
        public string CODIGORUTA { get; set; }
        public string NOMBRECEDI { get; set; }
        public string CODIGOCEDI { get; set; }

        public int tipo_fact { get; set; }
        public int LORDATRO_COMPANIA { get; set; }

    }
}
