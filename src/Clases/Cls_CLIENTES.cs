/*
 * Stores one client row in SQLite with pricing, payment, contact and visit fields. Two read-only
 * properties parse latitude and longitude out of the COORDENADASGPS text, and ColorRegistro picks
 * a display colour from the Factura, Visita and Descarga counters.
 */
using System;
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_CLIENTES
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NOMBRE { get; set; }
        public string NOMBRE_COMERCIAL { get; set; }
        public string CODIGO { get; set; }
        public string ID_PRECIO { get; set; }
        public decimal DESCUENTO_FIJO { get; set; }
        public string ID_VENDEDOR { get; set; }
        public string IDENTIFICACION { get; set; }
        public string EMAIL { get; set; }
        public string COORDENADASGPS { get; set; }
        /// <summary>
        /// Takes the part before '|' in COORDENADASGPS and strips the "LAT: " prefix; for "LAT:
        /// 1.5|LONGI: -2.25" it returns 1.5. Empty, "0", null or unparseable text gives 0, because
        /// any exception is caught.
        /// </summary>
        public double LATITUD
        {
            get
            {
                try
                {
                    if (COORDENADASGPS == "" || COORDENADASGPS == "0")
                    {
                        return 0;
                    }
                    else
                    {
                        // Double.Parse follows the current culture, so the decimal separator in
                        // the stored text must match it, or the catch returns 0.
                        return Double.Parse(COORDENADASGPS.Split('|')[0].Replace("LAT: ", ""));
                    }
                }
                catch
                {
                    return 0;
                }

            }
            
        }
        /// <summary>
        /// Same parse on the part after '|' with the "LONGI: " prefix, so the example above gives
        /// -2.25; text without '|' throws IndexOutOfRangeException, which is caught as 0.
        /// </summary>
        public double LOGITUD
        {
            get
            {
                try {
                    if (COORDENADASGPS == "" || COORDENADASGPS == "0")
                    {
                        return 0;
                    }
                    else
                    {
                        return Double.Parse(COORDENADASGPS.Split('|')[1].Replace("LONGI: ", ""));
                    }
                }
                catch
                {
                    return 0;
                }

            }

        }    
        
        
        
        public string NOORDENCOMPRAACTUAL { get; set; }
        public string ID_FORMAOPAGO { get; set; }
        public double DIAS { get; set; }
        public bool ACTIVO { get; set; }
        public string ComentarioCXC { get; set; }
        public bool PermiteAnterior { get; set; }
        public bool REQUIERE_ORDEN_COMPRA { get; set; }
        public bool OcEspecial { get; set; }
        public bool TRAMITA_EN_CAJA { get; set; }

        /// <summary>
        /// Later checks override earlier ones, so Descarga wins over Visita and Visita over
        /// Factura; Factura 1, Visita 1 and Descarga 0 give Orange, and all three at zero leave
        /// Red.
        /// </summary>
        public string ColorRegistro
        {
            get
            {
                string R = "Red";
                if (Factura > 0)
                {
                    R = "Green";
                }
                if (Visita > 0)
                {
                    R = "Orange";
                }
                if (Descarga > 0)
                {
                    R = "Green";
                }
                return R;

            }

        }
        public bool PUSHALSERVIDOR { get; set; }
        public string OtrasSenas { get; set; }
        public string Telefono { get; set; }
        public string DiasVisita { get; set; }


        public double FConv { get; set; }
        public double FCorr { get; set; }
        public double UCaraA { get; set; }
        public double UCaraB { get; set; }
        public int TipoPiesCubicos { get; set; }
        public string Comodato { get; set; }
        public int Factura { get; set; }
        public int Descarga { get; set; }
        public int Visita { get; set; }
    }
}
