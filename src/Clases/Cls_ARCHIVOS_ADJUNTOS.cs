/*
 * Keeps one file per row: its bytes in Imagen, FileName, Tipo and integer links to the owning
 * record; PROCESADO starts false.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_Archivos_Adjuntos
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int CodigoRegistro { get; set; }//factura o descarga
        public int CodigoRegistroServicioTecnico { get; set; }//ordenservicio
        public string FileName { get; set; }
        public string Tipo { get; set; }
        public byte[] Imagen { get; set; }
        public bool PROCESADO { get; set; } = false;
        public int CodigoNube { get; set; }
    }
}
