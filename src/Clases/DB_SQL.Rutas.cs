/*
 * Copies route, helper, distribution-centre, price and vehicle reference data from SQL Server,
 * through the shared cadenaConexion, into the app's local store behind App.Database. Each method
 * runs one fixed query, maps every row into a model and awaits one App.Database call per row;
 * several queries hard-code company 1. The SINCRONIZA_ methods first put the string returned by
 * EJECUTARLLENASQLITE for the query into the given Entry, then clear their local table once the
 * reader is open and refill it. A failed connection or query therefore leaves the old local rows
 * in place, and errors surface as exceptions rather than as a false result.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LordaTro.Clases
{
    public static partial class DB_SQL

    {
        /// <summary>
        /// Returns the routes linked to a user and also saves each one locally, without clearing
        /// the local route table first, so repeated calls depend on how SaveRUTASAsync treats an
        /// existing route.
        /// </summary>
        public static async Task<List<Cls_RUTAS>> BuscarRutasAsync(string Var_ID_USUARIO)
        {
            string CONSULTAR;
            List<Cls_RUTAS> LISTA = new List<Cls_RUTAS>();

            // Columns are read by position below, so this SELECT order is fixed: 0 route code, 1
            // route name, 2 centre code, 3 centre name, 4 billing type. The subquery keeps only
            // company 1 routes assigned to @ID_USUARIO.
            CONSULTAR = "SELECT  CTG_VENDEDORES.CODIGO AS RUTA, CTG_VENDEDORES.NOMBRE AS NOMBRE_RUTA, CTG_VENDEDORES.ID_DIVISION AS CEDI, CTG_DIVISIONES.NOMBRE AS NOMBRE_CEDI, CTG_VENDEDORES.TIPO_FA_TOMZAAPP FROM            CTG_VENDEDORES INNER JOIN CTG_DIVISIONES ON CTG_VENDEDORES.ID_COMPANIA = CTG_DIVISIONES.ID_COMPANIA AND CTG_VENDEDORES.ID_DIVISION = CTG_DIVISIONES.CODIGO WHERE(CTG_VENDEDORES.CODIGO IN (SELECT        ID_VENDEDOR  FROM            PrivetixApp_USUARIOS_RUTAS WHERE(CTG_VENDEDORES.ID_COMPANIA = 1) AND (ID_USUARIO = @ID_USUARIO))) ";
            
            using (SqlConnection connection = new SqlConnection(cadenaConexion))
            {

                using (SqlCommand command = new SqlCommand(CONSULTAR, connection))
                {
                    // A null user ID is sent as an empty string so the parameter always carries a
                    // value.
                    command.Parameters.AddWithValue("@ID_USUARIO", Var_ID_USUARIO ?? string.Empty);

                    connection.Open();

                    // Open and ExecuteReader run synchronously on the caller's thread; only the
                    // local-store calls are awaited.
                    using (SqlDataReader reader = command.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            // TIPO_FA_TOMZAAPP has no COALESCE in this query, so a NULL in that
                            // column makes GetInt32 throw and stops the loop with earlier rows
                            // already saved.
                            Cls_RUTAS nuevo = new Cls_RUTAS()
                            {
                                CODIGORUTA = reader.GetString(0),
                                NOMBRERUTA = reader.GetString(1),
                                CODIGOCEDI = reader.GetString(2),
                                NOMBRECEDI = reader.GetString(3),
                                tipo_fact = reader.GetInt32(4)

                            };
                            await App.Database.SaveRUTASAsync(nuevo);
                            LISTA.Add(nuevo);

                        }

                    }

                }



                // The enclosing using also closes the connection when it disposes it.
                connection.Close();

            }
            return LISTA;
        }
        /// <summary>
        /// Replaces the local helper list with the users tied to route VarRuta. The Entry is
        /// written before any database work, so it changes even if the query later fails.
        /// </summary>
        public static async Task<Boolean> SINCRONIZA_AUXILIARES(string VarRuta,Entry mensaje)

        {
            string CONSULTAR;


            // Keeps only users that are not deleted (ELIMINADO = 0) and have role 20, joined to
            // the route through both user code and company.
            CONSULTAR = " SELECT PrivetixApp_USUARIOS_RUTAS.ID_COMPANIA, CTG_VENDEDORES.CODIGO, CTG_VENDEDORES.NOMBRE, SEG_USUARIOS.NOMBRE AS Nombre_Usuario, SEG_USUARIOS.CODIGO AS ID_Usuario, SEG_USUARIOS.ID_ROL, SEG_USUARIOS.ELIMINADO, SEG_USUARIOS.CEDULA  FROM  CTG_VENDEDORES INNER JOIN PrivetixApp_USUARIOS_RUTAS ON CTG_VENDEDORES.CODIGO = PrivetixApp_USUARIOS_RUTAS.ID_VENDEDOR AND CTG_VENDEDORES.ID_COMPANIA = PrivetixApp_USUARIOS_RUTAS.ID_COMPANIA INNER JOIN SEG_USUARIOS ON PrivetixApp_USUARIOS_RUTAS.ID_USUARIO = SEG_USUARIOS.CODIGO AND PrivetixApp_USUARIOS_RUTAS.ID_COMPANIA = SEG_USUARIOS.ID_COMPANIA where CTG_VENDEDORES.CODIGO = @RUTA and SEG_USUARIOS.ELIMINADO = 0 and SEG_USUARIOS.ID_ROL = 20";

            mensaje.Text = EJECUTARLLENASQLITE(CONSULTAR);

            using (SqlConnection connection = new SqlConnection(cadenaConexion))
            {

                using (SqlCommand command = new SqlCommand(CONSULTAR, connection))
                {
                    command.Parameters.AddWithValue("@RUTA", VarRuta ?? string.Empty);

                    connection.Open();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Clearing happens only after the server has returned a reader, so an
                        // unreachable server keeps the previous helpers.
                        await App.Database.DeleteTodasAyudantesAsync();
                        while (reader.Read())
                        {
                            // The as string casts turn a NULL column into null instead of
                            // throwing. The indexer finds the CEDULA column through its
                            // case-insensitive lookup.
                            Cls_AYUDANTES nuevo = new Cls_AYUDANTES()
                            {
                                IDUSUARIOINTEGRADO = reader["ID_Usuario"] as string,
                                Nombre = reader["Nombre_Usuario"] as string,
                                Cedula = reader["Cedula"] as string



                            };
                            await App.Database.SincronizaAyudantesAsync(nuevo);

                        }

                    }

                }



                connection.Close();

            }

            // True only means the loop ended; an exception is the only failure signal.
            return true;
        }
        /// <summary>
        /// Rebuilds the local route table for a user, using the same filter as BuscarRutasAsync
        /// plus the LORDATRO_COMPANIA column.
        /// </summary>
        public static async Task<Boolean> SINCRONIZA_RUTAS(string Var_ID_USUARIO, Entry mensaje)

        {

            string CONSULTAR;

            // COALESCE turns a NULL billing type into 0, so the (int) cast below does not meet
            // DBNull.
            CONSULTAR = "SELECT  CTG_VENDEDORES.CODIGO AS RUTA,LORDATRO_COMPANIA, CTG_VENDEDORES.NOMBRE AS NOMBRE_RUTA, CTG_VENDEDORES.ID_DIVISION AS CEDI, CTG_DIVISIONES.NOMBRE AS NOMBRE_CEDI, COALESCE(CTG_VENDEDORES.TIPO_FA_TOMZAAPP,0) as TIPO_FA_TOMZAAPP FROM            CTG_VENDEDORES INNER JOIN CTG_DIVISIONES ON CTG_VENDEDORES.ID_COMPANIA = CTG_DIVISIONES.ID_COMPANIA AND CTG_VENDEDORES.ID_DIVISION = CTG_DIVISIONES.CODIGO WHERE(CTG_VENDEDORES.CODIGO IN (SELECT        ID_VENDEDOR  FROM            PrivetixApp_USUARIOS_RUTAS WHERE(CTG_VENDEDORES.ID_COMPANIA = 1) AND (ID_USUARIO = @ID_USUARIO))) ";
            
            mensaje.Text = EJECUTARLLENASQLITE(CONSULTAR);

            using (SqlConnection connection = new SqlConnection(cadenaConexion))
            {

                using (SqlCommand command = new SqlCommand(CONSULTAR, connection))
                {
                    command.Parameters.AddWithValue("@ID_USUARIO", Var_ID_USUARIO ?? string.Empty);

                    connection.Open();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // After this delete, a row that fails to cast leaves the table holding
                        // only the routes read before it.
                        await App.Database.DeleteTodasRUTASAsync();
                        while (reader.Read())
                        {
                            // A NULL, or a value whose boxed type is not int, gives null from as
                            // int? and is stored as 0. The direct string casts throw on NULL.
                            Cls_RUTAS nuevo = new Cls_RUTAS()
                            {
                                CODIGORUTA = (string)reader["RUTA"],
                                NOMBRERUTA = (string)reader["NOMBRE_RUTA"],
                                CODIGOCEDI = (string)reader["CEDI"],
                                NOMBRECEDI = (string)reader["NOMBRE_CEDI"],
                                tipo_fact= (int)reader["TIPO_FA_TOMZAAPP"],
                                LORDATRO_COMPANIA =(reader["LORDATRO_COMPANIA"] as int?)?? 0

                            };
                            await App.Database.SincronizaRUTASAsync(nuevo);

                        }

                    }

                }



                connection.Close();

            }



            return true;

        }

        /// <summary>
        /// Rebuilds the local distribution-centre table from the divisions of company 1 that are
        /// not deleted.
        /// </summary>
        public static async Task<Boolean> SINCRONIZA_CEDI(Entry mensaje)

        {
            string CONSULTAR;

            // SELECT * gives no column order of its own; the ordinals read below follow the
            // table's column order, so adding or moving a column there shifts the values.
            CONSULTAR = "SELECT * FROM  CTG_DIVISIONES where ID_COMPANIA=1  and ELIMINADO =0;";
            
            mensaje.Text = EJECUTARLLENASQLITE(CONSULTAR);

            using (SqlConnection connection = new SqlConnection(cadenaConexion))
            {

                using (SqlCommand command = new SqlCommand(CONSULTAR, connection))
                {

                    connection.Open();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // The same clear-then-refill pattern as the other sync methods. Ordinal 0
                        // is skipped and ordinals 1 and 2 become CODIGO and NOMBRE.
                        await App.Database.DeleteTodasCEDISAsync();
                        while (reader.Read())
                        {
                            Cls_CEDIS nuevo = new Cls_CEDIS()
                            {
                                CODIGO = reader.GetString(1),
                                NOMBRE = reader.GetString(2)


                            };
                            await App.Database.SincronizaCEDISAsync(nuevo);

                        }

                    }

                }



                connection.Close();

            }

            return true;
        }

        /// <summary>
        /// Rebuilds the local price table for a fixed set of article codes in company 1, sorted by
        /// price list and then by article.
        /// </summary>
        public static async Task<Boolean> SINCRONIZA_PRECIOS(Entry mensaje)
        {
            string CONSULTAR;

            // COALESCE maps missing amounts to 0. Only articles named in the IN list are synced,
            // so a new article needs its code added here.
            CONSULTAR = "SELECT CTG_ARTICULOS_PRECIOS.ID_ARTICULO, COALESCE (CTG_ARTICULOS_PRECIOS.MONTO, 0) AS MONTO, COALESCE (CTG_ARTICULOS_PRECIOS.MontoViejo, 0) AS MONTO_VIEJO, CTG_ARTICULOS_PRECIOS.ID_PRECIO, CTG_PRECIOS.NOMBRE AS TIPO_PRECIO, CTG_ARTICULOS.NOMBRE AS NOMBRE_ARTICULO FROM CTG_ARTICULOS_PRECIOS INNER JOIN CTG_PRECIOS ON CTG_ARTICULOS_PRECIOS.ID_COMPANIA = CTG_PRECIOS.ID_COMPANIA AND CTG_ARTICULOS_PRECIOS.ID_PRECIO = CTG_PRECIOS.CODIGO INNER JOIN CTG_ARTICULOS ON CTG_ARTICULOS_PRECIOS.ID_COMPANIA = CTG_ARTICULOS.ID_COMPANIA AND CTG_ARTICULOS_PRECIOS.ID_ARTICULO = CTG_ARTICULOS.CODIGO WHERE (CTG_ARTICULOS_PRECIOS.ID_COMPANIA = 1) AND (CTG_ARTICULOS_PRECIOS.ID_ARTICULO IN ('10libRos', '20libPre', '25libPre', '25libRos', '30libPre', '35libPre', '40libPre', '45libPre', '50libPre', '60libRos', '100libRo', 'Ldegas', 'Kdegas','25LibPrez','25LibRosz','100LibRoz','25InsRosz','CobroRosz','35LibPrez','45LibPrez')) ORDER BY CTG_ARTICULOS_PRECIOS.ID_PRECIO, CTG_ARTICULOS_PRECIOS.ID_ARTICULO";
            
            mensaje.Text = EJECUTARLLENASQLITE(CONSULTAR);
            using (SqlConnection connection = new SqlConnection(cadenaConexion))
            {

                using (SqlCommand command = new SqlCommand(CONSULTAR, connection))
                {

                    connection.Open();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Local prices are cleared only once the query has produced a reader.
                        await App.Database.DeleteTodasPRECIOAsync();
                        while (reader.Read())
                        {
                            // The (double) unboxing needs MONTO and MONTO_VIEJO to come back as
                            // SQL float; any other numeric type would throw InvalidCastException.
                            Cls_PRECIO_PRODUCTOS nuevo = new Cls_PRECIO_PRODUCTOS()
                            {
                                ID_ARTICULO = (string)reader["ID_ARTICULO"],
                                MONTO = (double)reader["MONTO"],
                                MONTO_VIEJO = (double)reader["MONTO_VIEJO"],
                                ID_PRECIO = (string)reader["ID_PRECIO"],
                                TIPO_PRECIO = (string)reader["TIPO_PRECIO"],
                                NOMBRE_ARTICULO = (string)reader["NOMBRE_ARTICULO"]

                            };
                            await App.Database.SincronizaPRECIOAsync(nuevo);

                        }

                    }

                }



                connection.Close();

            }

            return true;
        }

        /// <summary>
        /// Rebuilds the local vehicle table with the vehicles of type 1 that are not deleted and
        /// are assigned to RESPONSABLE. A null RESPONSABLE is sent as an empty string.
        /// </summary>
        public static async Task<Boolean> SINCRONIZA_FLOTA(string RESPONSABLE, Entry mensaje)
        {
            string CONSULTAR;

            CONSULTAR = "SELECT ID_VEHICULOS, CODIGO, DESCRIPCION AS VEHICULO, RESPONSABLE, ELIMINADO, TIPO_VEHICULO FROM  PrivetixApp_VEHICULOS WHERE(ELIMINADO = 0) AND (RESPONSABLE = @RESPONSABLE ) and TIPO_VEHICULO = 1  ";
           
            mensaje.Text = EJECUTARLLENASQLITE(CONSULTAR);

            using (SqlConnection connection = new SqlConnection(cadenaConexion))
            {

                using (SqlCommand command = new SqlCommand(CONSULTAR, connection))
                {
                    command.Parameters.AddWithValue("@RESPONSABLE", RESPONSABLE ?? string.Empty);

                    connection.Open();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        await App.Database.DeleteTodasFLOTASAsync();
                        while (reader.Read())
                        {
                            // Positional mapping: ID_VEHICULOS goes into CODIGO, the vehicle
                            // CODIGO into NUMERO_UNIDAD, DESCRIPCION (aliased VEHICULO) into
                            // PLACA, and RESPONSABLE into RESPONSABLE.
                            Cls_FLOTA nuevo = new Cls_FLOTA()
                            {
                                CODIGO = reader.GetInt32(0),
                                NUMERO_UNIDAD = reader.GetString(1),
                                PLACA = reader.GetString(2),
                                RESPONSABLE = reader.GetString(3),


                            };
                            await App.Database.SincronizaFLOTASAsync(nuevo);

                        }

                        // Closing here comes before the using disposes the reader, so the reader
                        // is finished before the command and connection are released.
                        reader.Close();

                    }

                    command.Dispose();
                    command.Cancel();
                }



                connection.Close();

            }
            // Reached only when every row has been stored; an exception on any row skips it.
            return true;
        }
        }
}
