/*
 * Stores one Cls_GASTOS row with TipoGasto, reference, bank, detail, a decimal monto and fecha,
 * plus user, route and company text. The int Codigo is separate from the auto-assigned ID, and the
 * three flags start false.
 */
using System;
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_GASTOS
    {
        [PrimaryKey,  AutoIncrement]
        public int ID { get; set; }
        public int Codigo { get; set; } 
        public string TipoGasto { get; set; }
        public string NumeroReferencia { get; set; }
        public decimal monto { get; set; }
        public DateTime fecha { get; set; }
        public bool Procesado { get; set; } = false;
        public string BANCO { get; set; }
        public string Detalle { get; set; }
        //Registros según el sistema
        public string IDintGrado { get; set; }
        public string Ruta { get; set; }
        public string Compania { get; set; }
        public int IdNubeFinal { get; set; }
        public bool Eliminado { get; set; } = false;
        public bool EliminadoProcesado { get; set; } = false;

    }
}
