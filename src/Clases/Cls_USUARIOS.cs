namespace LordaTro.Clases
{
    /// <summary>
    /// SQLite-net table. Each public property becomes a column.
    /// </summary>
    public  class Cls_USUARIOS
    {
        [SQLite.PrimaryKeyAttribute , SQLite.AutoIncrement] // con esto me aseguro que vaya incrementando y otro que sea el primario .
        public int ID { get; set; }
        public string NOMBRE { get; set; }
        public string CORREO { get; set; }
        public string PASSWORD { get; set; }
        public string CODIGO { get; set; }
        public string CEDULA { get; set; }
    }
}
