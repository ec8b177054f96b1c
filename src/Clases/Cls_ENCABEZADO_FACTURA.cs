/*
 * Stores one invoice header per row in SQLite: date, order and client data, payment form and days,
 * totals, user and device identifiers, meter readings, reprint counters and a bitacora text.
 * sqlite-net assigns ID on insert; PROCESADO, Eliminado and EliminadoProcesado start false and the
 * totals start at zero.
 */
using System;
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_ENCABEZADO_FACTURA
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public bool PROCESADO { get; set; } = false;
        public DateTime FECHA { get; set; }
        public string ORDENCOMPRA { get; set; }
        public string PERSONAORDENO { get; set; }
        public string IDCliente { get; set; }
        public string IDCLIENTEINTEGRADO { get; set; }
        public string IDRUTAINTEGRADO { get; set; }
        public string CLIENTE { get; set; }
        public string NOMBRECOMERCIAL { get; set; }
        public string CedulaCliente { get; set; }
        public string FORMAPAGO { get; set; }
        public double DIAS { get; set; } = 0;
        public string TOM { get; set; }
        /// <summary>
        /// OcEspecial is text here but bool in Cls_CLIENTES, so copying it across needs a
        /// conversion such as ToString.
        /// </summary>
        public string OcEspecial { get; set; }
        public string observaciones { get; set; }
        public double TOTAL { get; set; } = 0.00;
        public double IMPUESTO { get; set; } = 0.00;
        public double DESCUENTO { get; set; } = 0.00;
        public string IDUSUARIOINTEGRADO { get; set; }
        public string IDDISPOSITIVO { get; set; }
        public string Compania { get; set; }
        public string MIGO { get; set; }
        public string ImprimeTramite { get; set; }
        public int IdNubeFinal { get; set; }
        public bool Eliminado { get; set; } = false;
        public bool EliminadoProcesado { get; set; } = false;
        public int ReImprimirFactOriginal { get; set; } = 0;
        public int ReImprimirFactCopia { get; set; } = 0;
        public string GPS { get; set; }
        public double InicialA { get; set; }
        public double FinalA { get; set; }
        public double InicialB { get; set; }
        public double FinalB { get; set; }
        public string bitacora { get; set; }
        public int PorcentajeInicial { get; set; }
        public int PorcentajeFinal { get; set; }

        public int TipoFactura { get; set; }

        /// <summary>
        /// The company is held twice, as the Compania text and this int; nothing in the class keeps
        /// the two in agreement.
        /// </summary>
        public int LORDATRO_COMPANIA { get; set; }

    }
}
