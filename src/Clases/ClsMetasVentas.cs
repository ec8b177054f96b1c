/*
 * Composes date ranges and SQL Server query text for reporting on invoiced sales.
 * DevuelveCadenaMetas turns a day, month and year into a month-to-date range and returns what
 * DB_SQL.CargaDiasHabilesDesdeSQLServer loads for it. DevuelveSqlMaestroMetas returns, without
 * running it, a query that totals invoice lines per document for one company and period. The
 * helpers at the end format dates as yyyyMMdd and build quoted values and BETWEEN filters for such
 * text.
 */
using System;

namespace LordaTro.Clases
{
    /// <summary>
    /// Plain result holder returned by DevuelveCadenaMetas; the day counts and all the double
    /// figures are filled by the loader, since nothing in this class computes them.
    /// </summary>
    public class DiasHabilesMetas
    {
        public int DiasHabiles { get; set; }
        public string DiasConMetas { get; set; }
        public int DiasTotales { get; set; }
        public Boolean ConResultado { get; set; }

        public string ID_RUTA { get; set; }
        public string RUTA { get; set; }
        public double DIAS_QUELLEVA { get; set; }
        public double DIAS_QUEQUEDAN { get; set; }
        public double TOTAL_KILOS_VENDIDOS { get; set; }
        public double TOTAL_CILINDROS_VENDIDOS { get; set; }
        public double CILINDROS_VENDIDOS_X_DIA { get; set; }
        public double META_MES { get; set; }
        public double META_MES_CILINDROS { get; set; }
        public double META_MES_CILINDROS_X_DIA { get; set; }
        public double DIF_META_MES { get; set; }
        public double DIF_META_MES_CILINDROS { get; set; }
        public double PORCENTAJE_CUMPLIDO_MES { get; set; }
        public double META_FECHA { get; set; }
        public double META_FECHA_CILINDROS { get; set; }
        public double DIF_META_FECHA { get; set; }
        public double DIF_META_FECHA_CILINDROS { get; set; }
        public double PORCENTAJE_CUMPLIDO_FECHA { get; set; }
        public double POR_VENDER_X_DIA { get; set; }
        public double POR_VENDER_X_DIA_CILINDROS { get; set; }
        public double META_MES_105 { get; set; }
        public double META_MES_105_CILINDROS { get; set; }
        public double META_MES_105_CILINDROS_X_DIA { get; set; }
        public double DIFERENCIA_META_MES_105_CILINDROS_X_DIA { get; set; }
        public double DEBE_VENDER_105_CILINDROS_X_DIA { get; set; }

    }
    
    class ClsMetasVentas
    {
        /// <summary>
        /// Builds a range from the first of the given month to midnight after the given day, then
        /// returns what DB_SQL.CargaDiasHabilesDesdeSQLServer loads for Ruta over it, with the
        /// fixed first argument "1". An impossible date such as day 31 of a 30-day month makes the
        /// DateTime constructor throw ArgumentOutOfRangeException before any query runs.
        /// </summary>
        public static DiasHabilesMetas DevuelveCadenaMetas(string Ruta, int Mes, int Ano, int Dia)
        {
            DateTime Fecha1 = new DateTime(Ano, Mes, Dia);
            DateTime PrimeroDeMes = Fecha1;
            PrimeroDeMes = new DateTime(Fecha1.Date.Year, Fecha1.Date.Month, 1);

            DateTime Desde = new DateTime(Fecha1.Date.Year, Fecha1.Date.Month, Fecha1.Date.Day);
            // Moving one day ahead makes the upper bound midnight after the chosen day, so that
            // whole day is inside the range; on a month's last day this rolls into the next month.
            Desde = Desde.Date.AddDays(1);
            return DB_SQL.CargaDiasHabilesDesdeSQLServer("1", PrimeroDeMes, Desde,Ruta);
        }

        /// <summary>
        /// Only composes the text; Desde and Hasta are cut to yyyyMMdd, so each bound is midnight
        /// of its date and BETWEEN includes both. CodCompania is spliced unquoted into every
        /// company filter, so it must already be a valid SQL literal, such as digits.
        /// </summary>
        public static string DevuelveSqlMaestroMetas(string CodCompania, DateTime Desde, DateTime Hasta)
        {
            string DesdeS = DevuelveFormatoFecha(Desde);
            string HastaS = DevuelveFormatoFecha(Hasta);
            // Inner query: one row per invoice line, with litres = CANTIDAD ×
            // CANTIDAD_EQUIVALENTE, kilos = litres × 0.54 and cylinders = kilos / 11.607; CANTIDAD
            // 10 and CANTIDAD_EQUIVALENTE 25 give 250 litres, 135 kilos and about 11.63 cylinders.
            // The outer query groups lines by document and customer columns and sums them. Mes
            // pads the month number to two digits and appends DATENAME, whose English names are
            // then replaced, so it is Spanish only under an English session language. FORMA_PAGO
            // is CRÉDITO when the payment form's DIAS exceeds zero, else CONTADO.
            string Sql = "SELECT DISTINCT NO_DOCUMENTO, ID_CLIENTE, NOMBRE_CLIENTE, NOMBRE_COMERCIAL, IDENTIFICACION, FECHA, MES, AÑO, ID_VENDEDOR as ID_RUTA, NOMBRE_VENDEDOR AS RUTA, DIVISION AS UNIDAD_NEGOCIO, GRUPO AS CANAL, CLASIFICACIONCARTERA, CLASIFICACIONCONTABILIDAD, FORMA_PAGO, TOTAL_GENERAL, TOTAL_DESCUENTOS,"
                + "SUM(TOTAL_KILOS/11.607) AS TOTAL_CILINDROS, SUM(TOTAL_LITROS) AS TOTAL_LITROS, SUM(TOTAL_KILOS) AS TOTAL_KILOS FROM("
                + $"SELECT PR_FACTURACION.NO_DOCUMENTO, PR_FACTURACION.FECHA, " 
                + $"REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(" +
                $"REPLACE(RIGHT('0' + CONVERT(NVARCHAR(2),DATEPART(MONTH, PR_FACTURACION.FECHA)), 2)  + '-' + DATENAME(MONTH , PR_FACTURACION.FECHA),'January','Enero'),"+
                $"'February','Febrero'),'March','Marzo'),'April','Abril'),'May','Mayo'),'June','Junio'),'July','Julio'),'August','Agosto'),'September','Setiembre'),'October','Octubre'),'November','Novimebre'),'December','Diciembre') as Mes, " +
                $"DATEPART(year , PR_FACTURACION.FECHA ) Año, PR_FACTURACION.ID_CLIENTE, " +
                "PR_FACTURACION.NOMBRE_CLIENTE, CTG_CLIENTES.NOMBRE_COMERCIAL, CTG_CLIENTES.IDENTIFICACION, PR_FACTURACION.ID_VENDEDOR, PR_FACTURACION_DETALLE.ID_ARTICULO_SERVICIO AS CODIGO_PRODUCTO," +
                "PR_FACTURACION_DETALLE.CANTIDAD, PR_FACTURACION_DETALLE.PRECIO_REAL, (PR_FACTURACION_DETALLE.CANTIDAD* PR_FACTURACION_DETALLE.PRECIO_REAL) as TOTAL_LINEA, PR_FACTURACION.TOTAL_GENERAL, PR_FACTURACION.TOTAL_DESCUENTOS, CTG_ARTICULOS.CANTIDAD_EQUIVALENTE," +
                "((PR_FACTURACION_DETALLE.CANTIDAD* CTG_ARTICULOS.CANTIDAD_EQUIVALENTE* 0.54)/11.607) AS TOTAL_CILINDROS, PR_FACTURACION_DETALLE.CANTIDAD* CTG_ARTICULOS.CANTIDAD_EQUIVALENTE AS TOTAL_LITROS, " +
                "PR_FACTURACION_DETALLE.CANTIDAD* CTG_ARTICULOS.CANTIDAD_EQUIVALENTE* 0.54 AS TOTAL_KILOS, CTG_VENDEDORES.NOMBRE AS NOMBRE_VENDEDOR, " +
                $"(SELECT NOMBRE FROM CTG_DIVISIONES WHERE CTG_DIVISIONES.CODIGO= CTG_VENDEDORES.ID_DIVISION AND CTG_DIVISIONES.ID_COMPANIA= {CodCompania}) AS DIVISION, " +
                $"(SELECT NOMBRE FROM CTG_CONTACTOS_GRUPOS WHERE CTG_CONTACTOS_GRUPOS.ID_COMPANIA = {CodCompania} AND CTG_CONTACTOS_GRUPOS.CODIGO = CTG_CLIENTES.ID_GRUPO AND CTG_CONTACTOS_GRUPOS.ID_TIPO = 'CLIENTES') AS GRUPO, " +
                $"(SELECT ClasificacionCartera FROM CTG_CONTACTOS_GRUPOS WHERE CTG_CONTACTOS_GRUPOS.ID_COMPANIA = {CodCompania} AND CTG_CONTACTOS_GRUPOS.CODIGO = CTG_CLIENTES.ID_GRUPO AND CTG_CONTACTOS_GRUPOS.ID_TIPO = 'CLIENTES') AS CLASIFICACIONCARTERA, " +
                $"(SELECT ClasificacionContabilidad FROM CTG_CONTACTOS_GRUPOS WHERE CTG_CONTACTOS_GRUPOS.ID_COMPANIA = {CodCompania} AND CTG_CONTACTOS_GRUPOS.CODIGO = CTG_CLIENTES.ID_GRUPO AND CTG_CONTACTOS_GRUPOS.ID_TIPO = 'CLIENTES') AS CLASIFICACIONCONTABILIDAD, " +
                $"CTG_FORMAS_PAGO.NOMBRE AS FORMA_PAGO_NOMBRE, " +
                $" CASE WHEN CTG_FORMAS_PAGO.DIAS > 0 THEN 'CRÉDITO' ELSE 'CONTADO' END AS FORMA_PAGO " +
                $"FROM PR_FACTURACION INNER JOIN PR_FACTURACION_DETALLE ON PR_FACTURACION.ID_COMPANIA = PR_FACTURACION_DETALLE.ID_COMPANIA " +
                $"AND PR_FACTURACION.CODIGO = PR_FACTURACION_DETALLE.ID_CODIGO_FACTURACION INNER JOIN " +
                $"CTG_ARTICULOS ON PR_FACTURACION_DETALLE.ID_COMPANIA = CTG_ARTICULOS.ID_COMPANIA AND PR_FACTURACION_DETALLE.ID_ARTICULO_SERVICIO = CTG_ARTICULOS.CODIGO INNER JOIN " +
                $"CTG_VENDEDORES ON PR_FACTURACION.ID_COMPANIA = CTG_VENDEDORES.ID_COMPANIA AND PR_FACTURACION.ID_VENDEDOR = CTG_VENDEDORES.CODIGO INNER JOIN " +
                $"CTG_CLIENTES ON PR_FACTURACION.ID_COMPANIA = CTG_CLIENTES.ID_COMPANIA AND PR_FACTURACION.ID_CLIENTE = CTG_CLIENTES.CODIGO INNER JOIN " +
                $"CTG_FORMAS_PAGO ON PR_FACTURACION.ID_FORMAPAGO = CTG_FORMAS_PAGO.CODIGO AND PR_FACTURACION.ID_COMPANIA = CTG_FORMAS_PAGO.ID_COMPANIA WHERE PR_FACTURACION.ID_COMPANIA= " + CodCompania + " AND PR_FACTURACION.FECHA BETWEEN CAST('" + DesdeS + "' AS DateTime) AND CAST('" + HastaS + "' AS DateTime)" +
                ") TOTALES GROUP BY NO_DOCUMENTO, ID_CLIENTE, NOMBRE_CLIENTE, NOMBRE_COMERCIAL, IDENTIFICACION, FECHA, MES, AÑO, ID_VENDEDOR, NOMBRE_VENDEDOR, DIVISION, GRUPO, CLASIFICACIONCARTERA, CLASIFICACIONCONTABILIDAD, FORMA_PAGO, TOTAL_GENERAL, TOTAL_DESCUENTOS";

            return Sql;
        }
        

        #region funciones gestion SQL

        /// <summary>
        /// Trims Campo and wraps it in single quotes, so " ABC " becomes 'ABC'; a null Campo throws
        /// NullReferenceException from Trim.
        /// </summary>
        public static string SCM(string Campo)
        {
            return "'" + Campo.Trim() + "'";

        }

        /// <summary>
        /// SQL Server's CAST reads the unseparated yyyyMMdd form the same way under any language or
        /// date-format setting; the time of day is dropped.
        /// </summary>
        public static string DevuelveFormatoFecha(DateTime Fecha)
        {
            return Fecha.ToString("yyyyMMdd");
        }
        
        /// <summary>
        /// Produces the same filter that DevuelveSqlMaestroMetas writes inline, with both ends
        /// included at midnight; Campo is inserted as given, so it must be a column expression.
        /// </summary>
        public static string HaceBetween(string Campo, DateTime Desde, DateTime Hasta)
        {
            return Campo + " BETWEEN CAST(" + SCM(DevuelveFormatoFecha(Desde)) + " AS DateTime) AND CAST(" + SCM(DevuelveFormatoFecha(Hasta)) + " AS DateTime)";

        }

        #endregion
    }

}
