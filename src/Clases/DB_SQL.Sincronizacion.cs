/*
 * Copies reference data from SQL Server into the app's local store and pushes pending attachments
 * from the local store back to the server. Each sync method runs a SELECT, clears the matching
 * local table once the reader is open, then saves one local record per row while the reader stays
 * open. The fleet, supplier and fuel-type methods read through cadenaConexionLordaTro, while users
 * and clients come from cadenaConexion. Each method opens and closes its own connection, so no
 * connection state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using LordaTro.Clases;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LordaTro.Clases
{
    public static partial class DB_SQL
    {
        /// <summary>
        /// Replaces the local fleet table with the server rows whose RESPONSABLE matches the
        /// argument. The text returned by EJECUTAR_LORDATRO for the same query is shown in the
        /// mensaje entry before the reader runs.
        /// </summary>
        public static async Task<bool> SINCRONIZAFLOTASAsync(string RESPONSABLE, Entry mensaje)
        {
            string cmdText = "select * from LordaTro_FLOTA where RESPONSABLE = @RESPONSABLE";

            #region Ejecutamos consulta para obtener la lista de LordaTro_FLOTA de LordaTro

            mensaje.Text = DB_SQL.EJECUTAR_LORDATRO(cmdText, Parametro("@RESPONSABLE", RESPONSABLE));

            using (SqlConnection con = new SqlConnection(DB_SQL.cadenaConexionLordaTro))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(cmdText, con))
                {
                    cmd.Parameters.Add(Parametro("@RESPONSABLE", RESPONSABLE));
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        // Clearing happens only after ExecuteReader succeeds, so a failing query
                        // leaves the old local fleet intact. A row that fails to convert partway
                        // through leaves the table holding only the rows already saved.
                        await App.Database.DeleteTodasFLOTASAsync();
                        while (reader.Read())
                        {
                            // Each `as T? ?? 0` turns DBNull into 0. It also gives 0 when the
                            // column's CLR type differs from the target. For example, an int
                            // stored in ID_COMPANIA is not a float, so the cast yields null and
                            // ID_COMPANIA becomes 0.
                            Cls_FLOTA flota = new Cls_FLOTA()
                            {
                                ID_COMPANIA = reader["ID_COMPANIA"] as float? ?? 0,
                                CODIGO = reader["CODIGO"] as int? ?? 0,
                                NUMERO_UNIDAD = reader["NUMERO_UNIDAD"] as string,
                                RESPONSABLE = reader["RESPONSABLE"] as string,
                                PLACA = reader["PLACA"] as string,
                                ID_TIPO = reader["ID_TIPO"] as int? ?? 0,
                                ANO = reader["ANO"] as string,
                                MODELO = reader["MODELO"] as string,
                                FECHA_COMPRA = reader["FECHA_COMPRA"] as string,
                                ID_RUTA = reader["ID_RUTA"] as string,
                                CAPACIDAD = reader["CAPACIDAD"] as string,
                                ID_UNIDAD = reader["ID_UNIDAD"] as int? ?? 0,
                                MARCA = reader["MARCA"] as string,
                            };

                            await App.Database.SincronizaFLOTASAsync(flota);
                        }
                    }
                }
                con.Close();
            }

            return true;
            #endregion
        }
        /// <summary>
        /// Rebuilds the local supplier list from the characteristics rows whose TIPO is
        /// TIPO_PROVEEDORES. The method returns true after the loop ends.
        /// </summary>
        public static async Task<bool> SINCRONIZAPROVEEDORESAsync(Entry mensaje)
        {
            string cmdText = "SELECT * FROM  LordaTro_Caracteristicas where TIPO = 'TIPO_PROVEEDORES'";

            #region Ejecutamos consulta para obtener la lista de proveedores de LordaTro

            mensaje.Text = DB_SQL.EJECUTAR_LORDATRO(cmdText);

            using (SqlConnection con = new SqlConnection(DB_SQL.cadenaConexionLordaTro))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(cmdText, con))
                {
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        await App.Database.Delete_Proveedores();
                        while (reader.Read())
                        {
                            Cls_Proveedores clase = new Cls_Proveedores()
                            {
                                Codigo = Convert.ToInt32(reader["CODIGO"]),
                                NOMBRE = reader["NOMBRE"] as string,
                            };

                            await App.Database.SincronizaListaProveedoresAsync(clase);
                        }
                    }
                }
                con.Close();
            }

            return true;
            #endregion
        }
        /// <summary>
        /// Same flow as the supplier sync over the same characteristics table, filtered on
        /// TIPO_COMBUSTIBLE and stored through the fuel-type local methods.
        /// </summary>
        public static async Task<bool> SINCRONIZATIPOCOMBUSTIBLEAsync(Entry mensaje)
        {
            string cmdText = "SELECT * FROM  LordaTro_Caracteristicas where TIPO = 'TIPO_COMBUSTIBLE'";

            #region Ejecutamos consulta para obtener la lista de tipos de combustible de LordaTro

            mensaje.Text = DB_SQL.EJECUTAR_LORDATRO(cmdText);

            using (SqlConnection con = new SqlConnection(DB_SQL.cadenaConexionLordaTro))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(cmdText, con))
                {
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        await App.Database.Delete_Tipo_Combustible();
                        while (reader.Read())
                        {
                            Cls_Tipo_Combustible clase = new Cls_Tipo_Combustible()
                            {
                                Codigo = Convert.ToInt32(reader["CODIGO"]),
                                NOMBRE = reader["NOMBRE"] as string,
                            };

                            await App.Database.SincronizaListaCombustibleAsync(clase);
                        }
                    }
                }
                con.Close();
            }

            return true;
            #endregion
        }
        /// <summary>
        /// Returns false without touching mensaje or the local users when the device lacks internet
        /// access. Otherwise it replaces the local user table with the non-deleted users of company
        /// 1 that have a CEDULA.
        /// </summary>
        public static async Task<bool> SINCRONIZAUSUARIOSAsync(Entry mensaje)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                string cmdText = "select * from SEG_USUARIOS where CEDULA is not null and ID_COMPANIA=1  and ELIMINADO =0;";

                mensaje.Text = DB_SQL.EJECUTAR(cmdText);

                using (SqlConnection con = new SqlConnection(DB_SQL.cadenaConexion))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand(cmdText, con))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            await App.Database.DeleteTodasUSUARIOSAsync();
                            while (reader.Read())
                            {
                                // Direct string casts throw InvalidCastException on a DBNull
                                // value. A user row with a null NOMBRE, PASSWORD or CORREO
                                // therefore stops the sync with the local table only partly
                                // refilled. CEDULA cannot be null here because the query filters
                                // it.
                                Cls_USUARIOS usuario = new Cls_USUARIOS()
                                {
                                    CODIGO = (string)reader["CODIGO"],
                                    NOMBRE = (string)reader["NOMBRE"],
                                    PASSWORD = (string)reader["PASSWORD"],
                                    CORREO = (string)reader["CORREO"],
                                    CEDULA = (string)reader["CEDULA"],
                                };
                                await App.Database.SincronizaUSUARIOSAsync(usuario);

                            }
                        }
                    }
                    con.Close();
                }

                return true;

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Procedimiento que envia anexos sin enviar
        /// </summary>
        public static async Task<bool> EnviaAnexosNoEnviados()
        {
            // Without internet the method returns false and leaves every pending attachment
            // unprocessed for a later call.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }
            else
            {
                List<Cls_Archivos_Adjuntos> lista = await App.Database.GetAdjuntoSinProcesarAsync();
                // A null list from the local store is treated like an empty one, and the method
                // still returns true.
                if (lista != null)
                {
                    foreach (var item in lista)
                    {
                        string cmdText = "INSERT INTO LordaTro_Archivos_Adjuntos (NombreArchivo,Tipo, Imagen, CodigoNube) VALUES(@NombreArchivo,@Tipo,@Imagen,@CodigoNube);SELECT SCOPE_IDENTITY();";
                        // Each attachment gets its own connection and command. An exception on one
                        // item stops the loop, but items already marked processed stay marked.
                        using (SqlConnection con = new SqlConnection(DB_SQL.cadenaConexionLordaTro))
                        {
                            con.Open();
                            using (SqlCommand cmd = new SqlCommand(cmdText, con))
                            {
                                // The image bytes go in as SqlDbType.Image. The file name and type
                                // are declared as NVarChar(100), so SqlClient truncates longer
                                // values to fit that size.
                                cmd.Parameters.Add("@Imagen", SqlDbType.Image).Value = item.Imagen;
                                cmd.Parameters.Add("@NombreArchivo", SqlDbType.NVarChar, 100).Value = item.FileName;
                                cmd.Parameters.Add("@Tipo", SqlDbType.NVarChar, 100).Value = item.Tipo;
                                cmd.Parameters.Add("@CodigoNube", SqlDbType.Int).Value = item.CodigoNube;
                                cmd.CommandType = CommandType.Text;
                                // ExecuteNonQuery returns the count of rows affected, so the
                                // identity value selected after the insert is not read here. A
                                // successful single-row insert returns 1, which is not -1, so the
                                // attachment is marked processed by its local ID.
                                if (cmd.ExecuteNonQuery() != -1)
                                {
                                    await App.Database.PoneProcesadoAdjuntolAsync(item.ID);
                                }
                            }
                            con.Close();
                        }
                    }
                }
                return true;
            }


        }
        /// <summary>
        /// Reads the non-deleted clients of company 1 from the server and saves each one locally.
        /// It also returns them in a list in server row order. Unlike the other syncs, it checks no
        /// connectivity and never clears the local client table first.
        /// </summary>
        public static async Task<List<Cls_CLIENTES>> SINCRONIZACLIENTESAsync()
        {
            List<Cls_CLIENTES> lista = new List<Cls_CLIENTES>();
            string cmdText = "SELECT * FROM  CTG_CLIENTES where ID_COMPANIA=1  and ELIMINADO =0";

            using (SqlConnection con = new SqlConnection(DB_SQL.cadenaConexion))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(cmdText, con))
                {
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Cls_CLIENTES cliente = new Cls_CLIENTES()
                            {
                                CODIGO = (string)reader["CODIGO"],
                                NOMBRE = (string)reader["NOMBRE"],
                                NOMBRE_COMERCIAL = (string)reader["NOMBRE_COMERCIAL"],
                                ID_PRECIO = (string)reader["ID_PRECIO"],
                                DESCUENTO_FIJO = reader["DESCUENTO_FIJO"] as int? ?? 0,
                            };
                            await App.Database.SaveCLIENTESAsync(cliente);
                            // A client is added to the returned list only after its local save
                            // completes. If a save or a later cast throws, the exception
                            // propagates and no list is returned.
                            lista.Add(cliente);

                        }
                    }
                }
                con.Close();
            }
            return lista;
        }
    }
}
