/*
 * Copies rows that are waiting in the device database (reached through App.Database) into tables
 * on SQL Server through the cadenaConexionLordaTro connection, and reads fleet rows and
 * working-day sales targets back. These rows are initial readings, invoice headers with their
 * details and payments, change registers and expenses. Each sync method checks for internet
 * access, loads the unprocessed local rows, and inserts each one with parameters built by
 * Parametro. When the insert returns a server identity other than -1, it marks the local row
 * processed through App.Database. The EJECUTAR helpers open a fresh connection per call and report
 * the outcome either as a string ("Exito" or error text) or, in the scalar form, as the parsed
 * identity with -1 on failure. CargaDiasHabilesDesdeSQLServer runs three queries in order: the
 * first two count working days, and the third turns those counts into target figures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LordaTro.Clases
{
    public static partial class DB_SQL
    {
        /// <summary>
        /// Builds every parameter the sync methods send. A null value is replaced by an empty
        /// string, so a missing property reaches the server as empty text rather than as a
        /// parameter with a null Value.
        /// </summary>
        private static SqlParameter Parametro(string nombre, object valor)
        {
            return new SqlParameter(nombre, valor ?? string.Empty);
        }

        /// <summary>
        /// Sends every row from Get_INFO_INICIAL_Async, with no connectivity check and without
        /// marking rows processed, so repeated calls send the same rows again. Date goes through
        /// DateTime.ToString() and so takes the current culture's format, unlike the fixed
        /// "yyyy-MM-dd HH:mm:ss" form used elsewhere in this class.
        /// </summary>
        public static async Task<bool> Escribe_Info_Inicial_SQL1(Entry mensaje)
        {
            List <Cls_Info_Inicial_Cilindros_Granel> textInfo= await App.Database.Get_INFO_INICIAL_Async();
            if (textInfo != null)
            {
                foreach (var item in textInfo)
                {
                    
                    var Std ="insert into LordaTro_Info_Inicial_Cilindros_Granel(ID,Nplaca, KMInicial, AYUDANTE, AYUDANTE2,Lect_Inicial,P_Inicial,TIPO,Ruta,UsuarioIntGrado, Date)values(" ;
                    Std = Std + "@ID,@Nplaca,@KMInicial,@AYUDANTE,@AYUDANTE2,@Lect_Inicial,@P_Inicial,@TIPO,@Ruta,@UsuarioIntGrado,@Date)";
                    // Each insert's result string overwrites mensaje.Text, so after the loop the
                    // Entry shows only the outcome of the last row.
                    mensaje.Text = DB_SQL.EJECUTAR_LORDATRO(Std,
                        Parametro("@ID", item.ID), Parametro("@Nplaca", item.Nplaca), Parametro("@KMInicial", item.KMInicial),
                        Parametro("@AYUDANTE", item.AYUDANTE), Parametro("@AYUDANTE2", item.AYUDANTE2), Parametro("@Lect_Inicial", item.Lect_Inicial),
                        Parametro("@P_Inicial", item.P_Inicial), Parametro("@TIPO", item.TIPO), Parametro("@Ruta", item.Ruta),
                        Parametro("@UsuarioIntGrado", item.UsuarioIntGrado), Parametro("@Date", item.Date.ToString()));
                }
            }             
            // Returns true whether or not any insert succeeded; the only failure signal is the
            // text left in mensaje.
            return true;
        }
        /// <summary>
        /// Returns false at once without internet. Otherwise it sends only rows that
        /// GetInfoInicialSinProcesarAsync reports as unprocessed and flags each one as it succeeds,
        /// so a failed row is sent again on a later call.
        /// </summary>
        public static async Task<bool> Escribe_Info_Inicial_SQL(Entry mensaje)
        {
            if(Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }
            List<Cls_Info_Inicial_Cilindros_Granel> textInfo = await App.Database.GetInfoInicialSinProcesarAsync();
            if (textInfo != null)
            {
                foreach (var item in textInfo)
                {
                    
                    var Std = "insert into LordaTro_Info_Inicial_Cilindros_Granel(ID,Nplaca, KMInicial, AYUDANTE, AYUDANTE2,Lect_Inicial,P_Inicial,TIPO,Ruta,UsuarioIntGrado, Date, Version,CodigoFlota,ID_Ayudante,ID_Ayudante2,Dispositivo)values(";
                    // The trailing SELECT SCOPE_IDENTITY() makes the batch return the identity
                    // that this insert generated; EJECUTAR_LORDATROScalar parses it into IDNube.
                    Std = Std + "@ID,@Nplaca,@KMInicial,@AYUDANTE,@AYUDANTE2,@Lect_Inicial,@P_Inicial,@TIPO,@Ruta,@UsuarioIntGrado,@Date,@Version,@CodigoFlota,@ID_Ayudante,@ID_Ayudante2,@Dispositivo);SELECT SCOPE_IDENTITY();";
                    // CodigoFlota is filled from item.CodigoPlaca. The date is sent in a fixed
                    // culture-independent text form so the server can read it the same way on any
                    // device locale.
                    int IDNube = DB_SQL.EJECUTAR_LORDATROScalar(Std,
                        Parametro("@ID", item.ID), Parametro("@Nplaca", item.Nplaca), Parametro("@KMInicial", item.KMInicial),
                        Parametro("@AYUDANTE", item.AYUDANTE), Parametro("@AYUDANTE2", item.AYUDANTE2), Parametro("@Lect_Inicial", item.Lect_Inicial),
                        Parametro("@P_Inicial", item.P_Inicial), Parametro("@TIPO", item.TIPO), Parametro("@Ruta", item.Ruta),
                        Parametro("@UsuarioIntGrado", item.UsuarioIntGrado), Parametro("@Date", item.Date.ToString("yyyy-MM-dd HH:mm:ss")),
                        Parametro("@Version", item.Version), Parametro("@CodigoFlota", item.CodigoPlaca), Parametro("@ID_Ayudante", item.ID_Ayudante),
                        Parametro("@ID_Ayudante2", item.ID_Ayudante2), Parametro("@Dispositivo", item.Dispositivo));
                    // -1 is the scalar helper's value for a failed command; in that case the row
                    // keeps its unprocessed state and is picked up by the next run.
                    if(IDNube!= -1)
                    {
                        await App.Database.PoneProcesadoInfoInicialAsync(item.ID);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Runs a parameterless-result command on cadenaConexion. The using declaration disposes
        /// the connection when the method returns, including after an exception, and the catch
        /// turns any failure into "error " followed by the full exception text instead of throwing.
        /// </summary>
        private static string EJECUTAR(string comandoSQL, params SqlParameter[] parametros)
        {
            using SqlConnection conexion = new SqlConnection(DB_SQL.cadenaConexion);
            try
            {
                conexion.Open();
                SqlCommand cmd = new SqlCommand(comandoSQL, conexion);
                cmd.CommandType = CommandType.Text;
                if (parametros != null)
                {
                    cmd.Parameters.AddRange(parametros);
                }
                cmd.ExecuteNonQuery();
                conexion.Close();
                Console.WriteLine("Exito");

                return "Exito";
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error");

                return "error " + ex.ToString();

            }
        }

        /// <summary>
        /// Builds a DiasHabilesMetas for one company and route from Desde up to, but not including,
        /// DiaFinal. Only day numbers are kept, so the whole range is read as belonging to the
        /// month and year of the day before DiaFinal.
        /// </summary>
        public static DiasHabilesMetas CargaDiasHabilesDesdeSQLServer(string Cod_Compania, DateTime Desde, DateTime DiaFinal, string Ruta)
        {
            DiasHabilesMetas Registros = new DiasHabilesMetas();
            var Varlistadias = "";
            // Collects the day numbers of the range. Example: Desde on the 3rd and DiaFinal on the
            // 6th gives "3,4,5,".
            while (Desde.Date < DiaFinal.Date)
            {
                Varlistadias  = Varlistadias + Desde.Day.ToString() + ",";
                Desde = Desde.Date.AddDays(1);
            }
            // Chained assignment: both dates become the last day included (the 5th in the
            // example), which supplies the month and year for the queries and the end of the sales
            // range.
            Desde = DiaFinal = DiaFinal.Date.AddDays(-1);

            var SQLString = "";
            var listaDiasHabiles = "";        
            var _DiasHabiles = 0;
            var _Diastotales = 0;
            // Drops the trailing comma ("3,4,5," becomes "3,4,5"). Precondition: Desde must be
            // before DiaFinal, because an empty list makes the length -1 and Substring throws.
            Varlistadias = Varlistadias.Substring(0,Varlistadias.Length -1);
            SQLString = "select DIA from CONSUL_DIAS_HABILES where ID_COMPANIA=@Compania AND DIA in(" + Varlistadias + ") AND MES=" + Desde.Month.ToString() + " AND ANO=" + Desde.Year.ToString();
            using (SqlConnection oConnection = new SqlConnection(DB_SQL.cadenaConexion))
            {
                oConnection.Open();

                using (SqlCommand oCmd = new SqlCommand(SQLString, oConnection))
                {
                    oCmd.Parameters.Add(Parametro("@Compania", Cod_Compania));
                    using (SqlDataReader oDr = oCmd.ExecuteReader())
                    {

                        // Each returned row is one working day in the range. Example: rows 3 and 5
                        // give _DiasHabiles = 2 and a list of two quoted dates in the current
                        // culture's format, with the trailing comma kept.
                        while (oDr.Read())
                        {
                            var dia = Convert.ToInt32(oDr["DIA"]);
                            _DiasHabiles++;
                            var cadenafecha = new DateTime(Desde.Date.Year, Desde.Date.Month, dia);
                            listaDiasHabiles = listaDiasHabiles + "'" + cadenafecha.Date.ToString() + "',";

                        }
                    }
                }
                oConnection.Close();
            }
            Registros.DiasHabiles = _DiasHabiles;
            Registros.DiasConMetas = listaDiasHabiles;
            // With no working days elapsed, only DiasHabiles and DiasConMetas are set and
            // ConResultado is false. This return also keeps the later divisions by _DiasHabiles
            // from dividing by zero.
            if (_DiasHabiles == 0)
            {
                Registros.ConResultado = false;
                return Registros;
            }

            // Same table without the day filter, so _Diastotales counts every working day of the
            // month for the company.
            SQLString = "select DIA from CONSUL_DIAS_HABILES where ID_COMPANIA=@Compania AND MES=" + Desde.Month.ToString() + " AND ANO=" + Desde.Year.ToString();

            using (SqlConnection oConnection = new SqlConnection(DB_SQL.cadenaConexion))
            {
                oConnection.Open();

                using (SqlCommand oCmd = new SqlCommand(SQLString, oConnection))
                {
                    oCmd.Parameters.Add(Parametro("@Compania", Cod_Compania));
                    using (SqlDataReader oDr = oCmd.ExecuteReader())
                    {

                        while (oDr.Read())
                        {
                            _Diastotales++;
                        }
                    }
                }
                oConnection.Close();
            }

            Registros.DiasTotales = _Diastotales;
            // A month with no working days returns early, which also keeps the divisions by
            // _Diastotales below away from zero.
            if (_Diastotales == 0)
            {
                Registros.ConResultado = false;
                return Registros;
            }

            // Moves the sales range start to the first of the month, so the sum covers
            // month-to-date through the last included day.
            Desde = new DateTime(DiaFinal.Date.Year, DiaFinal.Date.Month, 1);

            var VariableVermetaX = "POR_VENDER_X_DIA";
            var AgregaWhere = "";
            AgregaWhere = " AND ID_RUTA=@Ruta";

            // Correlated subquery taking the route's monthly target in kilos for the month being
            // reported; it becomes the META_MES column.
            var AgregaWhere2 = "(select CANTIDADKILOS FROM CONSUL_MENTAS_VENTAS_PRODUCTOS WHERE MES="+Desde.Month.ToString()+" AND CONSUL_MENTAS_VENTAS_PRODUCTOS.ID_RUTA=RESUMEN_VENTAS_PRODUCTOS_DIA.ID_RUTA AND ID_COMPANIA=@Compania)";

            // Apart from ID_RUTA, RUTA, TOTAL_KILOS_VENDIDOS and META_MES, the selected columns
            // are constant zero expressions, and every other figure is computed in C# below. The
            // filter on one route plus GROUP BY ID_RUTA yields at most one row.
            SQLString = "SELECT ID_RUTA, (SELECT NOMBRE FROM CTG_VENDEDORES WHERE CODIGO=ID_RUTA AND CTG_VENDEDORES.ID_COMPANIA=@Compania) AS RUTA, SUM(CANTIDADKILOS) AS TOTAL_KILOS_VENDIDOS, (0*1) AS TOTAL_CILINDROS_VENDIDOS, (0*1) AS CILINDROS_VENDIDOS_X_DIA, "+ AgregaWhere2+" as META_MES, (0*1) as META_MES_CILINDROS, (0*1) as [META_MES_CILINDROS_X_DIA], (0*1) AS DIF_META_MES, (0*1.555555) AS PORCENTAJE_CUMPLIDO_MES, (0*1) as META_FECHA, (0*1) AS DIF_META_FECHA, (0*1.555555) AS PORCENTAJE_CUMPLIDO_FECHA, (0*1) AS [" + VariableVermetaX + "], (0*1) AS [" + VariableVermetaX + "_CILINDROS], (0*1) as META_MES_105, (0*1) as META_MES_105_CILINDROS,  (0*1) as META_MES_105_CILINDROS_X_DIA, (0*1) as DEBE_VENDER_105_CILINDROS_X_DIA FROM RESUMEN_VENTAS_PRODUCTOS_DIA WHERE RESUMEN_VENTAS_PRODUCTOS_DIA.ID_COMPANIA=@Compania AND " + ClsMetasVentas.HaceBetween("RESUMEN_VENTAS_PRODUCTOS_DIA.FECHA" ,  Desde, DiaFinal) + AgregaWhere + " GROUP BY ID_RUTA";
            // Kilos divided by this factor give the cylinder figures. Example: 116.07 kilos gives
            // 10 cylinders.
            double _factor = 11.607;
            using (SqlConnection oConnection = new SqlConnection(DB_SQL.cadenaConexion))
            {
                oConnection.Open();

                using (SqlCommand oCmd = new SqlCommand(SQLString, oConnection))
                {
                    oCmd.Parameters.Add(Parametro("@Compania", Cod_Compania));
                    oCmd.Parameters.Add(Parametro("@Ruta", Ruta));
                    using (SqlDataReader oDr = oCmd.ExecuteReader())
                    {

                        while (oDr.Read())
                        {
                            Registros.ID_RUTA = (String)oDr["ID_RUTA"];
                            Registros.RUTA = (String)oDr["RUTA"];
                            Registros.DIAS_QUELLEVA = _DiasHabiles;
                            Registros.DIAS_QUEQUEDAN = _Diastotales - _DiasHabiles;
                            // The direct cast expects the summed column to arrive as a double (SQL
                            // float). META_MES instead uses "as Double?", so a NULL target from
                            // the subquery becomes 0.
                            Registros.TOTAL_KILOS_VENDIDOS = (Double)oDr["TOTAL_KILOS_VENDIDOS"];
                            Registros.TOTAL_CILINDROS_VENDIDOS = Registros.TOTAL_KILOS_VENDIDOS / _factor;
                            Registros.META_MES = (oDr["META_MES"] as Double?) ?? 0;
                            Registros.META_MES_CILINDROS = Registros.META_MES/ _factor;

                            // _DiasHabiles is at least 1 here because of the earlier return.
                            // Example: 2000 kilos over 10 days is about 17.2 cylinders a day.
                            Registros.CILINDROS_VENDIDOS_X_DIA = Registros.TOTAL_KILOS_VENDIDOS / _factor / _DiasHabiles;
                            Registros.META_MES_CILINDROS_X_DIA = Registros.META_MES / _factor / _Diastotales;

                            Registros.DIF_META_MES = Registros.META_MES - Registros.TOTAL_KILOS_VENDIDOS;
                            Registros.DIF_META_MES_CILINDROS = Registros.DIF_META_MES / _factor;

                            // A zero target is reported as 100 percent met rather than being
                            // divided by.
                            if (Registros.META_MES != 0)
                            {
                                Registros.PORCENTAJE_CUMPLIDO_MES = Registros.TOTAL_KILOS_VENDIDOS / Registros.META_MES * 100;
                            }
                            else
                            {
                                Registros.PORCENTAJE_CUMPLIDO_MES = 100;
                            }

                            if (Registros.META_MES > 0)
                            {
                                // Prorates the monthly target to the days elapsed. Example:
                                // META_MES 22000, 10 of 22 working days gives META_FECHA 10000.
                                Registros.META_FECHA = Registros.META_MES * _DiasHabiles / _Diastotales;
                            }
                            else
                            {
                                Registros.META_FECHA = 0;
                            }

                            Registros.META_FECHA_CILINDROS = Registros.META_FECHA / _factor;
                            Registros.DIF_META_FECHA = Registros.META_FECHA - Registros.TOTAL_KILOS_VENDIDOS;
                            Registros.DIF_META_FECHA_CILINDROS = Registros.DIF_META_FECHA / _factor;

                            if (Registros.META_FECHA != 0)
                            {
                                Registros.PORCENTAJE_CUMPLIDO_FECHA = Registros.TOTAL_KILOS_VENDIDOS / Registros.META_FECHA * 100;
                            }
                            else
                            {
                                Registros.PORCENTAJE_CUMPLIDO_FECHA = 100;
                            }

                            // The remaining working days are _Diastotales minus _DiasHabiles.
                            // Example: 22 - 10 = 12, and a DIF_META_MES of 12000 gives 1000 kilos
                            // a day. With no days left the figure is 0.
                            if (_Diastotales - _DiasHabiles != 0)
                            {
                                Registros.POR_VENDER_X_DIA = Registros.DIF_META_MES / (_Diastotales - _DiasHabiles);
                            }
                            else
                            {
                                Registros.POR_VENDER_X_DIA = 0;
                            }

                            Registros.POR_VENDER_X_DIA_CILINDROS = Registros.POR_VENDER_X_DIA / _factor;

                            // The target is raised by 5 percent; META_MES is a double, so the
                            // integer literals do not truncate. Example: 22000 gives 23100.
                            Registros.META_MES_105 = Registros.META_MES * 105 / 100;
                            Registros.META_MES_105_CILINDROS = Registros.META_MES_105 / _factor;
                            Registros.META_MES_105_CILINDROS_X_DIA = Registros.META_MES_105_CILINDROS / _Diastotales;
                            // This is the whole-month cylinder gap against the raised target; the
                            // next step spreads it over the remaining working days.
                            Registros.DIFERENCIA_META_MES_105_CILINDROS_X_DIA = Registros.META_MES_105_CILINDROS - Registros.TOTAL_CILINDROS_VENDIDOS;

                            if (_Diastotales - _DiasHabiles != 0)
                            {
                                Registros.DEBE_VENDER_105_CILINDROS_X_DIA = Registros.DIFERENCIA_META_MES_105_CILINDROS_X_DIA / (_Diastotales - _DiasHabiles);
                            }
                            else
                            {
                                Registros.DEBE_VENDER_105_CILINDROS_X_DIA = 0;
                            }
                        }
                    }
                }
                oConnection.Close();
            }
            // Set to true even when the third query returned no row, in which case the sales
            // figures keep their default values.
            Registros.ConResultado = true;
            return Registros;
        }

        /// <summary>
        /// Same pattern as EJECUTAR, but on cadenaConexionLordaTro, the database that every sync
        /// insert in this class writes to. The returned "Exito" string is what the invoice and
        /// change loops compare against.
        /// </summary>
        private static string EJECUTAR_LORDATRO(string comandoSQL, params SqlParameter[] parametros)
        {
            using SqlConnection conexion = new SqlConnection(DB_SQL.cadenaConexionLordaTro);
            try
            {
                conexion.Open();
                SqlCommand cmd = new SqlCommand(comandoSQL, conexion);
                cmd.CommandType = CommandType.Text;
                if (parametros != null)
                {
                    cmd.Parameters.AddRange(parametros);
                }
                cmd.ExecuteNonQuery();
                conexion.Close();
                Console.WriteLine("Exito");

                return "Exito";
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error");

                return "error " + ex.ToString();

            }
        }

        /// <summary>
        /// Returns the command's first result column parsed as an int, starting from -1. Any
        /// exception returns -1. A DBNull result turns into an empty string that TryParse rejects,
        /// which sets val to 0, not -1. SCOPE_IDENTITY's numeric value prints without decimals, so
        /// it parses.
        /// </summary>
        private static int EJECUTAR_LORDATROScalar(string comandoSQL, params SqlParameter[] parametros)
        {
            var val = -1;
            using SqlConnection conexion = new SqlConnection(DB_SQL.cadenaConexionLordaTro);
            try
            {
                conexion.Open();
                SqlCommand cmd = new SqlCommand(comandoSQL, conexion);
                cmd.CommandType = CommandType.Text;
                if (parametros != null)
                {
                    cmd.Parameters.AddRange(parametros);
                }
                var scalar = cmd.ExecuteScalar();
                if(scalar !=null)
                {
                    int.TryParse(scalar.ToString(), out val);
                }
                conexion.Close();
                Console.WriteLine("Exito");

                return val;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error");

                return val;

            }
        }

        /// <summary>
        /// Runs a command with no parameters on cadenaConexion. Its error text is a fixed message
        /// without the exception details.
        /// </summary>
        private static string EJECUTARLLENASQLITE(string comandoSQL)
        {
            using SqlConnection conexion = new SqlConnection(DB_SQL.cadenaConexion);
            try
            {
                conexion.Open();
                SqlCommand cmd = new SqlCommand(comandoSQL, conexion);
                cmd.CommandType = CommandType.Text;
                cmd.ExecuteNonQuery();
                conexion.Close();
                Console.WriteLine("Exito");

                return "Exito";
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error");

                return "error al sincronizar" ;

            }
        }

        /// <summary>
        /// Syncs invoice headers, then their details and payments, and links each child row to the
        /// header through the header's server identity (IdNubeFactura).
        /// </summary>
        public static async Task<bool> Escribe_Encabezado_Factura_SQL(Entry mensaje)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }
            
            List<Cls_ENCABEZADO_FACTURA> cabecerasFactura = await App.Database.GetENCABEZADOSinProcesarAsync();
            if (cabecerasFactura != null)
            {
                foreach (var item in cabecerasFactura)
                {
                    // Starts false and becomes true only once the header insert succeeds; any
                    // failing detail or payment clears it again.
                    bool SeProcesoTodo = false;
                    var Std = "insert into LordaTro_Encabezado_Factura(ID,PROCESADO, FECHA, ORDENCOMPRA, PERSONAORDENO,IDCLIENTEINTEGRADO,IDRUTAINTEGRADO ,CLIENTE ,CedulaCliente ,FORMAPAGO ,DIAS,TOM ,observaciones ,TOTAL ,IMPUESTO ,DESCUENTO ,IDUSUARIOINTEGRADO ,IDDISPOSITIVO ,Compania, MIGO,GPS,InicialA,FinalA,InicalB,FinalB, Eliminado,bitacora, PorcentajeInicial, PorcentajeFinal, TipoFactura,LORDATRO_COMPANIA, OcEspecial)values(";
                    Std = Std + "@ID,@PROCESADO,@FECHA,@ORDENCOMPRA,@PERSONAORDENO,@IDCLIENTEINTEGRADO,@IDRUTAINTEGRADO,@CLIENTE,@CedulaCliente,@FORMAPAGO,@DIAS,@TOM,@observaciones,@TOTAL,@IMPUESTO,@DESCUENTO,@IDUSUARIOINTEGRADO,@IDDISPOSITIVO,@Compania,@MIGO,@GPS,@InicialA,@FinalA,@InicialB,@FinalB,@Eliminado,@bitacora,@PorcentajeInicial,@PorcentajeFinal,@TipoFactura,@LORDATRO_COMPANIA,@OcEspecial);SELECT SCOPE_IDENTITY();";
                    int IDNube = DB_SQL.EJECUTAR_LORDATROScalar(Std,
                        Parametro("@ID", item.ID), Parametro("@PROCESADO", item.PROCESADO.ToString()), Parametro("@FECHA", item.FECHA.ToString("yyyy-MM-dd HH:mm:ss")),
                        Parametro("@ORDENCOMPRA", item.ORDENCOMPRA), Parametro("@PERSONAORDENO", item.PERSONAORDENO), Parametro("@IDCLIENTEINTEGRADO", item.IDCLIENTEINTEGRADO),
                        Parametro("@IDRUTAINTEGRADO", item.IDRUTAINTEGRADO), Parametro("@CLIENTE", item.CLIENTE), Parametro("@CedulaCliente", item.CedulaCliente),
                        Parametro("@FORMAPAGO", item.FORMAPAGO), Parametro("@DIAS", item.DIAS), Parametro("@TOM", item.TOM),
                        Parametro("@observaciones", item.observaciones), Parametro("@TOTAL", item.TOTAL), Parametro("@IMPUESTO", item.IMPUESTO),
                        Parametro("@DESCUENTO", item.DESCUENTO), Parametro("@IDUSUARIOINTEGRADO", item.IDUSUARIOINTEGRADO), Parametro("@IDDISPOSITIVO", item.IDDISPOSITIVO),
                        Parametro("@Compania", item.Compania), Parametro("@MIGO", item.MIGO), Parametro("@GPS", item.GPS),
                        Parametro("@InicialA", item.InicialA), Parametro("@FinalA", item.FinalA), Parametro("@InicialB", item.InicialB),
                        Parametro("@FinalB", item.FinalB), Parametro("@Eliminado", item.Eliminado.ToString()), Parametro("@bitacora", item.bitacora),
                        Parametro("@PorcentajeInicial", item.PorcentajeInicial), Parametro("@PorcentajeFinal", item.PorcentajeFinal), Parametro("@TipoFactura", item.TipoFactura),
                        Parametro("@LORDATRO_COMPANIA", item.LORDATRO_COMPANIA), Parametro("@OcEspecial", item.OcEspecial));
                    // Both syncs run once per header, whatever the header insert returned.
                    await Escribe_Info_Inicial_SQL(mensaje);
                    await Escribe_VisitasClientes_SQL(mensaje);
                    if(IDNube != -1)
                    {
                        SeProcesoTodo = true;
                        //EJECUTA DETALE
                        var ListaDetalles = await App.Database.GetDetallesFacturaAsync(item.ID);
                        if (ListaDetalles != null)
                        {
                            foreach (var detalle in ListaDetalles)
                            {
                                var StdDetalle = "insert into LordaTro_Detalle_Factura(ID, IDFACTURA, PROCESADO, CODIGOPRODUCTO, NOMBREPRODUCTO, CANTIDAD,PRECIOVENTA ,TOTAL ,EQUIVALENCIA ,CANTIDADREFERENCIA ,DESCUENTONOMINAL ,ContadorInicialA ,ContadorFinalA ,ContadorInicialB ,ContadorFinalB ,PORCENTAJEIVA, IdNubeFactura, Eliminado)values(";
                                StdDetalle = StdDetalle + "@ID,@IDFACTURA,@PROCESADO,@CODIGOPRODUCTO,@NOMBREPRODUCTO,@CANTIDAD,@PRECIOVENTA,@TOTAL,@EQUIVALENCIA,@CANTIDADREFERENCIA,@DESCUENTONOMINAL,@ContadorInicialA,@ContadorFinalA,@ContadorInicialB,@ContadorFinalB,@PORCENTAJEIVA,@IdNubeFactura,@Eliminado)";

                                // The detail's Eliminado value comes from the header item, not
                                // from the detail.
                                mensaje.Text = DB_SQL.EJECUTAR_LORDATRO(StdDetalle,
                                    Parametro("@ID", detalle.ID), Parametro("@IDFACTURA", detalle.IDFACTURA), Parametro("@PROCESADO", detalle.PROCESADO.ToString()),
                                    Parametro("@CODIGOPRODUCTO", detalle.CODIGOPRODUCTO), Parametro("@NOMBREPRODUCTO", detalle.NOMBREPRODUCTO), Parametro("@CANTIDAD", detalle.CANTIDAD),
                                    Parametro("@PRECIOVENTA", detalle.PRECIOVENTA), Parametro("@TOTAL", detalle.TOTAL), Parametro("@EQUIVALENCIA", detalle.EQUIVALENCIA),
                                    Parametro("@CANTIDADREFERENCIA", detalle.CANTIDADREFERENCIA), Parametro("@DESCUENTONOMINAL", detalle.DESCUENTONOMINAL), Parametro("@ContadorInicialA", detalle.ContadorInicialA),
                                    Parametro("@ContadorFinalA", detalle.ContadorFinalA), Parametro("@ContadorInicialB", detalle.ContadorInicialB), Parametro("@ContadorFinalB", detalle.ContadorFinalB),
                                    Parametro("@PORCENTAJEIVA", detalle.PORCENTAJEIVA), Parametro("@IdNubeFactura", IDNube), Parametro("@Eliminado", item.Eliminado.ToString()));
                                // Any result other than "Exito" marks the invoice as incomplete;
                                // mensaje.Text keeps the last detail's outcome.
                                if (mensaje.Text != "Exito")
                                {
                                    SeProcesoTodo = false;
                                }
                            }
                            //EJECUTA formas de pago
                            var ListaPagos = await App.Database.GetFORMA_PAGOFACTURAAsync(item.ID);
                            if(ListaPagos !=null)
                            {
                                foreach(var pago in ListaPagos)
                                {
                                    var StdPago = "insert into LordaTro_FORMA_PAGO(ID, PROCESADO, IDFACTURA,  EFECTIVO, CHEQUEFECHA , CHEQUEMONEDA ,CHEQUEBANCO  ,CHEQUEMONTO  ,CHEQUEREFERENCIA  ,TRANSFERENCIAFECHA  ,TRANSFERENCIAMONEDA  ,TRANSFERENCIABANCO  ,TRANSFERENCIAMONTO  ,TRANSFERENCIAREFERENCIA, IdNubeFactura, Eliminado)values(";
                                    StdPago = StdPago + "@ID,@PROCESADO,@IDFACTURA,@EFECTIVO,@CHEQUEFECHA,@CHEQUEMONEDA,@CHEQUEBANCO,@CHEQUEMONTO,@CHEQUEREFERENCIA,@TRANSFERENCIAFECHA,@TRANSFERENCIAMONEDA,@TRANSFERENCIABANCO,@TRANSFERENCIAMONTO,@TRANSFERENCIAREFERENCIA,@IdNubeFactura,@Eliminado);SELECT SCOPE_IDENTITY();";

                                    var IDNubeFormaPago = DB_SQL.EJECUTAR_LORDATROScalar(StdPago,
                                        Parametro("@ID", pago.ID), Parametro("@PROCESADO", pago.PROCESADO.ToString()), Parametro("@IDFACTURA", pago.IDFACTURA),
                                        Parametro("@EFECTIVO", pago.EFECTIVO), Parametro("@CHEQUEFECHA", pago.CHEQUEFECHA.ToString("yyyy-MM-dd HH:mm:ss")), Parametro("@CHEQUEMONEDA", pago.CHEQUEMONEDA),
                                        Parametro("@CHEQUEBANCO", pago.CHEQUEBANCO), Parametro("@CHEQUEMONTO", pago.CHEQUEMONTO), Parametro("@CHEQUEREFERENCIA", pago.CHEQUEREFERENCIA),
                                        Parametro("@TRANSFERENCIAFECHA", pago.TRANSFERENCIAFECHA.ToString("yyyy-MM-dd HH:mm:ss")), Parametro("@TRANSFERENCIAMONEDA", pago.TRANSFERENCIAMONEDA), Parametro("@TRANSFERENCIABANCO", pago.TRANSFERENCIABANCO),
                                        Parametro("@TRANSFERENCIAMONTO", pago.TRANSFERENCIAMONTO), Parametro("@TRANSFERENCIAREFERENCIA", pago.TRANSFERENCIAREFERENCIA), Parametro("@IdNubeFactura", IDNube),
                                        Parametro("@Eliminado", item.Eliminado.ToString()));
                                    // Each payment that gets a server identity is marked processed
                                    // locally right away, independent of how the rest of the
                                    // invoice fares.
                                    if(IDNubeFormaPago != -1)
                                    {
                                        await App.Database.PoneProcesadoFORMAPAGOsync(pago.ID,IDNubeFormaPago);
                                    }
                                    else
                                    {
                                        SeProcesoTodo = false;
                                    }
                                }
                            }
                        }
                        // The header is marked processed with its server ID only if every detail
                        // and payment succeeded. Otherwise one batch deletes the server header by
                        // IdNube and its details and payments by IdNubeFactura, and the local
                        // header stays unprocessed so a later run inserts it again.
                        if(SeProcesoTodo)
                        {
                            await App.Database.PoneProcesadoENCABEZADOAsync(item.ID, IDNube);
                        }
                        else
                        {
                            DB_SQL.EJECUTAR_LORDATRO("delete from LordaTro_Encabezado_Factura where IdNube=@IdNube;delete from LordaTro_Detalle_Factura where IdNubeFactura=@IdNube;delete from LordaTro_FORMA_PAGO where IdNubeFactura=@IdNube", Parametro("@IdNube", IDNube));
                        }
                    }


                }
            }

            // Runs after all headers, including when the local query returned null.
            await ActualizaSQLEliminadosIntgrado(mensaje);
                return true;
            
        }

        /// <summary>
        /// Syncs change registers and their cylinder detail lines. Eliminado is written as the
        /// literal 0 in the statement rather than as a parameter.
        /// </summary>
        public static async Task<bool> Escribe_Cambios(Entry mensaje)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }

            List<Cls_Registro_cambios> cambios = await App.Database.GetCambiosAsync();
            if (cambios != null)
            {
                foreach (var item in cambios)
                {
                    bool SeProcesoTodo = false;
                    var Std = "insert into LordaTro_Registro_cambios(UsuarioIntGrado, GPS, Fecha, IdDispositivo,idClienteInteGrado,Cliente,IdRutaIntegrado,Observaciones,Eliminado,Tipo)values(";
                    Std = Std + "@UsuarioIntGrado,@GPS,@Fecha,@IdDispositivo,@idClienteInteGrado,@Cliente,@IdRutaIntegrado,@Observaciones,0,@Tipo);SELECT SCOPE_IDENTITY();";
                    int IDNube = DB_SQL.EJECUTAR_LORDATROScalar(Std,
                        Parametro("@UsuarioIntGrado", item.UsuarioIntGrado), Parametro("@GPS", item.GPS), Parametro("@Fecha", item.Fecha.ToString("yyyy-MM-dd HH:mm:ss")),
                        Parametro("@IdDispositivo", item.IdDispositivo), Parametro("@idClienteInteGrado", item.idClienteInteGrado), Parametro("@Cliente", item.Cliente),
                        Parametro("@IdRutaIntegrado", item.IdRutaIntegrado), Parametro("@Observaciones", item.Observaciones), Parametro("@Tipo", item.Tipo));

                    // Before the detail lines are sent, the server identity is passed to the
                    // attachment and change-detail update calls for this local record.
                    if (IDNube != -1)
                    {
                        //ACTUALIZA RUTA FOTO
                        await App.Database.ActualizaIdnubeAdjuntoAsync(item.ID, IDNube);
                        await App.Database.ActualizaIdnubeCambiosDetalleAsync(item.ID, IDNube);
                        SeProcesoTodo = true;
                        //EJECUTA DETALE
                        var ListaDetalles = await App.Database.GetDetallesListaCambiosAsync(item.ID);
                        if (ListaDetalles != null)
                        {
                            foreach (var Detalle in ListaDetalles)
                            {
                                var StdDetalle = "insert into LordaTro_Registro_cambios_Detalles(IdNubeEncabezado, TipoCilindro, Capacidad,StatusCilindro ,CantidadCilindros)values(";
                                StdDetalle = StdDetalle + "@IdNubeEncabezado,@TipoCilindro,@Capacidad,@StatusCilindro,@CantidadCilindros)";

                                mensaje.Text = DB_SQL.EJECUTAR_LORDATRO(StdDetalle,
                                    Parametro("@IdNubeEncabezado", IDNube), Parametro("@TipoCilindro", Detalle.TipoCilindro), Parametro("@Capacidad", Detalle.Capacidad),
                                    Parametro("@StatusCilindro", Detalle.StatusCilindro), Parametro("@CantidadCilindros", Detalle.CantidadCilindros));
                                if(mensaje.Text!= "Exito")
                                    {
                                    SeProcesoTodo = false;
                                }
                            }
                        }

                        // Unlike the invoice sync, a failed detail line does not delete the server
                        // header. The local record just stays unprocessed, so the next run inserts
                        // a new header for it.
                        if(SeProcesoTodo)
                        {
                            await App.Database.PoneProcesadoRegistroCambioAsync(item.ID, IDNube);

                        }

                    }


                }
            }
            await ActualizaSQLEliminadosIntgrado(mensaje);
            return true;

        }

        /// <summary>
        /// Single-table sync of expenses and deposits. The local fields map to differently named
        /// columns: Codigo to idGasto, TipoGasto to NombreGasto, Ruta to IDRUTAINTEGRADO and
        /// IDintGrado to IDUSUARIOINTEGRADO.
        /// </summary>
        public static async Task<bool> Escribe_Gastos_SQL(Entry mensaje)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }

            List<Cls_GASTOS> gastos = await App.Database.GetGastoSinProcesarAsync();
            if (gastos != null)
            {
                foreach (var item in gastos)
                {
                    var std = "insert into LordaTro_GASTOSDEPOSITOS(idGasto,NombreGasto, Referencia, Monto, Fecha,Detalle,IDRUTAINTEGRADO ,IDUSUARIOINTEGRADO ,Compania ,Banco, Eliminado)values(";
                    std = std + "@idGasto,@NombreGasto,@Referencia,@Monto,@Fecha,@Detalle,@IDRUTAINTEGRADO,@IDUSUARIOINTEGRADO,@Compania,@Banco,@Eliminado);SELECT SCOPE_IDENTITY();";
                    var IDNube = DB_SQL.EJECUTAR_LORDATROScalar(std,
                        Parametro("@idGasto", item.Codigo), Parametro("@NombreGasto", item.TipoGasto), Parametro("@Referencia", item.NumeroReferencia),
                        Parametro("@Monto", item.monto), Parametro("@Fecha", item.fecha.ToString("yyyy-MM-dd HH:mm:ss")), Parametro("@Detalle", item.Detalle),
                        Parametro("@IDRUTAINTEGRADO", item.Ruta), Parametro("@IDUSUARIOINTEGRADO", item.IDintGrado), Parametro("@Compania", item.Compania),
                        Parametro("@Banco", item.BANCO), Parametro("@Eliminado", item.Eliminado.ToString()));
                    // Only rows that got a server identity are flagged, together with that ID; the
                    // others are retried on the next call.
                    if (IDNube != -1)
                    {
                        await App.Database.PoneProcesadoGastoAsync(item.ID, IDNube);


                    }


                }
            }

            // Returns true once internet is available, regardless of how many inserts failed.
            return true;
        }
        /// <summary>
        /// Reads the fleet rows whose PLACA equals the given value into Cls_FLOTA objects, and
        /// returns an empty list when none match.
        /// </summary>
        public static List<Cls_FLOTA> ObtenerFlotas(String VarFlota)
        {
            var flotas = new List<Cls_FLOTA>();
            var SQLString = "SELECT * FROM LordaTro_FLOTA where PLACA =@Placa";
            using (SqlConnection oConnection = new SqlConnection(DB_SQL.cadenaConexionLordaTro))
            {
                oConnection.Open();
                using (SqlCommand oCmd = new SqlCommand(SQLString, oConnection))
                {
                    oCmd.Parameters.Add(Parametro("@Placa", VarFlota));
                    using (SqlDataReader oDr = oCmd.ExecuteReader())
                        while (oDr.Read())
                        {
                            // Each "as" conversion gives null, or 0 through ??, when the column is
                            // DBNull or is not boxed as exactly that type. ID_COMPANIA, for
                            // example, must come back as a float, which is the SQL real type.
                            var flota = new Cls_FLOTA
                            {
                                ID_COMPANIA = (oDr["ID_COMPANIA"] as float?) ?? 0,
                                CODIGO = (oDr["CODIGO"] as int?) ?? 0,
                                NUMERO_UNIDAD = oDr["NUMERO_UNIDAD"] as string,
                                RESPONSABLE = oDr["RESPONSABLE"] as string,
                                PLACA = oDr["PLACA"] as string,
                                ID_TIPO = (oDr["ID_TIPO"] as int?) ?? 0,
                                ANO = oDr["ANO"] as string,
                                MODELO = oDr["MODELO"] as string,
                                FECHA_COMPRA = oDr["FECHA_COMPRA"] as string,
                                ID_RUTA = oDr["ID_RUTA"] as string,
                                CAPACIDAD = oDr["CAPACIDAD"] as string,
                                ID_UNIDAD = (oDr["ID_UNIDAD"] as int?) ?? 0,
                                MARCA = oDr["MARCA"] as string,
                                

                            };

                            flotas.Add(flota);
                        }
                }
                oConnection.Close();
                // Returning inside the using block still disposes the connection once the list is
                // handed back.
                return flotas;


            }
        }

    }
}
