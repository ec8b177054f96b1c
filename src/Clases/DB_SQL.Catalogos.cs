/*
 * Refreshes local catalog tables on the device from the LordaTro SQL Server database. Each method
 * passes its SELECT to EJECUTAR_LORDATRO and puts the returned text into the given Entry. It then
 * opens its own connection, reads the rows with a SqlDataReader, empties the matching local table
 * through App.Database and inserts one mapped object per row. The local table is emptied only
 * after ExecuteReader returns, so a query that throws leaves the old local rows untouched, while a
 * row that fails to convert partway through leaves the table partly refilled. Each method returns
 * true when it finishes and lets exceptions propagate rather than returning false.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace LordaTro.Clases
{ 
    public static partial class DB_SQL
    {
        #region SINCRONIZACION

        /// <summary>
        /// Replaces the local expense-type list with every row of LordaTro_TIPOS_GASTOS.
        /// </summary>
        public async static Task<bool> EscribeGastosLite(Xamarin.Forms.Entry mensaje)
        {
            string Sql = "SELECT * FROM  LordaTro_TIPOS_GASTOS";
            // Only the return value of EJECUTAR_LORDATRO is used here, as the Entry's text; the
            // rows stored locally come from the reader opened below.
            mensaje.Text = EJECUTAR_LORDATRO(Sql);
            using (SqlConnection connection = new SqlConnection(cadenaConexionLordaTro))
            {
                // Open and ExecuteReader are synchronous, so the caller blocks on the database
                // round trip before reaching the first await.
                connection.Open();
                using (SqlCommand command = new SqlCommand(Sql, connection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // The clear happens after the query has returned, so an empty result set
                        // leaves the local expense list empty rather than unchanged.
                        await App.Database.DeleteTodasListaGastosAsync();
                        while (reader.Read())
                        {
                            // CODIGO goes through Convert.ToInt32, which throws on a NULL (DBNull)
                            // value, while NOMBRE and Auditoria use "as string", so a NULL in
                            // those columns becomes null instead of failing.
                            Cls_Lista_Gastos gasto = new Cls_Lista_Gastos
                            {
                                Codigo = Convert.ToInt32(reader["CODIGO"]),
                                NombreGasto = reader["NOMBRE"] as string,
                                Auditoria = reader["Auditoria"] as string
                            };
                            // Each row is awaited before the next Read, so inserts happen one at a
                            // time in reader order.
                            await App.Database.SincronizaListaGastosAsync(gasto);
                        }
                    }
                }
                connection.Close();
                return true;
            }
        }
        /// <summary>
        /// Replaces the local bank list with every row of LordaTro_Bancos, using the same
        /// clear-then-insert sequence as the expense list.
        /// </summary>
        public async static Task<bool> EscribeBancosLite(Xamarin.Forms.Entry mensaje)
        {
            string Sql = "SELECT * FROM  LordaTro_Bancos";
            mensaje.Text = EJECUTAR_LORDATRO(Sql);
            using (SqlConnection connection = new SqlConnection(cadenaConexionLordaTro))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand(Sql, connection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Emptied only once the remote query has succeeded; zero rows leave the
                        // local bank list empty.
                        await App.Database.DeleteTodasBancosAsync();
                        while (reader.Read())
                        {
                            Cls_lista_Bancos banco = new Cls_lista_Bancos
                            {
                                Codigo = Convert.ToInt32(reader["CODIGO"]),
                                NombreBanco = reader["NOMBRE"] as string,
                                Auditoria = reader["Auditoria"] as string
                            };
                            // A NULL CODIGO stops the loop here with the banks read so far already
                            // stored.
                            await App.Database.SincronizaListaBancosAsync(banco);
                        }
                    }
                }
                connection.Close();
                return true;
            }
        }
        /// <summary>
        /// Replaces the local list of no-purchase reasons with every row of
        /// LordaTro_MOTIVOS_NOCOMPRA.
        /// </summary>
        public async static Task<bool> EscribeMotivoNOCompraLite(Xamarin.Forms.Entry mensaje)
        {
            string Sql = "SELECT * FROM  LordaTro_MOTIVOS_NOCOMPRA";
            mensaje.Text = EJECUTAR_LORDATRO(Sql);
            using (SqlConnection connection = new SqlConnection(cadenaConexionLordaTro))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand(Sql, connection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Same ordering rule as the other catalogs: cleared after the reader
                        // opens, refilled row by row.
                        await App.Database.DeleteTodasListaMotivosNOcompraAsync();
                        while (reader.Read())
                        {
                            Cls_MOTIVOS_NOCOMPRA motivo = new Cls_MOTIVOS_NOCOMPRA
                            {
                                Codigo = Convert.ToInt32(reader["CODIGO"]),
                                Nombre = reader["NOMBRE"] as string,
                                Auditoria = reader["Auditoria"] as string
                            };
                            await App.Database.SincronizaListaMotivoNOCompraAsync(motivo);
                        }
                    }
                }
                connection.Close();
                return true;
            }
        }
        /// <summary>
        /// Downloads the tanks whose client belongs to the given route and stores them as the whole
        /// local tank table.
        /// </summary>
        public async static Task<bool> EscribetanquesLite(Xamarin.Forms.Entry mensaje, string Var_ID_Ruta)
        {
            // The subquery reads CTG_CLIENTES in the IntGrado database and keeps client codes with
            // ID_COMPANIA = 1 and ID_VENDEDOR equal to the route, so only tanks of those clients
            // are returned.
            string Sql = "SELECT * FROM  LordaTro_Tanques WHERE IDCLIENTE IN(SELECT CODIGO FROM IntGrado.dbo.CTG_CLIENTES WHERE ID_COMPANIA=1 AND ID_VENDEDOR =@Ruta)  ";

            // The route value is bound as a parameter both here and on the command below rather
            // than concatenated into the text.
            mensaje.Text = EJECUTAR_LORDATRO(Sql, Parametro("@Ruta", Var_ID_Ruta));
            using (SqlConnection connection = new SqlConnection(cadenaConexionLordaTro))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand(Sql, connection))
                {
                    // A new parameter object is built for this command instead of reusing the one
                    // passed to EJECUTAR_LORDATRO above.
                    command.Parameters.Add(Parametro("@Ruta", Var_ID_Ruta));
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Removes every local tank, not only those of this route, so tanks of
                        // other routes downloaded earlier are lost.
                        await App.Database.DeleteTodasTanquesAsync();
                        while (reader.Read())
                        {
                            // idNube and CapacidadLitros are converted with Convert.ToInt32 and
                            // throw on NULL; NombreComercial is filled from the column
                            // NombreNegocio; PROCESADO is set to true on every downloaded tank.
                            Cls_Registra_Tanque tanque = new Cls_Registra_Tanque
                            {
                                IdNube = Convert.ToInt32(reader["idNube"]),
                                IdCliente = reader["IdCliente"] as string,
                                NombreCliente = reader["NombreCliente"] as string,
                                NumeroContrato = reader["NumeroContrato"] as string,
                                MarcaTanque = reader["MarcaTanque"] as string,
                                Posicion = reader["Posicion"] as string,
                                SerieTanque = reader["SerieTanque"] as string,
                                CapacidadLitros = Convert.ToInt32(reader["CapacidadLitros"]),
                                Fabricante = reader["Fabricante"] as string,
                                ContratoActivo = reader["ContratoActivo"] as string,
                                EstadoTanque = reader["EstadoTanque"] as string,
                                Provincia = reader["Provincia"] as string,
                                GPS = reader["GPS"] as string,
                                Ruta = reader["Ruta"] as string,
                                IdIntgrado = reader["IdIntgrado"] as string,
                                IdDispositivo = reader["IdDispositivo"] as string,
                                NombreComercial = reader["NombreNegocio"] as string,
                                PROCESADO = true
                            };
                            // Tanks are stored one by one in reader order, each awaited before the
                            // next row is read.
                            await App.Database.SincronizaListaTanquesAsync(tanque);
                        }
                    }
                }
                connection.Close();
                return true;
            }
        }
        /// <summary>
        /// Fetches tanks by serial number and makes them the entire local tank table: if the serial
        /// matches no row, the local table ends up empty.
        /// </summary>
        public async static Task<bool> EscribetanqueSerie(Xamarin.Forms.Entry mensaje, string SerieTanque)
        {
            // Matches SerieTanque exactly through the @Serie parameter; there is no route or
            // company filter here.
            string Sql = "SELECT * FROM  LordaTro_Tanques WHERE  SerieTanque =@Serie  ";
            mensaje.Text = EJECUTAR_LORDATRO(Sql, Parametro("@Serie", SerieTanque));
            using (SqlConnection connection = new SqlConnection(cadenaConexionLordaTro))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand(Sql, connection))
                {
                    command.Parameters.Add(Parametro("@Serie", SerieTanque));
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Clears the whole local tank table, including tanks loaded earlier by
                        // route through EscribetanquesLite.
                        await App.Database.DeleteTodasTanquesAsync();
                        while (reader.Read())
                        {
                            // Mapping identical to the route download, so the same NULL rules
                            // apply to idNube and CapacidadLitros.
                            Cls_Registra_Tanque tanque = new Cls_Registra_Tanque
                            {
                                IdNube = Convert.ToInt32(reader["idNube"]),
                                IdCliente = reader["IdCliente"] as string,
                                NombreCliente = reader["NombreCliente"] as string,
                                NumeroContrato = reader["NumeroContrato"] as string,
                                MarcaTanque = reader["MarcaTanque"] as string,
                                Posicion = reader["Posicion"] as string,
                                SerieTanque = reader["SerieTanque"] as string,
                                CapacidadLitros = Convert.ToInt32(reader["CapacidadLitros"]),
                                Fabricante = reader["Fabricante"] as string,
                                ContratoActivo = reader["ContratoActivo"] as string,
                                EstadoTanque = reader["EstadoTanque"] as string,
                                Provincia = reader["Provincia"] as string,
                                GPS = reader["GPS"] as string,
                                Ruta = reader["Ruta"] as string,
                                IdIntgrado = reader["IdIntgrado"] as string,
                                IdDispositivo = reader["IdDispositivo"] as string,
                                NombreComercial = reader["NombreNegocio"] as string,
                                PROCESADO = true
                            };
                            await App.Database.SincronizaListaTanquesAsync(tanque);
                        }
                    }
                }
                connection.Close();
                return true;
            }
        }
        #endregion
    }  
}
