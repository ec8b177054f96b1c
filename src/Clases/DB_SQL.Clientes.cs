/*
 * Copies reference data from SQL Server into the app's local store, with one public method per
 * table. Each method builds a fixed query and sets the given Entry's text to whatever a DB_SQL
 * execute helper returns for that query. It then opens its own connection and reads the same query
 * row by row. Before the first row it awaits a matching App.Database delete call, then maps each
 * row to a local class and awaits a matching sync call. Any exception is swallowed and reported as
 * false; true means the whole reader was consumed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace LordaTro.Clases
{
    public static partial class DB_SQL
{
        /// <summary>
        /// Copies clients of company 1 that have ELIMINAdO=0, joined to their payment form so that
        /// DIAS comes along. Returns false on any failure and true after every row has been read.
        /// </summary>
        public static async Task<bool> EscribeCLIENTESLite(Xamarin.Forms.Entry mensaje)
        {
            try
            {
                // The INNER JOIN drops any client whose ID_COMPANIA/ID_FORMAPAGO pair has no row
                // in CTG_FORMAS_PAGO, so such clients never reach the sync call.
                string sql = "SELECT CTG_CLIENTES.ID_COMPANIA,CTG_CLIENTES.REQUIERE_ORDEN_COMPRA,CTG_CLIENTES.TRAMITA_EN_CAJA, CTG_CLIENTES.CODIGO, CTG_CLIENTES.NOMBRE, CTG_CLIENTES.CONTACTO, CTG_CLIENTES.IDENTIFICACION, CTG_CLIENTES.LIMITE_CREDITO, CTG_CLIENTES.DESCUENTO_FIJO, CTG_CLIENTES.EXONERADO, CTG_CLIENTES.ID_PRECIO, CTG_CLIENTES.ID_GRUPO, CTG_CLIENTES.ID_VENDEDOR, CTG_CLIENTES.OBSERVACIONES, CTG_CLIENTES.ACTIVO, CTG_CLIENTES.PROVINCIA, CTG_CLIENTES.CANTON, CTG_CLIENTES.DISTRITO, CTG_CLIENTES.ID_RUTA, CTG_CLIENTES.NOMBRE_COMERCIAL, CTG_CLIENTES.Barrio, CTG_CLIENTES.TipoIdentificacion, CTG_CLIENTES.email, CTG_CLIENTES.Telefono, CTG_CLIENTES.OtrasSenas, CTG_CLIENTES.CoordenadasGPS, CTG_CLIENTES.NoOrdenCompraActual, CTG_CLIENTES.ID_FORMAPAGO, CTG_FORMAS_PAGO.NOMBRE AS FORMA_PAGO, CTG_FORMAS_PAGO.DIAS FROM CTG_CLIENTES INNER JOIN CTG_FORMAS_PAGO ON CTG_CLIENTES.ID_COMPANIA = CTG_FORMAS_PAGO.ID_COMPANIA AND CTG_CLIENTES.ID_FORMAPAGO = CTG_FORMAS_PAGO.CODIGO WHERE CTG_CLIENTES.ID_COMPANIA=1 AND CTG_CLIENTES.ELIMINAdO=0";

                // The same SQL text goes to EJECUTAR first and its return value is shown in the
                // Entry. This runs before the reader opens, so an exception here skips the local
                // copy entirely.
                mensaje.Text = DB_SQL.EJECUTAR(sql);

                using (SqlConnection SQLConnection = new SqlConnection(DB_SQL.cadenaConexion))
                {
                    SQLConnection.Open();
                    using (SqlCommand SQLCommand = new SqlCommand(sql, SQLConnection))
                    using (SqlDataReader rdr = SQLCommand.ExecuteReader())
                    {
                        // Awaited once, after ExecuteReader has succeeded and before any row is
                        // read, so a failing query reaches the catch before this call runs. A
                        // failure partway through the loop leaves the rows synced so far as they
                        // are, since nothing is rolled back.
                        await App.Database.DeleteTodasCLIENTESAsync();
                        while (rdr.Read())
                        {
                            Cls_CLIENTES clase = new Cls_CLIENTES();
                            // `as string` turns DBNull into null instead of throwing.
                            clase.CODIGO = rdr["CODIGO"] as string;
                            clase.NOMBRE = rdr["NOMBRE"] as string;
                            clase.NOMBRE_COMERCIAL = rdr["NOMBRE_COMERCIAL"] as string;
                            clase.ID_PRECIO = rdr["ID_PRECIO"] as string;
                            clase.ID_VENDEDOR = rdr["ID_VENDEDOR"] as string;
                            clase.COORDENADASGPS = rdr["CoordenadasGPS"] as string;
                            // This is a direct unbox, so the column must come back as a non-null
                            // double. A NULL or any other type throws InvalidCastException, the
                            // loop stops at that row and the method returns false.
                            clase.DESCUENTO_FIJO = (decimal)(double)rdr["DESCUENTO_FIJO"];
                            // Unlike the discount, a NULL or non-double DIAS makes `as` yield
                            // null, and GetValueOrDefault turns that into 0.
                            clase.DIAS = (rdr["DIAS"] as double?).GetValueOrDefault();
                            clase.ID_FORMAOPAGO =  rdr["ID_FORMAPAGO"] as string;
                            clase.IDENTIFICACION = rdr["IDENTIFICACION"] as string;
                            clase.EMAIL = rdr["EMAIL"] as string;
                            clase.NOORDENCOMPRAACTUAL = rdr["NOORDENCOMPRAACTUAL"] as string;
                            // The bit columns follow the same pattern, so NULL becomes false.
                            clase.ACTIVO = (rdr["ACTIVO"] as bool?).GetValueOrDefault();
                            clase.REQUIERE_ORDEN_COMPRA = (rdr["REQUIERE_ORDEN_COMPRA"] as bool?).GetValueOrDefault();
                            clase.TRAMITA_EN_CAJA = (rdr["TRAMITA_EN_CAJA"] as bool?).GetValueOrDefault();

                            // Every client read here is flagged true before it is handed to the
                            // sync call.
                            clase.PUSHALSERVIDOR = true;
                            
                            {
                                // Inactive clients keep no credit days. For example, a client with
                                // ACTIVO false and DIAS 30 is passed on with DIAS 0.
                                if (clase.ACTIVO == false)
                                {
                                    clase.DIAS = 0;
                                }

                                // This is awaited inside the reader loop, so the connection and
                                // reader stay open while each sync call completes in turn.
                                await App.Database.SincronizaCLIENTESAsync(clase);
                            }
                        }
                    }
                    SQLConnection.Close();
                }
                return true;
            }
            catch
            {
                // The bare catch takes every exception type, and the caller sees only false, with
                // no detail.
                return false;
            }


        }

        /// <summary>
        /// Works like EscribeCLIENTESLite, but keeps only clients whose ID_VENDEDOR equals
        /// Var_ID_Ruta and maps several extra columns.
        /// </summary>
        public static async Task<bool> EscribeClientesPorRutaLite(Xamarin.Forms.Entry mensaje, string Var_ID_Ruta)
        {
            try
            {
                // The @Ruta filter is applied to ID_VENDEDOR, not to the ID_RUTA column, which is
                // selected but not mapped.
                string sql = "SELECT CTG_CLIENTES.ID_COMPANIA,CTG_CLIENTES.UCaraA,CTG_CLIENTES.UCaraB,CTG_CLIENTES.REQUIERE_ORDEN_COMPRA,CTG_CLIENTES.OcEspecial,CTG_CLIENTES.TRAMITA_EN_CAJA,CTG_CLIENTES.DiasVisita, CTG_CLIENTES.CODIGO, CTG_CLIENTES.NOMBRE, CTG_CLIENTES.CONTACTO, CTG_CLIENTES.IDENTIFICACION, CTG_CLIENTES.LIMITE_CREDITO, CTG_CLIENTES.DESCUENTO_FIJO, CTG_CLIENTES.EXONERADO, CTG_CLIENTES.ID_PRECIO, CTG_CLIENTES.ID_GRUPO, CTG_CLIENTES.ID_VENDEDOR, CTG_CLIENTES.OBSERVACIONES, CTG_CLIENTES.ACTIVO,CTG_CLIENTES.COMENTARIOCXC,CTG_CLIENTES.Permite_Anterior, CTG_CLIENTES.PROVINCIA, CTG_CLIENTES.CANTON, CTG_CLIENTES.DISTRITO, CTG_CLIENTES.ID_RUTA, CTG_CLIENTES.NOMBRE_COMERCIAL, CTG_CLIENTES.Barrio, CTG_CLIENTES.TipoIdentificacion, CTG_CLIENTES.email, CTG_CLIENTES.Telefono, CTG_CLIENTES.OtrasSenas, CTG_CLIENTES.CoordenadasGPS, CTG_CLIENTES.NoOrdenCompraActual, CTG_CLIENTES.ID_FORMAPAGO, CTG_CLIENTES.FConv,CTG_CLIENTES.FCorr,CTG_CLIENTES.TipoPiesCubicos,CTG_CLIENTES.Comodato, CTG_FORMAS_PAGO.NOMBRE AS FORMA_PAGO, CTG_FORMAS_PAGO.DIAS FROM CTG_CLIENTES INNER JOIN CTG_FORMAS_PAGO ON CTG_CLIENTES.ID_COMPANIA = CTG_FORMAS_PAGO.ID_COMPANIA AND CTG_CLIENTES.ID_FORMAPAGO = CTG_FORMAS_PAGO.CODIGO WHERE CTG_CLIENTES.ID_COMPANIA=1 AND CTG_CLIENTES.ELIMINAdO=0 and ID_VENDEDOR =@Ruta ";

                // Parametro is called separately here and for the reader's command below, so each
                // command gets its own parameter object.
                mensaje.Text = EJECUTAR(sql, Parametro("@Ruta", Var_ID_Ruta));

                using (SqlConnection SQLConnection = new SqlConnection(DB_SQL.cadenaConexion))
                {
                    SQLConnection.Open();
                    using (SqlCommand SQLCommand = new SqlCommand(sql, SQLConnection) { Parameters = { Parametro("@Ruta", Var_ID_Ruta) } })
                    using (SqlDataReader rdr = SQLCommand.ExecuteReader())
                    {
                        // This is the same delete call as in EscribeCLIENTESLite, at the same
                        // point, so it runs whatever Var_ID_Ruta is.
                        await App.Database.DeleteTodasCLIENTESAsync();
                        while (rdr.Read())
                        {
                            Cls_CLIENTES clase = new Cls_CLIENTES();
                            clase.CODIGO = rdr["CODIGO"] as string;
                            clase.NOMBRE = rdr["NOMBRE"] as string;
                            clase.NOMBRE_COMERCIAL = rdr["NOMBRE_COMERCIAL"] as string;
                            clase.ID_PRECIO = rdr["ID_PRECIO"] as string;
                            clase.ID_VENDEDOR = rdr["ID_VENDEDOR"] as string;
                            clase.COORDENADASGPS = rdr["CoordenadasGPS"] as string;
                            // The same strict unbox applies here: a NULL discount makes the method
                            // return false.
                            clase.DESCUENTO_FIJO = (decimal)(double)rdr["DESCUENTO_FIJO"];
                            clase.ID_FORMAOPAGO = rdr["ID_FORMAPAGO"] as string;
                            clase.DIAS = (rdr["DIAS"] as double?).GetValueOrDefault();
                            clase.IDENTIFICACION = rdr["IDENTIFICACION"] as string;
                            clase.EMAIL = rdr["EMAIL"] as string;
                            clase.NOORDENCOMPRAACTUAL = rdr["NOORDENCOMPRAACTUAL"] as string;
                            clase.ACTIVO = (rdr["ACTIVO"] as bool?).GetValueOrDefault();
                            clase.PermiteAnterior = (rdr["Permite_Anterior"] as bool?).GetValueOrDefault();
                            clase.REQUIERE_ORDEN_COMPRA = (rdr["REQUIERE_ORDEN_COMPRA"] as bool?).GetValueOrDefault();
                            clase.OcEspecial = (rdr["OcEspecial"] as bool?).GetValueOrDefault();

                            clase.OtrasSenas = rdr["OtrasSenas"] as string;
                            clase.ComentarioCXC = rdr["COMENTARIOCXC"] as string;
                            clase.Telefono = rdr["Telefono"] as string;
                            clase.DiasVisita = rdr["DiasVisita"] as string;

                            clase.TRAMITA_EN_CAJA = (rdr["TRAMITA_EN_CAJA"] as bool?).GetValueOrDefault();
                            // These are read as double, so NULL or a non-double value becomes 0.
                            clase.FCorr = (rdr["FCorr"] as double?).GetValueOrDefault();
                            clase.FConv = (rdr["FConv"] as double?).GetValueOrDefault();
                            clase.UCaraA = (rdr["UCaraA"] as double?).GetValueOrDefault();
                            clase.UCaraB = (rdr["UCaraB"] as double?).GetValueOrDefault();
                            // `as int?` only matches a boxed Int32. A smallint or bigint column
                            // would arrive as short or long, fail the test and become 0.
                            clase.TipoPiesCubicos = (rdr["TipoPiesCubicos"] as int?).GetValueOrDefault();
                            clase.Comodato = rdr["Comodato"] as string;
                            clase.PUSHALSERVIDOR = true;
                            


                            {
                                // As in the full client copy, inactive clients are stored with
                                // DIAS 0.
                                if (clase.ACTIVO == false)
                                {
                                    clase.DIAS = 0;
                                }

                                await App.Database.SincronizaCLIENTESAsync(clase);
                            }
                        }
                    }
                    SQLConnection.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }


        }
        /// <summary>
        /// Copies cylinder capacities. Unlike the client copies, both the execute helper and the
        /// connection string use the LordaTro variants.
        /// </summary>
        public static async Task<bool> EscribeCapacidadesLite(Xamarin.Forms.Entry mensaje)
        {
            try
            {
                string sql = "select * from LordaTro_CilindrosEquivalencias";

                mensaje.Text = DB_SQL.EJECUTAR_LORDATRO(sql);

                using (SqlConnection SQLConnection = new SqlConnection(DB_SQL.cadenaConexionLordaTro))
                {
                    SQLConnection.Open();
                    using (SqlCommand SQLCommand = new SqlCommand(sql, SQLConnection))
                    using (SqlDataReader rdr = SQLCommand.ExecuteReader())
                    {
                        await App.Database.DeleteTodasCapacidadAsync();
                        while (rdr.Read())
                        {
                            Cls_CAPACIDAD_CILINDROS clase = new Cls_CAPACIDAD_CILINDROS();
                            // Convert.ToInt32 accepts any numeric ID type, but a NULL ID throws
                            // InvalidCastException and the method returns false.
                            clase.Codigo = Convert.ToInt32(rdr["ID"]);
                            // The table's CODIGO column is stored in NOMBRE.
                            clase.NOMBRE = rdr["CODIGO"] as string;
                            // A NULL or non-double equivalence becomes 0.
                            clase.Equivalencia = (rdr["EquivalenciaLitros"] as double?).GetValueOrDefault();

                            await App.Database.SincronizaListaCapacidadesAsync(clase);

                        }
                    }
                    SQLConnection.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }


        }
        /// <summary>
        /// Copies only the LordaTro_Caracteristicas rows whose TIPO is 'TIPO_CILINDRO_REMESA',
        /// through the LordaTro connection.
        /// </summary>
        public static async Task<bool> Escribe_Tipos_remesas_Lite(Xamarin.Forms.Entry mensaje)
        {
            try
            {
                string sql = "SELECT * FROM  LordaTro_Caracteristicas where TIPO = 'TIPO_CILINDRO_REMESA'";

                mensaje.Text = DB_SQL.EJECUTAR_LORDATRO(sql);

                using (SqlConnection SQLConnection = new SqlConnection(DB_SQL.cadenaConexionLordaTro))
                {
                    SQLConnection.Open();
                    using (SqlCommand SQLCommand = new SqlCommand(sql, SQLConnection))
                    using (SqlDataReader rdr = SQLCommand.ExecuteReader())
                    {
                        await App.Database.DeleteTodasTiposRemesasAsync();
                        while (rdr.Read())
                        {
                            Cls_TIPO_CILINDRO_REMESA clase = new Cls_TIPO_CILINDRO_REMESA();
                            // CODIGO must convert to int. Numeric text such as "12" converts to
                            // 12, but non-numeric text throws FormatException and the method
                            // returns false.
                            clase.Codigo = Convert.ToInt32(rdr["CODIGO"]);
                            clase.NOMBRE = rdr["NOMBRE"] as string;

                            await App.Database.SincronizaListaTiposRemesasAsync(clase);

                        }
                    }
                    SQLConnection.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }


        }
        /// <summary>
        /// Copies Lordatro_ReasonCode rows into the local Cls_Lista_Gastos list through the
        /// LordaTro connection, following the same delete-then-sync order.
        /// </summary>
        public static async Task<bool> SincronizaReasonCodeEnLocalAsync(Xamarin.Forms.Entry mensaje)
        {
            try
            {
                string sql = "select * from Lordatro_ReasonCode ";
                mensaje.Text = DB_SQL.EJECUTAR_LORDATRO(sql);
                using (SqlConnection SQLConnection = new SqlConnection(DB_SQL.cadenaConexionLordaTro))
                {
                    SQLConnection.Open();
                    using (SqlCommand SQLCommand = new SqlCommand(sql, SQLConnection))
                    using (SqlDataReader rdr = SQLCommand.ExecuteReader())
                    {
                        // As in the other methods, this runs after the query succeeds and before
                        // the first row, so a failing query leaves the local list untouched.
                        await App.Database.DeleteTodasListaGastosAsync();
                        while (rdr.Read())
                        {
                            Cls_Lista_Gastos clase = new Cls_Lista_Gastos();
                            // ID goes to Codigo, Nombre to NombreGasto and Tipo to Auditoria. A
                            // NULL ID throws and ends the copy with false.
                            clase.Codigo = Convert.ToInt32(rdr["ID"]);
                            clase.NombreGasto = rdr["Nombre"] as string;
                            clase.Auditoria = rdr["Tipo"] as string;
                            await App.Database.SincronizaListaGastosAsync(clase);

                        }
                    }
                    SQLConnection.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }


        }

    }

}
