/*
 * Moves data between SQL Server, through SqlClient, and App.Database, as static members of the
 * partial DB_SQL class. Plain readers open a connection, run one query, map each row to a model
 * object and return the list, while plain writers bind typed parameters and call ExecuteNonQuery.
 * The Escribe…Lite methods read server rows, close the connection, then hand each row to an
 * App.Database method and report status in an Entry's Text. The Escribe…_SQL methods go the other
 * way: when online, they take records from App.Database, insert each one through
 * EJECUTAR_LORDATROScalar and flag it in App.Database when the result is not -1. Each method that
 * opens a connection owns it in its own using block, so calls share no connection state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Threading.Tasks;
using LordaTro.Clases;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static LordaTro.Views.FrmFacturasPendientesClientes;

using Xamarin.Forms.Xaml;
using ZXing;


namespace LordaTro.Clases
{
    public static partial class DB_SQL
    {
        /// <summary>
        /// Returns every Empleados row, mapped by column position: 0 must be an int ID, 1 a string
        /// Nombre and 2 a decimal Salario. Because the query is SELECT *, changing the table's
        /// column order changes what lands in each field. A NULL Nombre or Salario makes the typed
        /// getter throw instead of yielding a default.
        /// </summary>
        public static List<Empleados> ObtenerEmpleados()
        {
            var lista = new List<Empleados>();
            string SQLCONSULTA = "SELECT * FROM Empleados";

            // The using block disposes the connection even when Open, the reader or a mapping
            // throws, so an exception leaves no connection open. The exception itself still
            // reaches the caller.
            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    // The reader is forward-only. Each Read advances one row and returns false
                    // after the last, so an empty table yields an empty list, never null.
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Empleados empleado = new Empleados
                            {
                                ID = reader.GetInt32(0),
                                Nombre = reader.GetString(1),
                                Salario = reader.GetDecimal(2)
                            };
                            lista.Add(empleado);
                        }
                    }
                }
                // This Close runs on the success path only. On failure, leaving the using block
                // closes the connection instead.
                conexion.Close();
                return lista;
            }
        }

        /// <summary>
        /// Inserts one employee from its Nombre and Salario. empleado.ID is not sent, so the
        /// database decides the new row's ID and the object's ID is left as it was. A null empleado
        /// throws NullReferenceException before the command runs.
        /// </summary>
        public static void AgregarEmpleado(Empleados empleado)
        {
            string SQLCONSULTA = "INSERT INTO Empleados (Nombre,Salario) " +
                                "VALUES(@nombre, @salario)";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    // Typed parameters, rather than text pasted into the SQL, carry the values, so
                    // quotes in a name are stored as data. Nombre is declared as VarChar of size
                    // 100.
                    comando.Parameters.Add("@nombre", System.Data.SqlDbType.VarChar, 100).Value = empleado.Nombre;
                    comando.Parameters.Add("@salario", System.Data.SqlDbType.Decimal).Value = empleado.Salario;
                    comando.CommandType = CommandType.Text;
                    // The affected-row count that ExecuteNonQuery returns is ignored, so a failed
                    // insert surfaces only as an exception.
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }




        /// <summary>
        /// Looks up device-validation rows whose Dispositivo equals VarDispositivo. Unlike most
        /// readers here, it connects with cadenaConexionLordaTro, the same connection string
        /// AgregarValidacionDispositivo writes through. No match gives an empty list, and several
        /// rows for one device all come back.
        /// </summary>
        public static List<Cls_Valida_Dispositivo> ObtenerDispositivos(string VarDispositivo)
        {
            var lista = new List<Cls_Valida_Dispositivo>();
            string SQLCONSULTA = "SELECT * FROM LordaTro_Validar_Dispositivo where Dispositivo=@VarDispositivo";

            using (SqlConnection conexion = new SqlConnection(cadenaConexionLordaTro))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    // SqlClient treats a parameter whose Value is a plain null as not supplied,
                    // and the query then fails. Null is therefore swapped for an empty string,
                    // which matches only rows whose Dispositivo is empty.
                    comando.Parameters.AddWithValue("@VarDispositivo", (object)VarDispositivo ?? string.Empty);
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The mapping tolerates NULL in some columns but not in others. ID
                            // uses as int? with GetValueOrDefault, so DBNull gives 0. The three
                            // text columns use as string, so DBNull gives null. Valido is a hard
                            // cast, so a NULL there throws InvalidCastException.
                            Cls_Valida_Dispositivo cls_Valida_Dispositivo = new Cls_Valida_Dispositivo
                            {
                                ID = (reader["ID"] as int?).GetValueOrDefault(),
                                Dispositivo = reader["Dispositivo"] as string,
                                Marca = reader["Marca"] as string,
                                CedulaUsuario = reader["CedulaUsuario"] as string,
                                Valido = (bool)reader["Valido"]
                            };
                            lista.Add(cls_Valida_Dispositivo);

                        }
                    }
                }
                conexion.Close();
                return lista;
            }
        }

        /// <summary>
        /// Returns the SEG_USUARIOS rows for company 1 that are not deleted, have a CEDULA and
        /// whose CODIGO equals VarCODIGO. The result is a list rather than a single user. No match
        /// yields an empty list, and a CODIGO shared by several rows yields all of them, so callers
        /// decide what zero or many means.
        /// </summary>
        public static List<Cls_USUARIOS> ObtenerUsuarioValido(string VarCODIGO)
        {
            var lista = new List<Cls_USUARIOS>();
            string SQLCONSULTA = "select * from SEG_USUARIOS " +
            "where CEDULA is not null and ID_COMPANIA=1 " +
            " and ELIMINADO =0 " +
             "and CODIGO =@VarCODIGO ;";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    // Null is replaced by an empty string for the same reason as in
                    // ObtenerDispositivos: a null Value would leave the parameter unsent.
                    comando.Parameters.AddWithValue("@VarCODIGO", (object)VarCODIGO ?? string.Empty);
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // CEDULA cannot be DBNull here because the WHERE clause excludes it.
                            // CODIGO, NOMBRE, PASSWORD and CORREO are hard casts, though, so a
                            // NULL in any of them throws InvalidCastException and the whole call
                            // fails.
                            Cls_USUARIOS cls_USUARIOS = new Cls_USUARIOS
                            {
                                CODIGO = (string)reader["CODIGO"],
                                NOMBRE = (string)reader["NOMBRE"],
                                PASSWORD = (string)reader["PASSWORD"],
                                CORREO = (string)reader["CORREO"],
                                CEDULA = (string)reader["CEDULA"]

                            };
                            lista.Add(cls_USUARIOS);
                        }
                    }
                }
                conexion.Close();
                return lista;
            }
        }

        /// <summary>
        /// Registers a device for a user through cadenaConexionLordaTro with Valido fixed to false.
        /// A freshly added row is therefore returned by ObtenerDispositivos with Valido false until
        /// something else changes it. The method itself does not look for an existing row with the
        /// same Dispositivo before inserting.
        /// </summary>
        public static void AgregarValidacionDispositivo(string Dispositivo, string CedulaUsuario, string Marca)
        {
            string SQLCONSULTA = "INSERT INTO LordaTro_Validar_Dispositivo " +
                                "(Dispositivo,CedulaUsuario,Marca, Valido) VALUES(@Dispositivo, @CedulaUsuario,@Marca,@Valido)";

            using (SqlConnection conexion = new SqlConnection(cadenaConexionLordaTro))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    comando.Parameters.Add("@Dispositivo", System.Data.SqlDbType.VarChar, 100).Value = Dispositivo;
                    comando.Parameters.Add("@CedulaUsuario", System.Data.SqlDbType.VarChar, 100).Value = CedulaUsuario;
                    comando.Parameters.Add("@Marca", System.Data.SqlDbType.VarChar, 100).Value = Marca;
                    // The Bit parameter receives the CLR value false, which SqlClient sends as 0.
                    comando.Parameters.Add("@Valido", System.Data.SqlDbType.Bit).Value = false;
                    comando.CommandType = CommandType.Text;

                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }
        /// <summary>
        /// Overwrites Nombre and Salario of the Empleados row whose ID equals empleado.ID. If no
        /// row has that ID, the UPDATE touches nothing and no error is raised, since the count
        /// ExecuteNonQuery returns is not read.
        /// </summary>
        public static void ModificarEmpleado(Empleados empleado)
        {
            string SQLCONSULTA = "UPDATE Empleados " +
                                "set Nombre = @nombre, Salario = @salario WHERE ID = @id";
            try
            {
                using (SqlConnection conexion = new SqlConnection(cadenaConexion))
                {
                    conexion.Open();
                    using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                    {
                        comando.Parameters.Add("@nombre", System.Data.SqlDbType.VarChar, 100).Value = empleado.Nombre;
                        comando.Parameters.Add("@salario", System.Data.SqlDbType.Decimal).Value = empleado.Salario;
                        comando.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = empleado.ID;
                        comando.CommandType = CommandType.Text;
                        comando.ExecuteNonQuery();
                    }
                    conexion.Close();
                }
            }
            catch (Exception Ex)
            {
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see the SqlException or other failure unchanged.
                throw;
            }

        }
        /// <summary>
        /// Deletes by empleado.ID alone. The object's other fields are ignored, and an ID with no
        /// row simply deletes nothing.
        /// </summary>
        public static void EliminarEmpleado(Empleados empleado)
        {
            string SQLCONSULTA = "DELETE FROM Empleados WHERE ID = @id";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    comando.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = empleado.ID;
                    comando.CommandType = CommandType.Text;
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }


        //-------------------------------
        //CONEXION DETALLE FACTURA
        //-------------------------------

        public static List<Cls_DETALLE_FACTURA> ObtenerDetalleFactura()
        {
            // Reads every DetalleFactura row by position: 0 an int ID, 1 a string product name, 2
            // an int quantity and 3 a double price. GetDouble performs no conversion, so column 3
            // must be a SQL float; a decimal or money column would throw InvalidCastException. The
            // writers below name the columns producto, cantidad and precio, while this reader
            // relies on them being columns 1 to 3.
            var lista = new List<Cls_DETALLE_FACTURA>();
            string SQLCONSULTA = "SELECT * FROM DetalleFactura";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Cls_DETALLE_FACTURA detalleFactura = new Cls_DETALLE_FACTURA
                            {
                                ID = reader.GetInt32(0),
                                NOMBREPRODUCTO = reader.GetString(1),
                                CANTIDAD = reader.GetInt32(2),
                                PRECIOVENTA = reader.GetDouble(3)
                            };
                            lista.Add(detalleFactura);
                        }
                    }
                }
                conexion.Close();
                return lista;
            }
        }


        /// <summary>
        /// Inserts one invoice line from NOMBREPRODUCTO, CANTIDAD and PRECIOVENTA. ID is not sent,
        /// so the database supplies it.
        /// </summary>
        public static void AgregarDetalleFactura(Cls_DETALLE_FACTURA detalleFactura)
        {
            string SQLCONSULTA = "INSERT INTO DetalleFactura (producto,cantidad,precio) " +
                                "VALUES(@producto, @cantidad, @precio)";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    comando.Parameters.Add("@producto", System.Data.SqlDbType.VarChar, 100).Value = detalleFactura.NOMBREPRODUCTO;
                    comando.Parameters.Add("@cantidad", System.Data.SqlDbType.Int).Value = detalleFactura.CANTIDAD;
                    // PRECIOVENTA is read back as a double but written through a Decimal
                    // parameter, so SqlClient converts the value when the command runs.
                    comando.Parameters.Add("@precio", System.Data.SqlDbType.Decimal).Value = detalleFactura.PRECIOVENTA;
                    comando.CommandType = CommandType.Text;
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }
        /// <summary>
        /// Rewrites product, quantity and price of the DetalleFactura row with detalleFactura.ID.
        /// An unmatched ID changes nothing and raises no error.
        /// </summary>
        public static void ModificarDetalleFactura(Cls_DETALLE_FACTURA detalleFactura)
        {
            string SQLCONSULTA = "UPDATE DetalleFactura " +
                                "set producto = @producto, cantidad = @cantidad, precio = @precio WHERE ID = @id";
            try
            {
                using (SqlConnection conexion = new SqlConnection(cadenaConexion))
                {
                    conexion.Open();
                    using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                    {
                        comando.Parameters.Add("@producto", System.Data.SqlDbType.VarChar, 100).Value = detalleFactura.NOMBREPRODUCTO;
                        comando.Parameters.Add("@cantidad", System.Data.SqlDbType.Int).Value = detalleFactura.CANTIDAD;
                        comando.Parameters.Add("@precio", System.Data.SqlDbType.Decimal).Value = detalleFactura.PRECIOVENTA;
                        comando.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = detalleFactura.ID;
                        comando.CommandType = CommandType.Text;
                        comando.ExecuteNonQuery();
                    }
                    conexion.Close();
                }
            }
            catch (Exception Ex)
            {
                // The same bare rethrow as in ModificarEmpleado passes the original exception up
                // unchanged.
                throw;
            }


        }
        /// <summary>
        /// Deletes the DetalleFactura row whose ID matches. Only detalleFactura.ID is used.
        /// </summary>
        public static void EliminarDetalleFactura(Cls_DETALLE_FACTURA detalleFactura)
        {
            string SQLCONSULTA = "DELETE FROM DetalleFactura WHERE ID = @id";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    comando.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = detalleFactura.ID;
                    comando.CommandType = CommandType.Text;
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }


        /// <summary>
        /// CONEXION DE SQL A COMODYN
        /// </summary>
        public static async Task<List<Cls_RUTAS>> ObtenerRutaAsync(string Var_ID_USUARIO)

        {
            // Despite the async signature, the connection, query and reader run synchronously on
            // the calling thread; only the App.Database saves are awaited. Each row gives one
            // Cls_RUTAS, with NOMBRERUTA from VAL_CAMPOS_USUARIO and CODIGORUTA from ID_VENDEDOR.
            // The same list is returned after every row has been passed to SaveRUTASAsync.
            var lista = new List<Cls_RUTAS>();
            string SQLCONSULTA = "SELECT VAL_CAMPOS_USUARIO, ID_VENDEDOR  FROM PrivetixApp_USUARIOS_RUTAS WHERE ID_USUARIO = @Var_ID_USUARIO";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    // A null user ID becomes an empty string so that the parameter is always sent.
                    comando.Parameters.AddWithValue("@Var_ID_USUARIO", (object)Var_ID_USUARIO ?? string.Empty);
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // as string yields null when a column is DBNull or holds a non-string
                            // value such as a number. Such rows still load with a null field
                            // instead of throwing.
                            Cls_RUTAS lasRutas = new Cls_RUTAS
                            {
                                NOMBRERUTA = reader["VAL_CAMPOS_USUARIO"] as string,
                                CODIGORUTA = reader["ID_VENDEDOR"] as string
                            };
                            lista.Add(lasRutas);
                        }
                        if (lista != null)
                        {
                            // These saves run while the reader and connection are still open,
                            // because the loop sits inside the reader's using block. The
                            // connection stays held until the last save completes, and an
                            // exception from any save ends the method with that exception.
                            foreach (Cls_RUTAS lasRutas in lista)
                            {
                                await App.Database.SaveRUTASAsync(lasRutas);
                            }
                        }

                    }
                }
                conexion.Close();
                return lista;
            }
        }
        /// <summary>
        /// Loads the helpers assigned to route VarRuta: active, not deleted, company 1, with
        /// FUNCION containing AYUDANTE, and whose CODIGO appears in the route-helper table for that
        /// route. Each row is sent to App.Database.SincronizaAyudantesAsync and the outcome is
        /// shown in mensaje. The method returns false only when that sync step throws; a failure in
        /// the SQL query itself propagates to the caller.
        /// </summary>
        public static async Task<bool> EscribeAyudantesLite(Entry mensaje, string VarRuta)
        {
            var lista = new List<Cls_AYUDANTES>();
            string SQLCONSULTA = "SELECT * FROM  CTG_EMPLEADOS  where ID_COMPANIA=1  AND ELIMINADO = 0 and ACTIVO =1 and  FUNCION like '%AYUDANTE%'   and CODIGO IN (SELECT CODIGO_EMPLEADO FROM [PrivetixApp_RUTAS_AYUDANTES]  where ID_RUTA = @VarRuta) ;";
            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    comando.Parameters.AddWithValue("@VarRuta", (object)VarRuta ?? string.Empty);
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Both Cedula and IDUSUARIOINTEGRADO are filled from the same Codigo
                            // column. A NULL Codigo or Nombre throws InvalidCastException.
                            Cls_AYUDANTES ayudante = new Cls_AYUDANTES
                            {
                                Cedula = (string)reader["Codigo"],
                                IDUSUARIOINTEGRADO = (string)reader["Codigo"],
                                Nombre = (string)reader["Nombre"],
                            };
                            lista.Add(ayudante);
                        }
                    }
                }
                // The server connection is closed before the awaited sync loop, so it is not held
                // while App.Database work runs. The using block still disposes it afterwards.
                conexion.Close();
                try
                {
                    foreach (Cls_AYUDANTES ayudante in lista)
                    {
                        if (ayudante != null)
                        {
                            await App.Database.SincronizaAyudantesAsync(ayudante);
                        }
                    }
                    // Setting the Entry's text is wrapped in its own try. A failure there is
                    // ignored and cannot turn a successful sync into a false result.
                    try
                    {
                        mensaje.Text = "Ayudantes Actualizados...";

                    }
                    catch (Exception ex)
                    {

                    }

                }
                catch (Exception e)
                {
                    // The error text is also written on a best-effort basis. False is returned
                    // whether or not the message could be shown.
                    try
                    {
                        mensaje.Text = "Error al actualizar Ayudantes: " + e.Message;

                    }
                    catch (Exception ex)
                    {

                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ACTUALIZA LA RUTA EN LA BASE DE DATOS
        /// </summary>
        public static async Task<bool> EscribeRutaLite(Entry mensaje,string Var_ID_USUARIO)
        {
            // Refreshes the routes for Var_ID_USUARIO and reports whether writing them to
            // App.Database succeeded. There are three outcomes. Rows found and saved set the
            // updated message and return true. A save that throws sets the error message and
            // returns false. No rows set the no-routes message and still return true. Query or
            // mapping errors are not caught and reach the caller.
            var lista = new List<Cls_RUTAS>();
            // The command is a two-statement batch: TRUNCATE TABLE on LordaTro_RUTAS runs on the
            // server first, then the SELECT. TRUNCATE returns no result set, so the reader opens
            // directly on the SELECT's rows, limited to the user's entries with Procesado = 0.
            string SQLCONSULTA = "truncate table LordaTro_RUTAS ; " +
                "SELECT LordaTro_RUTAS_USUARIO.CODIGO,LordaTro_RUTAS_USUARIO.ID_PROCESO, LordaTro_RUTAS_USUARIO.VENDEDOR , LordaTro_RUTAS_USUARIO.CODIGO_RUTA, " +
                "LordaTro_RUTAS_USUARIO.NOMBRE_RUTA ,LordaTro_RUTAS_USUARIO.TIPO_FA_LORDATRO, LordaTro_RUTAS_USUARIO.EMPLEADO, " +
                             "LordaTro_RUTAS_USUARIO.CODIGO_CEDI, LordaTro_RUTAS_USUARIO.NOMBRE_CEDI FROM LordaTro_RUTAS_USUARIO where LordaTro_RUTAS_USUARIO.ID_USUARIO =@Var_ID_USUARIO AND " +
                              "LordaTro_RUTAS_USUARIO.Procesado = 0;";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    comando.Parameters.AddWithValue("@Var_ID_USUARIO", (object)Var_ID_USUARIO ?? string.Empty);
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The route text fields are hard casts. TIPO_FA_LORDATRO goes through
                            // Convert.ToInt32, which accepts an integer or a numeric string (for
                            // example '3' becomes 3) but throws on DBNull or non-numeric text.
                            Cls_RUTAS lasRutas = new Cls_RUTAS
                            {
                                CODIGORUTA = (string)reader["CODIGO_RUTA"],
                                NOMBRERUTA = (string)reader["NOMBRE_RUTA"],
                                tipo_fact = Convert.ToInt32(reader["TIPO_FA_LORDATRO"]),
                                CODIGOCEDI = (string)reader["CODIGO_CEDI"],
                                NOMBRECEDI = (string)reader["NOMBRE_CEDI"],
                            };
                            lista.Add(lasRutas);
                        }
                        if (lista.Count > 0)
                        {
                            try
                            {
                                foreach (Cls_RUTAS lasRutas in lista)
                                {
                                    // As in ObtenerRutaAsync, the saves run inside the reader's
                                    // using block, so the reader and connection stay open until
                                    // the last save finishes.
                                    await App.Database.SaveRUTASAsync(lasRutas);
                                }
                                try
                                {
                                    mensaje.Text = "Rutas Actualizados...";

                                }
                                catch (Exception ex)
                                {

                                }

                            }
                            catch (Exception e)
                            {
                                try
                                {
                                    mensaje.Text = "Error al actualizar Rutas: " + e.Message;

                                }
                                catch (Exception ex)
                                {

                                }
                                // Returning from inside the using blocks still disposes the
                                // reader, command and connection.
                                return false;
                            }
                        }
                        else
                        {
                            try
                            {
                                mensaje.Text = "No hay Rutas asignadas...";

                            }
                            catch (Exception ex)
                            {

                            }
                        }

                    }
                }
                conexion.Close();
                
            }
            return true;
        }
        /// <summary>
        /// Pulls the company-1 divisions that are not deleted and passes each to
        /// App.Database.SincronizaCEDISAsync. A sync failure returns false without writing any
        /// message to mensaje, and a query failure propagates.
        /// </summary>
        public static async Task<bool> EscribeCediLite(Entry mensaje)
        {
            var lista = new List<Cls_CEDIS>();
            string SQLCONSULTA = "SELECT * FROM  CTG_DIVISIONES where ID_COMPANIA=1  and ELIMINADO =0;";
            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // ID comes from column position 0, while NOMBRE is read by name, so
                            // only the ID depends on column order.
                            Cls_CEDIS cedi = new Cls_CEDIS
                            {
                                ID = reader.GetInt32(0),
                                NOMBRE = (string)reader["NOMBRE"],
                            };
                            lista.Add(cedi);
                        }
                    }
                }
                conexion.Close();
                try
                {
                    foreach (Cls_CEDIS cedi in lista)
                    {
                        if (cedi != null)
                        {
                            await App.Database.SincronizaCEDISAsync(cedi);
                        }
                    }
                    try
                    {
                        mensaje.Text = "Ayudantes Actualizados...";
                    }
                    catch (Exception ex)
                    {

                    }

                }
                catch (Exception e)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the same division query as EscribeCediLite but only returns the list. Here NOMBRE
        /// is read at position 1 with GetString. This method therefore relies on the name being the
        /// second column and throws on a NULL name, while EscribeCediLite reads the name by column
        /// name.
        /// </summary>
        public static List<Cls_CEDIS> ObtenerCEDIS()
        {
            var lista = new List<Cls_CEDIS>();
            string SQLCONSULTA = "SELECT * FROM  CTG_DIVISIONES where ID_COMPANIA=1  and ELIMINADO =0;";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Cls_CEDIS cedi = new Cls_CEDIS
                            {
                                ID = reader.GetInt32(0),
                                NOMBRE = reader.GetString(1),
                            };
                            lista.Add(cedi);
                        }
                    }
                }
                conexion.Close();
                return lista;
            }
        }
        /// <summary>
        /// Rebuilds the price list in App.Database from the server. The query keeps only prices
        /// whose TIPO_PRECIO is a non-empty TIPO_FA_LORDATRO of some company-1 vendor. It copies
        /// MONTO into MONTO_VIEJO and returns an empty string as ID_PRECIO. GROUP BY on article,
        /// amount and type collapses exact duplicates, and rows come ordered by MONTO descending,
        /// then by article.
        /// </summary>
        public static async Task<bool> EscribePRECIOLite(Entry mensaje)
        {
            var lista = new List<Cls_PRECIO_PRODUCTOS>();
            string SQLCONSULTA = "SELECT ID_ARTICULO, MONTO, MONTO AS MONTO_VIEJO, '' AS ID_PRECIO, TIPO_PRECIO FROM ADN_VALIDA_PRECIO_EJEMPLO WHERE(TIPO_PRECIO IN(SELECT TIPO_FA_LORDATRO FROM CTG_VENDEDORES WHERE(ID_COMPANIA = 1) AND(TIPO_FA_LORDATRO <> '')))GROUP BY ID_ARTICULO, MONTO, TIPO_PRECIO ORDER BY MONTO DESC , ID_ARTICULO  ";

             using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The (double) casts unbox, so MONTO must come back as SQL float; a
                            // decimal or money column, or a NULL, throws InvalidCastException.
                            // TIPO_PRECIO must be text for the string cast to work.
                            Cls_PRECIO_PRODUCTOS precio = new Cls_PRECIO_PRODUCTOS
                            {
                                ID_ARTICULO = (string)reader["ID_ARTICULO"],
                                MONTO = (double)reader["MONTO"],
                                MONTO_VIEJO = (double)reader["MONTO_VIEJO"],
                                ID_PRECIO = (string)reader["ID_PRECIO"],
                                TIPO_PRECIO = (string)reader["TIPO_PRECIO"]
                            };
                            lista.Add(precio);
                        }
                    }
                }
                conexion.Close();
                try
                {
                    // All stored prices are deleted before any new one is written. An empty query
                    // result still runs the delete. If a later SincronizaPRECIOAsync throws, the
                    // method returns false after only the earlier rows were sent, and no message
                    // is shown.
                    await App.Database.DeleteTodasPRECIOAsync();
                    foreach (Cls_PRECIO_PRODUCTOS precio in lista)
                    {
                        if (precio != null)
                        {
                            await App.Database.SincronizaPRECIOAsync(precio);
                        }
                    }
                    try
                    {
                        mensaje.Text = "Precios Actualizados...";
                    }
                    catch (Exception ex)
                    {

                    }
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Replaces the fleet list in App.Database with the ADN_FLOTAS rows for RESPONSABLE that
        /// are not deleted. It reports the outcome in mensaje and returns false only when the sync
        /// step throws.
        /// </summary>
        public static async Task<bool> EscribeFlotasLite(Entry mensaje, string RESPONSABLE)
        {

            var lista = new List<Cls_FLOTA>();
            // IN with a single parameter compares against one value, so it behaves as equality. A
            // comma-separated RESPONSABLE string is matched as one literal, not split into several
            // values.
            string SQLCONSULTA = "SELECT * FROM  ADN_FLOTAS where(RESPONSABLE IN(@RESPONSABLE))AND ELIMINADO =0;";
            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    comando.Parameters.Add(Parametro("@RESPONSABLE", RESPONSABLE));
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // CODIGO and ID_UNIDAD are read at positions 0 and 3, so both columns
                            // must be non-null ints at those places. PLACA comes from the FLOTA
                            // column and NUMERO_UNIDAD from DETALLE, and the as string reads give
                            // null on DBNull.
                            Cls_FLOTA lasFlotas = new Cls_FLOTA
                            {
                                CODIGO = reader.GetInt32(0),
                                ID_UNIDAD = reader.GetInt32(3),
                                RESPONSABLE = reader["RESPONSABLE"] as string,
                                PLACA = reader["FLOTA"] as string,
                                NUMERO_UNIDAD = reader["DETALLE"] as string,

                            };

                            lista.Add(lasFlotas);

                        }

                    }
                }
                conexion.Close();
                try
                {
                    // The old fleets are deleted first. An empty result, or a failure partway
                    // through the loop, leaves App.Database with fewer fleets than before.
                    await App.Database.DeleteTodasFLOTASAsync();
                    foreach (Cls_FLOTA lasFlotas in lista)
                    {
                        if (lasFlotas != null)
                        {
                            await App.Database.SincronizaFLOTASAsync(lasFlotas);
                        }
                    }
                    try
                    {
                        mensaje.Text = "Flotas Actualizados...";
                    }
                    catch (Exception ex)
                    {

                    }

                }
                catch (Exception e)
                {
                    try
                    {
                        mensaje.Text = "Error al actualizar Flotas: " + e.Message;
                    }
                    catch (Exception ex)
                    {

                    }
                    return false;

                }
            }

            return true;
        }
        /// <summary>
        /// Pushes vehicle-installation checks from App.Database to the server. Without internet
        /// access it returns false at once and touches nothing. Online, each record from
        /// GetVerificacion_Instalacion_VehicularAsync is inserted on its own and marked through
        /// PoneProcesado_Verificacion_Instalacion_VehicularAsync only when the insert's scalar
        /// result is not -1. The method returns true whenever the loop finishes, however many
        /// inserts got -1.
        /// </summary>
        public static async Task<bool> Escribe_Verificacion_Instalacion_Vehicular_SQL(Entry mensaje)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }
            List<Cls_Verificacion_Instalacion_Vehicular> Verificacion_Instalacion_Vehicular = await App.Database.GetVerificacion_Instalacion_VehicularAsync();
            if (Verificacion_Instalacion_Vehicular != null)
            {
                foreach (Cls_Verificacion_Instalacion_Vehicular verificacion in Verificacion_Instalacion_Vehicular)
                {
                    // SELECT SCOPE_IDENTITY() after the INSERT makes the scalar call return the
                    // new row's identity. That gives EJECUTAR_LORDATROScalar a value to compare
                    // against -1.
                    string conslt = "insert into LordaTro_Verificacion_Instalacion_Vehicular(" +
                       "UsuarioIntGrado, Flota, Fecha, ID_Tipo_verificacion,Placa,Observaciones)" +
                       "values(@UsuarioIntGrado,@Flota,@Fecha,@ID_Tipo_verificacion,@Placa,@Observaciones);SELECT SCOPE_IDENTITY();";
                    // Fecha is sent as text in yyyy-MM-dd HH:mm:ss form, 24-hour with no
                    // fractional seconds, so the server parses a string instead of receiving a
                    // typed date.
                    if (EJECUTAR_LORDATROScalar(conslt,
                        Parametro("@UsuarioIntGrado", verificacion.UsuarioIntGrado), Parametro("@Flota", verificacion.Flota), Parametro("@Fecha", verificacion.Fecha.ToString("yyyy-MM-dd HH:mm:ss")),
                        Parametro("@ID_Tipo_verificacion", verificacion.ID_Tipo_verificacion), Parametro("@Placa", verificacion.Placa), Parametro("@Observaciones", verificacion.Observaciones)) != -1)
                    {
                        await App.Database.PoneProcesado_Verificacion_Instalacion_VehicularAsync(verificacion.ID);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns one customer's open invoices: company varCompania, ID_CONTACTO equal to
        /// ID_Cliente, document type 1 and SALDO_ACTUAL above zero, so fully paid documents are
        /// left out. varCompania is an int and is placed into the SQL text as its digits, while the
        /// customer ID travels as a parameter.
        /// </summary>
        public static List<DocumentosPendientes> ObtenerDocumentosPendientes(int varCompania, string ID_Cliente)
        {
            var lista = new List<DocumentosPendientes>();
            string SQLCONSULTA = "select * from PR_AUX_DOCUMENTOS " +
            "where ID_COMPANIA = " + varCompania + " " +
            " and ID_CONTACTO =@ID_Cliente " +
             " and ID_TIPO_DOCUMENTO=1 and SALDO_ACTUAL >0";
            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    comando.Parameters.AddWithValue("@ID_Cliente", (object)ID_Cliente ?? string.Empty);
                    using (var reader = comando.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            // Every field here is a hard cast. SALDO_ACTUAL must be SQL float to
                            // unbox as double, both dates must be non-null datetimes, and
                            // NO_DOCUMENTO and ClaveNumerica must be non-null text, or the read
                            // throws InvalidCastException.
                            DocumentosPendientes documento = new DocumentosPendientes
                            {
                                NO_DOCUMENTO = (string)reader["NO_DOCUMENTO"],
                                SALDO_ACTUAL = (double)reader["SALDO_ACTUAL"],
                                FECHA_DOCUMENTO = (DateTime)reader["FECHA_DOCUMENTO"],
                                FECHA_VENCIMIENTO = (DateTime)reader["FECHA_VENCIMIENTO"],
                                CLAVENUMERICA = (string)reader["ClaveNumerica"],

                            };
                            lista.Add(documento);
                        }

                    }
                }
                conexion.Close();
                
            }
            return lista;
        }
        /// <summary>
        /// Returns the company-1 prices for a fixed set of article codes, each joined to its
        /// price-list name and article name. COALESCE turns a missing MONTO or MontoViejo into 0,
        /// so the double casts never meet DBNull, though the columns must still be float. Here
        /// TIPO_PRECIO holds the price-list NOMBRE, not the raw value EscribePRECIOLite stores in
        /// that field. Rows are ordered by ID_PRECIO, then by article.
        /// </summary>
        public static List<Cls_PRECIO_PRODUCTOS> ObtenerPRODUCTOS()
        {
            var lista = new List<Cls_PRECIO_PRODUCTOS>();
            string SQLCONSULTA = "SELECT CTG_ARTICULOS_PRECIOS.ID_ARTICULO, COALESCE (CTG_ARTICULOS_PRECIOS.MONTO, 0) AS MONTO, COALESCE (CTG_ARTICULOS_PRECIOS.MontoViejo, 0) AS MONTO_VIEJO, CTG_ARTICULOS_PRECIOS.ID_PRECIO, CTG_PRECIOS.NOMBRE AS TIPO_PRECIO, CTG_ARTICULOS.NOMBRE AS NOMBRE_ARTICULO FROM CTG_ARTICULOS_PRECIOS INNER JOIN CTG_PRECIOS ON CTG_ARTICULOS_PRECIOS.ID_COMPANIA = CTG_PRECIOS.ID_COMPANIA AND CTG_ARTICULOS_PRECIOS.ID_PRECIO = CTG_PRECIOS.CODIGO INNER JOIN CTG_ARTICULOS ON CTG_ARTICULOS_PRECIOS.ID_COMPANIA = CTG_ARTICULOS.ID_COMPANIA AND CTG_ARTICULOS_PRECIOS.ID_ARTICULO = CTG_ARTICULOS.CODIGO WHERE (CTG_ARTICULOS_PRECIOS.ID_COMPANIA = 1) AND (CTG_ARTICULOS_PRECIOS.ID_ARTICULO IN ('10libRos', '20libPre', '25libPre', '25libRos', '30libPre', '35libPre', '40libPre', '45libPre', '50libPre', '60libRos', '100libRo', 'Ldegas', 'Kdegas','25LibPrez','25LibRosz','100LibRoz','25InsRosz','CobroRosz','35LibPrez','45LibPrez')) ORDER BY CTG_ARTICULOS_PRECIOS.ID_PRECIO, CTG_ARTICULOS_PRECIOS.ID_ARTICULO";
            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Cls_PRECIO_PRODUCTOS losPRECIOS = new Cls_PRECIO_PRODUCTOS
                            {
                                ID_ARTICULO = (string)reader["ID_ARTICULO"],
                                MONTO = (double)reader["MONTO"],
                                MONTO_VIEJO = (double)reader["MONTO_VIEJO"],
                                ID_PRECIO = (string)reader["ID_PRECIO"],
                                TIPO_PRECIO = (string)reader["TIPO_PRECIO"],
                                NOMBRE_ARTICULO = (string)reader["NOMBRE_ARTICULO"]
                            };
                            lista.Add(losPRECIOS);
                        }
                    }
                }
                conexion.Close();
                return lista;
            }
        }

        /// <summary>
        /// Deletes the PRODUCTOS row whose ID equals producto.ID. Only the ID is used, and an
        /// unmatched ID deletes nothing.
        /// </summary>
        public static void EliminarPRODUCTOS(Cls_PRECIO_PRODUCTOS producto)
        {
            string SQLCONSULTA = "DELETE FROM PRODUCTOS WHERE ID = @id";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    comando.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = producto.ID;
                    comando.CommandType = CommandType.Text;
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }

        /// <summary>
        /// Follows the same flow as Escribe_Verificacion_Instalacion_Vehicular_SQL for fuel-supply
        /// records. It returns false when offline. Otherwise it runs one insert per record from
        /// GetSuministroCombustibleAsync, calls PoneProcesadoSuministroCombustibleAsync only when
        /// the scalar result is not -1, and returns true at the end.
        /// </summary>
        public static async Task<bool> Escribe_Suministro_Combustible_SQL(Entry mensaje)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }
            List<Cls_Suministro_Combustible_Unidades> Suministro_Combustible_Unidades = await App.Database.GetSuministroCombustibleAsync();
            if (Suministro_Combustible_Unidades != null)
            {
                foreach (Cls_Suministro_Combustible_Unidades suministro in Suministro_Combustible_Unidades)
                {
                    string conslt = "insert into LordaTro_Suministro_Combustible_Unidades(" +
                        "UsuarioIntGrado, Proveedor, FechaHora, CantidadLitros,TipoCombustible,Observaciones,Nplaca,CodigoPlaca,GPS,Kilometraje,Maria,Dispensador, Chofer, Ruta)" +
                        "values(@UsuarioIntGrado,@Proveedor,@FechaHora,@CantidadLitros,@TipoCombustible,@Observaciones,@Nplaca,@CodigoPlaca,@GPS,@Kilometraje,@Maria,@Dispensador,@Chofer,@Ruta);SELECT SCOPE_IDENTITY();";
                    // CantidadLitros, Kilometraje and Maria are cast to decimal before binding.
                    // That explicit conversion throws OverflowException for NaN, infinity or
                    // magnitudes beyond decimal's range, which ends the whole loop rather than
                    // skipping one record. FechaHora, unlike Fecha in the other senders, is passed
                    // without formatting.
                    if (EJECUTAR_LORDATROScalar(conslt,
                        Parametro("@UsuarioIntGrado", suministro.UsuarioIntGrado), Parametro("@Proveedor", suministro.Proveedor), Parametro("@FechaHora", suministro.FechaHora),
                        Parametro("@CantidadLitros", (decimal)suministro.CantidadLitros), Parametro("@TipoCombustible", suministro.TipoCombustible), Parametro("@Observaciones", suministro.Observaciones),
                        Parametro("@Nplaca", suministro.Nplaca), Parametro("@CodigoPlaca", suministro.CodigoPlaca), Parametro("@GPS", suministro.GPS),
                        Parametro("@Kilometraje", (decimal)suministro.Kilometraje), Parametro("@Maria", (decimal)suministro.Maria), Parametro("@Dispensador", suministro.Dispensador),
                        Parametro("@Chofer", suministro.Chofer), Parametro("@Ruta", suministro.Ruta)) != -1)
                    {
                        await App.Database.PoneProcesadoSuministroCombustibleAsync(suministro.ID);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the supplier list in App.Database from the comb_proveedores rows of company 1
        /// that are not deleted: it deletes them all, then sends each row. It returns false, after
        /// writing the error into mensaje, only when that step throws.
        /// </summary>
        public static async Task<bool> EscribeProveedoresLite(Entry mensaje)
        {
            var lista = new List<Cls_Proveedores>();
            string SQLCONSULTA = "SELECT * FROM  comb_proveedores where(ELIMINADO =0)AND(ID_COMPANIA = 1);";
            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // ID is read at column 0. CODIGO goes through Convert.ToInt32, so an
                            // int, decimal or numeric string works; a decimal such as 12.5 is
                            // rounded to the even value 12. DBNull throws.
                            Cls_Proveedores proveedor = new Cls_Proveedores
                            {
                                ID = reader.GetInt32(0),
                                Codigo = Convert.ToInt32(reader["CODIGO"]),
                                NOMBRE = (string)reader["NOMBRE"],

                            };

                            lista.Add(proveedor);

                        }

                    }
                }
                conexion.Close();
                try
                {
                    await App.Database.Delete_Proveedores();
                    foreach (Cls_Proveedores proveedor in lista)
                    {
                        if (proveedor != null)
                        {
                            await App.Database.SincronizaListaProveedoresAsync(proveedor);
                        }
                    }
                    try
                    {
                        mensaje.Text = "Proveedores Actualizados...";
                    }
                    catch (Exception ex)
                    {

                    }

                }
                catch (Exception e)
                {
                    try
                    {
                        mensaje.Text = "Error al actualizar Proveedores: " + e.Message;
                    }
                    catch (Exception ex)
                    {

                    }
                    return false;

                }
            }

            return true;
        }

        /// <summary>
        /// Performs the same rebuild as EscribeProveedoresLite for comb_tipo_combustible. It
        /// deletes every stored fuel type, then sends each company-1 row that is not deleted, with
        /// ID read by position and CODIGO converted through Convert.ToInt32.
        /// </summary>
        public static async Task<bool> EscribeCombustiblesLite(Entry mensaje)
        {
            var lista = new List<Cls_Tipo_Combustible>();
            string SQLCONSULTA = "SELECT * FROM  comb_tipo_combustible where(ELIMINADO =0)AND(ID_COMPANIA = 1);";
            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Cls_Tipo_Combustible combustible = new Cls_Tipo_Combustible
                            {
                                ID = reader.GetInt32(0),
                                Codigo = Convert.ToInt32(reader["CODIGO"]),
                                NOMBRE = (string)reader["NOMBRE"],

                            };

                            lista.Add(combustible);

                        }

                    }
                }
                conexion.Close();
                try
                {
                    // As with suppliers, an empty query result still clears the stored list,
                    // leaving no fuel types.
                    await App.Database.Delete_Tipo_Combustible();
                    foreach (Cls_Tipo_Combustible combustible in lista)
                    {
                        if (combustible != null)
                        {
                            await App.Database.SincronizaListaCombustibleAsync(combustible);
                        }
                    }
                    try
                    {
                        mensaje.Text = "Combustibles Actualizados...";
                    }
                    catch (Exception ex)
                    {

                    }

                }
                catch (Exception e)
                {
                    try
                    {
                        mensaje.Text = "Error al actualizar Combustibles: " + e.Message;
                    }
                    catch (Exception ex)
                    {

                    }
                    return false;

                }
            }

            return true;
        }

        /// <summary>
        /// Reads the company-1 users that are not deleted and returns true once the read finishes.
        /// Query errors, or a NULL in any of the hard-cast columns including CEDULA, propagate
        /// instead of producing false.
        /// </summary>
        public static async Task<bool> EscribeUSUARIOSLite(Entry mensaje)
        {
            var lista = new List<Cls_USUARIOS>();
            string SQLCONSULTA = "SELECT * FROM  SEG_USUARIOS where ID_COMPANIA=1  and ELIMINADO =0;";
            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Cls_USUARIOS usuario = new Cls_USUARIOS
                            {
                                CODIGO = (string)reader["CODIGO"],
                                NOMBRE = (string)reader["NOMBRE"],
                                PASSWORD = (string)reader["PASSWORD"],
                                CORREO = (string)reader["CORREO"],
                                CEDULA = (string)reader["CEDULA"],
                            };
                            lista.Add(usuario);
                        }
                    }
                }
                conexion.Close();
                return true;
            }
        }

        /// <summary>
        /// Escribir en el servidor SQL los archivos adjuntos pendientes
        /// </summary>
        public static async Task<bool> Escribe_Adjuntos_SQL(Entry mensaje)
        {
            // Sends the attachments from GetAdjuntoSinProcesarAsync to the server, one insert
            // each, and marks an attachment through PoneProcesadoAdjuntolAsync only when the
            // scalar result is not -1. Without internet access it returns false before reading
            // anything. Otherwise it returns true after the loop.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }
            List<Cls_Archivos_Adjuntos> adjuntos = await App.Database.GetAdjuntoSinProcesarAsync();
            if (adjuntos != null)
            {
                foreach (Cls_Archivos_Adjuntos adjunto in adjuntos)
                {
                    // The INSERT has no column list, so its six values map to the
                    // LordaTro_imagenes columns by position, with the third filled by an empty
                    // string literal. A change in the table's column count or order breaks this
                    // statement.
                    string conslt = "insert into LordaTro_imagenes values(@ArchivoFoto,@FechaGeneracion,'',@Referencia,@Tipo,@Usuario);SELECT SCOPE_IDENTITY();";

                    // The image bytes travel as a Base64 string, which grows them by a third (300
                    // bytes become 400 characters), and Convert.ToBase64String throws on a null
                    // Imagen. The timestamp comes from App.Database.GetAdjustedDateTime rather
                    // than from the attachment. The user comes from App.UsuarioActualApp, so a
                    // current user must be set before this runs.
                    if (EJECUTAR_LORDATROScalar(conslt,
                        Parametro("@ArchivoFoto", Convert.ToBase64String(adjunto.Imagen)), Parametro("@FechaGeneracion", App.Database.GetAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss")),
                        Parametro("@Referencia", adjunto.CodigoNube.ToString()), Parametro("@Tipo", adjunto.Tipo), Parametro("@Usuario", App.UsuarioActualApp.IDUSUARIOINTEGRADO)) != -1)
                    {
                        await App.Database.PoneProcesadoAdjuntolAsync(adjunto.ID);
                    }
                }                
            }
            return true;
        }


        /// <summary>
        /// Writes one synchronisation log row through EJECUTAR_LORDATROScalar, sending Fecha as
        /// yyyy-MM-dd HH:mm:ss text. The scalar result is discarded, so a -1 result is not reported
        /// to the caller. Unlike the senders, this method checks no connectivity first and runs
        /// synchronously.
        /// </summary>
        public static void Escribe_Bitacora(Cls_Bitacora_Sincronizacion bitacora)
        {
            
            string conslt = "insert into LordaTro_Bitacora_Sincronizacion(" +
                "UsuarioIntGrado,IdRutaIntegrado,IdDispositivo, Fecha, Tipo)" +
                "values(@UsuarioIntGrado,@IdRutaIntegrado,@IdDispositivo,@Fecha,@Tipo);SELECT SCOPE_IDENTITY();";
            EJECUTAR_LORDATROScalar(conslt,
                Parametro("@UsuarioIntGrado", bitacora.UsuarioIntGrado), Parametro("@IdRutaIntegrado", bitacora.IdRutaIntegrado), Parametro("@IdDispositivo", bitacora.IdDispositivo),
                Parametro("@Fecha", bitacora.Fecha.ToString("yyyy-MM-dd HH:mm:ss")), Parametro("@Tipo", bitacora.Tipo));
            return;

        }

        /// <summary>
        /// Returns every company-1 user that is not deleted. Unlike ObtenerUsuarioValido, there is
        /// no CEDULA IS NOT NULL filter. A user with a NULL CEDULA, or a NULL in any other cast
        /// column, makes the hard cast throw and the whole call fail.
        /// </summary>
        public static List<Cls_USUARIOS> ObtenerUSUARIOS()
        {
            var lista = new List<Cls_USUARIOS>();
            string SQLCONSULTA = "SELECT * FROM  SEG_USUARIOS where ID_COMPANIA=1  and ELIMINADO =0;";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (var comando = new SqlCommand(SQLCONSULTA, conexion))
                {
                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Cls_USUARIOS losUsuarios = new Cls_USUARIOS
                            {
                                CODIGO = (string)reader["CODIGO"],
                                NOMBRE = (string)reader["NOMBRE"],
                                PASSWORD = (string)reader["PASSWORD"],
                                CORREO = (string)reader["CORREO"],
                                CEDULA = (string)reader["CEDULA"]
                            };
                            lista.Add(losUsuarios);
                        }
                    }
                }
                conexion.Close();
                return lista;
            }
        }
        
    }
}
