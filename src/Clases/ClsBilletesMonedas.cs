/*
 * Stores one cash count per row in SQLite: one decimal per V-named field from V5 to V50MIL, cash,
 * total and cheque amounts, a final kilometre reading, and Procesado and Eliminado flags that
 * start false.
 */
using System;
using SQLite;

namespace LordaTro.Clases
{
    public class ClsBilletesMonedas
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string UsuarioIntgrado { get; set; }
        public DateTime Fecha { get; set; }
        public bool Procesado { get; set; } = false;
        public bool Eliminado { get; set; } = false;
        public string Compania { get; set; }
        public decimal V5 { get; set; }
        public decimal V10 { get; set; }
        public decimal V25 { get; set; }
        public decimal V50 { get; set; }
        public decimal V100 { get; set; }
        public decimal V500 { get; set; }
        public decimal VMIL { get; set; }
        public decimal V2MIL { get; set; }
        public decimal V5MIL { get; set; }
        public decimal V10MIL { get; set; }
        public decimal V20MIL { get; set; }
        public decimal V50MIL { get; set; }
        /// <summary>
        /// Nothing in the class sums the V fields into MontoEfectivo or MontoTotal; each holds
        /// whatever the writer sets.
        /// </summary>
        public decimal MontoEfectivo { get; set; }
        public decimal MontoTotal { get; set; }
        public int IdNubeFinal { get; set; }
        public float KMFinal { get; set; }
        public decimal MontoTotalCheque { get; set; }
    }
}
