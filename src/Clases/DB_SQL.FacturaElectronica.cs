/*
 * Copies rows from SQL Server into the app's local database, replacing the previous local contents
 * each time. EscribeFacturaElectronica reads one invoice's header, joined with its client and
 * payment form, and refills the local hacienda invoice table. EscribeVersionLite reads every row
 * of the parameters table through the second connection string and refills the local version
 * table. Both methods first put the string EJECUTAR or EJECUTAR_LORDATRO returns for the query
 * into the given Entry. Each then opens its own connection and clears the local table only once
 * the reader is open, so a failed connection or query leaves the old local rows in place.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LordaTro.Clases
{
    public static partial class DB_SQL
    {
        //******************************  SE ACTUALIZA LA TABLA Cls_ENCABEZADO_FACTURA_HACIENDA  ********************
        public async static Task<bool> EscribeFacturaElectronica(Entry mensaje, string TOM)
        {

            string stm = "SELECT PR_FACTURACION.ID_COMPANIA, CAST(PR_FACTURACION.NO_DOCUMENTO AS VARCHAR(50)) as NO_DOCUMENTO, PR_FACTURACION.CODIGO, PR_FACTURACION.FECHA, PR_FACTURACION.ID_VENDEDOR, PR_FACTURACION.TOTAL_GENERAL, PR_FACTURACION.TOTAL_DESCUENTOS, PR_FACTURACION.TOTAL_IMPUESTOS, PR_FACTURACION.TOTAL_IMPUESTO_VENTAS, PR_FACTURACION.ClaveNumerica, PR_FACTURACION.NO_ORDEN_COMPRA, PR_FACTURACION.ID_CLIENTE, CTG_CLIENTES.NOMBRE, CTG_CLIENTES.NOMBRE_COMERCIAL, CTG_CLIENTES.IDENTIFICACION, PR_FACTURACION.ID_FORMAPAGO, CTG_FORMAS_PAGO.NOMBRE AS FormaPago, CTG_FORMAS_PAGO.DIAS " +
                          "FROM PR_FACTURACION INNER JOIN CTG_CLIENTES ON PR_FACTURACION.ID_CLIENTE = CTG_CLIENTES.CODIGO AND PR_FACTURACION.ID_COMPANIA = CTG_CLIENTES.ID_COMPANIA INNER JOIN CTG_FORMAS_PAGO ON PR_FACTURACION.ID_FORMAPAGO = CTG_FORMAS_PAGO.CODIGO AND PR_FACTURACION.ID_COMPANIA = CTG_FORMAS_PAGO.ID_COMPANIA " +
                          "WHERE (PR_FACTURACION.NO_DOCUMENTO = @NO_DOCUMENTO ) ";
            mensaje.Text = EJECUTAR(stm);
            using (SqlConnection cn = new SqlConnection(cadenaConexion))
            using (SqlCommand cmd = new SqlCommand(stm, cn))
            {
                // A null TOM becomes DBNull, and NULL never matches under =, so the query returns
                // no rows and the local table below ends up empty.
                cmd.Parameters.AddWithValue("@NO_DOCUMENTO", (object)TOM ?? DBNull.Value);

                cn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // The clear runs inside the reader block, after the query has succeeded; a
                    // failure during the row loop leaves the table holding only the rows written
                    // so far.
                    await App.Database.DeleteTodasFacturasHaciendaAsync();
                    while (reader.Read())
                    {
                        Cls_Encabezado_Hacienda consulta = new Cls_Encabezado_Hacienda();
                        // The numeric company id becomes two digits, e.g. 3 gives "03".
                        consulta.ID_COMPANIA = Convert.ToInt32(reader["ID_COMPANIA"]).ToString("00");
                        consulta.CODIGO = reader["CODIGO"] as string;
                        consulta.NO_DOCUMENTO_HACIENDA = reader["NO_DOCUMENTO"] as string;
                        consulta.NO_ORDEN_COMPRA = reader["NO_ORDEN_COMPRA"] as string;
                        consulta.FECHA = (reader["FECHA"] as DateTime?).GetValueOrDefault();
                        consulta.ID_VENDEDOR = reader["ID_VENDEDOR"] as string;
                        consulta.ID_CLIENTE = reader["ID_CLIENTE"] as string;
                        consulta.NOMBRE_CLIENTE = reader["NOMBRE"] as string;
                        consulta.NOMBRE_COMERCIAL = reader["NOMBRE_COMERCIAL"] as string;
                        consulta.IDENTIFICACION = reader["IDENTIFICACION"] as string;
                        consulta.FormaPago = reader["FormaPago"] as string;
                        // These as-casts yield a value only when the column comes back boxed as
                        // exactly that type; NULL, or a numeric column of another type, gives 0,
                        // and FECHA above likewise falls back to DateTime.MinValue.
                        consulta.DIAS = (reader["DIAS"] as double?).GetValueOrDefault();
                        consulta.TOTAL_GENERAL = (reader["TOTAL_GENERAL"] as double?).GetValueOrDefault();
                        consulta.ClaveNumerica = reader["ClaveNumerica"] as string;
                        await App.Database.SincronizaFacturasHaciendaAsync(consulta);

                    }
                }
                cn.Close();
                // Returns true whenever the loop finishes; errors surface as exceptions rather
                // than as false.
                return true;

            }
        }
        //******************************  SE ACTUALIZA LA TABLA Cls_VERSION  ********************
        public async static Task<bool> EscribeVersionLite(Entry mensaje)
        {

            string stm = "SELECT * FROM  LordaTro_Parametros";
            mensaje.Text = EJECUTAR_LORDATRO(stm);
            using (SqlConnection cn = new SqlConnection(cadenaConexionLordaTro))
            using (SqlCommand cmd = new SqlCommand(stm, cn))
            {

                cn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // Same clear-then-refill order as above, with one PARAMETRO/VALOR pair written
                    // per returned row.
                    await App.Database.DeleteTodasVersionAsync();
                    while (reader.Read())
                    {
                        Cls_Version consulta = new Cls_Version();
                        consulta.PARAMETRO = reader["PARAMETRO"] as string;
                        consulta.VALOR = reader["VALOR"] as string;
                        await App.Database.SincronizaVersionAsync(consulta);

                    }
                }
                cn.Close();
                return true;
            }
        }



    }
}
