/*
 * Vehicle plate with its fleet code, and an ID the database assigns.
 */
namespace LordaTro.Clases
{
    public class Cls_placa
    {
        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrement]
        public int ID { get; set; }
        public string PLACA { get; set; }
        public int CodigoFlota { get; set; }
    }
}
