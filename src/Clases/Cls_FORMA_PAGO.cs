/*
 * Stores the payment split for one IDFACTURA per row, with cash, cheque and transfer amounts,
 * currencies, banks and references side by side.
 */
using System;
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_FORMA_PAGO
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public bool PROCESADO { get; set; } = false;
        public int IDFACTURA { get; set; }
        public decimal EFECTIVO { get; set; }
        /// <summary>
        /// The date fields are non-nullable DateTime, so a row without a cheque or transfer still
        /// holds DateTime.MinValue unless set.
        /// </summary>
        public DateTime CHEQUEFECHA { get; set; }
        public string CHEQUEMONEDA { get; set; }
        public string CHEQUEBANCO { get; set; }
        public decimal CHEQUEMONTO { get; set; }
        public string CHEQUEREFERENCIA { get; set; }
        public DateTime TRANSFERENCIAFECHA { get; set; }
        public string TRANSFERENCIAMONEDA { get; set; }
        public string TRANSFERENCIABANCO { get; set; }
        public decimal TRANSFERENCIAMONTO { get; set; }
        public string TRANSFERENCIAREFERENCIA { get; set; }
        public int IdNubeFinal { get; set; }
        public bool Eliminado { get; set; } = false;
        public bool EliminadoProcesado { get; set; } = false;
    }
}
