/*
 * Holds a flat row of date, order, client, route, total and payment amount fields, with no SQLite
 * attributes and internal visibility. TOTAL is double while EFECTIVO, CHEQUEMONTO and
 * TRANSFERENCIAMONTO are decimal, so adding or comparing them requires an explicit cast.
 */
using System;
using SQLite;

namespace LordaTro.Clases
{
    class Cls_Cierre
    {
        public int ID { get; set; }
        public DateTime FECHA { get; set; }
        public string ORDENCOMPRA { get; set; }
        public string IDCLIENTEINTEGRADO { get; set; }
        public string IDRUTAINTEGRADO { get; set; }
        public string CLIENTE { get; set; }
        public string NOMBRECOMERCIAL { get; set; }
        public string TOM { get; set; }
        public double TOTAL { get; set; }
        public string Compania { get; set; }
        public int IDFACTURA { get; set; }
        public decimal EFECTIVO { get; set; }
        public decimal CHEQUEMONTO { get; set; }        
        public string CHEQUEREFERENCIA { get; set; }        
        public decimal TRANSFERENCIAMONTO { get; set; }
    }
}
