/*
 * Pushes records waiting in the app's local database (App.Database) to two SQL Server catalogs,
 * and runs a few direct updates, deletes and lookups against them. Most upload methods follow one
 * path: give up with false when the device has no Internet access, read the rows still
 * unprocessed, send each row as its own parameterised statement, and mark the local row processed
 * only when the remote call reports success. Success is either a returned id other than -1 from
 * EJECUTAR_LORDATROScalar or the exact text "Exito" from EJECUTAR_LORDATRO, which is also written
 * into the caller's Entry. The direct-unload upload also sends its detail lines, removes a
 * half-sent unload from the server, then pushes local deletions through
 * ActualizaSQLEliminadosIntgrado.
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


        /// <summary>
        /// Connection string for the LORDATRO catalog. It is built by a static field initializer,
        /// so App.ServidorBD is read once, when DB_SQL is first used; changing the server later has
        /// no effect on this string.
        /// </summary>
        private static string cadenaConexionLordaTro = "Data Source=" + App.ServidorBD + ";Initial Catalog=LORDATRO; Persist Security Info=True;User ID=YOUR_DB_USER; Password= YOUR_DB_PASSWORD;";
        /// <summary>
        /// Connection string for the INTGRADO catalog, used here by ActualizaPass,
        /// ActualizaGPScliente, Getusuario and DevuelveDetalleHacienda; like the field above, it
        /// captures App.ServidorBD once.
        /// </summary>
        private static string cadenaConexion = "Data Source=" + App.ServidorBD + ";Initial Catalog=INTGRADO; Persist Security Info=True;User ID=YOUR_DB_USER; Password= YOUR_DB_PASSWORD; ";


        /// <summary>
        /// Sets the responsible person's cedula on the fleet row whose PLACA matches. When no plate
        /// matches, no row changes and nothing signals it, because the affected-row count is
        /// discarded.
        /// </summary>
        public static void AsignaFlota(string VarCedula, string varFlota)
        {
            string Instruccion = "update  LordaTro_FLOTA set RESPONSABLE  =@Cedula where PLACA= @Placa ";

            using (SqlConnection conexion = new SqlConnection(cadenaConexionLordaTro))
            {
                conexion.Open();
                using (SqlCommand comando = new SqlCommand(Instruccion, conexion))
                {
                    // A null argument becomes an empty string, so a null plate matches only rows
                    // whose PLACA is empty, never rows where it is NULL.
                    comando.Parameters.AddWithValue("@Cedula", VarCedula ?? string.Empty);
                    comando.Parameters.AddWithValue("@Placa", varFlota ?? string.Empty);
                    comando.ExecuteNonQuery();
                }
                // The using block would close the connection anyway, even when an exception skips
                // this line.
                conexion.Close();
            }
        }



        /// <summary>
        /// Uploads the local cash breakdowns (coin and note counts with their totals) that are not
        /// yet processed, one insert per row. The Entry argument is not touched here.
        /// </summary>
        public static async Task<bool> Escribe_DesgloseBilletes_SQL(Entry mensaje)
        {
            // Without Internet access nothing is read or sent and the caller gets false; every
            // other path returns true.
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                return false;
            }

            var listado = await App.Database.GetDesgloseBilletesSinProcesarAsync();

            // A null list is treated like an empty one: nothing is sent and the method still
            // returns true.
            if (listado != null)
            {

                foreach (var item in listado)
                {
                    string Instruccion = "insert into LordaTro_BilletesMonedas(UsuarioIntgrado,Fecha,Eliminado,Compania,V5,V10,V25,V50,V100,V500,VMIL,V2MIL,V5MIL,V10MIL,V20MIL,V50MIL,MontoEfectivo,MontoTotal,KMFinal )values(";
                    // SELECT SCOPE_IDENTITY() makes the batch return the identity value the insert
                    // just generated, which EJECUTAR_LORDATROScalar hands back as the row's cloud
                    // id.
                    Instruccion = Instruccion + "@UsuarioIntgrado,@Fecha,@Eliminado,@Compania,@V5,@V10,@V25,@V50,@V100,@V500,@VMIL,@V2MIL,@V5MIL,@V10MIL,@V20MIL,@V50MIL,@MontoEfectivo,@MontoTotal,@KMFinal);SELECT SCOPE_IDENTITY();";

                    // The date is sent as text in the 24-hour pattern yyyy-MM-dd HH:mm:ss, so a
                    // time of 2:07:09 PM is sent as 14:07:09 whatever the device culture.
                    int IDNube = EJECUTAR_LORDATROScalar(Instruccion,
                        Parametro("@UsuarioIntgrado", item.UsuarioIntgrado), Parametro("@Fecha", item.Fecha.ToString("yyyy-MM-dd HH:mm:ss")), Parametro("@Eliminado", item.Eliminado.ToString()),
                        Parametro("@Compania", item.Compania), Parametro("@V5", item.V5), Parametro("@V10", item.V10), Parametro("@V25", item.V25), Parametro("@V50", item.V50),
                        Parametro("@V100", item.V100), Parametro("@V500", item.V500), Parametro("@VMIL", item.VMIL), Parametro("@V2MIL", item.V2MIL), Parametro("@V5MIL", item.V5MIL),
                        Parametro("@V10MIL", item.V10MIL), Parametro("@V20MIL", item.V20MIL), Parametro("@V50MIL", item.V50MIL), Parametro("@MontoEfectivo", item.MontoEfectivo),
                        Parametro("@MontoTotal", item.MontoTotal), Parametro("@KMFinal", item.KMFinal));
                    // A result of -1 leaves the local row unprocessed. It is picked up again on
                    // the next call, so a failed insert is retried.
                    if (IDNube != -1)
                    {
                        // The cloud id is stored with the processed flag so the local row can
                        // later be tied to its server row.
                        await App.Database.PoneProcesadoDesgloseBilletesAsync(item.ID, IDNube);
                    }

                }
            }

            return true;
        }




        /// <summary>
        /// Uploads unprocessed customer visits, including the reason no purchase was made, with the
        /// same connectivity check and -1 test as the cash breakdown upload.
        /// </summary>
        public static async Task<bool> Escribe_VisitasClientes_SQL(Entry mensaje)
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                return false;
            }

            var listado = await App.Database.GetVisitasClientesSinProcesarAsync();

            if (listado != null)
            {

                foreach (var item in listado)
                {
                    string Instruccion = "insert into LordaTro_VisitasClientes(idCliente,Cliente, Fecha, GPS, MotivoNoCompra,Observaciones,IdRutaIntegrado ,idUsuarioIntgrado ,IdDispositivo)values(";
                    Instruccion = Instruccion + "@idCliente,@Cliente,@Fecha,@GPS,@MotivoNoCompra,@Observaciones,@IdRutaIntegrado,@idUsuarioIntgrado,@IdDispositivo);SELECT SCOPE_IDENTITY();";
                    int IDNube = EJECUTAR_LORDATROScalar(Instruccion,
                        Parametro("@idCliente", item.IdCliente), Parametro("@Cliente", item.Cliente), Parametro("@Fecha", item.fecha.ToString("yyyy-MM-dd HH:mm:ss")),
                        Parametro("@GPS", item.GPS), Parametro("@MotivoNoCompra", item.MotivoNoCompra), Parametro("@Observaciones", item.Observaciones),
                        Parametro("@IdRutaIntegrado", item.IdRutaIntegrado), Parametro("@idUsuarioIntgrado", item.IDintGrado), Parametro("@IdDispositivo", item.IdDispositivo));
                    if (IDNube != -1)
                    {
                        // Unlike the cash breakdown upload, only the local ID is passed when
                        // marking the visit processed; the returned cloud id is not kept.
                        await App.Database.PoneProcesadoVisitasClientesAsync(item.ID);
                    }
                }
            }

            return true;
        }





        /// <summary>
        /// Sends local tank records as updates rather than inserts, matched on idNube. The server
        /// row must already exist: when no row matches, whether "Exito" still comes back depends on
        /// EJECUTAR_LORDATRO.
        /// </summary>
        public static async Task<bool> Escribe_Registro_Tanque_SQL(Entry mensaje)
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                return false;
            }

            var listado = await App.Database.Get_Registro_Tanque_SinProcesarAsync();

            if (listado != null)
            {

                foreach (var item in listado)
                {
                    // The remote NombreNegocio column is filled from the local NombreComercial
                    // property.
                    string Instruccion = "UPDATE LordaTro_Tanques SET idCliente = @idCliente , NombreCliente = @NombreCliente, NumeroContrato = @NumeroContrato, MarcaTanque = @MarcaTanque, Posicion =@Posicion,CapacidadLitros = @CapacidadLitros" +
                                          " ,Fabricante = @Fabricante , FechaClave = @FechaClave,ContratoActivo = @ContratoActivo,EstadoTanque = @EstadoTanque,Provincia = @Provincia,GPS = @GPS" +
                                          ",Ruta = @Ruta,IdIntgrado = @IdIntgrado,IdDispositivo =@IdDispositivo,idUbicacion = @idUbicacion,NombreNegocio =@NombreNegocio where idNube = @idNube";

                    // Each row's status text overwrites mensaje.Text, so after the loop the Entry
                    // shows only the last row's result.
                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion,
                        Parametro("@idCliente", item.IdCliente), Parametro("@NombreCliente", item.NombreCliente), Parametro("@NumeroContrato", item.NumeroContrato),
                        Parametro("@MarcaTanque", item.MarcaTanque), Parametro("@Posicion", item.Posicion), Parametro("@CapacidadLitros", item.CapacidadLitros),
                        Parametro("@Fabricante", item.Fabricante), Parametro("@FechaClave", item.FechaClave.ToString("yyyy-MM-dd HH:mm:ss")), Parametro("@ContratoActivo", item.ContratoActivo),
                        Parametro("@EstadoTanque", item.EstadoTanque), Parametro("@Provincia", item.Provincia), Parametro("@GPS", item.GPS), Parametro("@Ruta", item.Ruta),
                        Parametro("@IdIntgrado", item.IdIntgrado), Parametro("@IdDispositivo", item.IdDispositivo), Parametro("@idUbicacion", item.idUbicacion),
                        Parametro("@NombreNegocio", item.NombreComercial), Parametro("@idNube", item.IdNube));

                    // The test is an exact, case-sensitive match on "Exito"; any other text leaves
                    // the tank row unprocessed for a later retry.
                    if (mensaje.Text == "Exito")
                    {
                        await App.Database.PoneProcesadoRegistroTanqueAsync(item.ID);
                    }
                }
            }

            return true;
        }






        /// <summary>
        /// Inserts customers created on the device into LordaTro_CLIENTES. The new id only decides
        /// success and is not stored locally.
        /// </summary>
        public static async Task<bool> Escribe_ClientesLordaTro_SQL(Entry mensaje)
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                return false;
            }

            var listado = await App.Database.GetClientesLordaTroSinProcesarAsync();

            if (listado != null)
            {

                foreach (var item in listado)
                {
                    string Instruccion = "insert into LordaTro_CLIENTES(TELEFONO,NOMBRE, IDENTIFICACION, TIPO_IDENTIFICACION, NOMBRE_COMERCIAL,DIRECCION,EMAIL ,DIAS_CREDITO ,LIMITE_CREDITO,GPS, RUTA, PROVINCIA,Observaciones)values(";
                    Instruccion = Instruccion + "@TELEFONO,@NOMBRE,@IDENTIFICACION,@TIPO_IDENTIFICACION,@NOMBRE_COMERCIAL,@DIRECCION,@EMAIL,@DIAS_CREDITO,@LIMITE_CREDITO,@GPS,@RUTA,@PROVINCIA,@Observaciones);SELECT SCOPE_IDENTITY();";
                    // PROVINCIA is filled from the Provincia property, which differs in case from
                    // the other upper-case properties used here.
                    int IDNube = EJECUTAR_LORDATROScalar(Instruccion,
                        Parametro("@TELEFONO", item.TELEFONO), Parametro("@NOMBRE", item.NOMBRE), Parametro("@IDENTIFICACION", item.IDENTIFICACION),
                        Parametro("@TIPO_IDENTIFICACION", item.TIPO_IDENTIFICACION), Parametro("@NOMBRE_COMERCIAL", item.NOMBRE_COMERCIAL), Parametro("@DIRECCION", item.DIRECCION),
                        Parametro("@EMAIL", item.EMAIL), Parametro("@DIAS_CREDITO", item.DIAS_CREDITO), Parametro("@LIMITE_CREDITO", item.LIMITE_CREDITO), Parametro("@GPS", item.GPS),
                        Parametro("@RUTA", item.RUTA), Parametro("@PROVINCIA", item.Provincia), Parametro("@Observaciones", item.Observaciones));
                    if (IDNube != -1)
                    {
                        await App.Database.PoneProcesadoClientesTomsAppAsync(item.ID);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sends deletions made on the device to the server for five kinds of record: expenses,
        /// change records, invoice headers, direct unloads and payment forms. Each section flags
        /// the matching server row ELIMINADO=1 and, only when the result is "Exito", marks the
        /// local row processed through EliminadoPoneProcesadsync with the local table name and key
        /// column. Sections run in this order and do not stop when one fails.
        /// </summary>
        public static async Task<bool> ActualizaSQLEliminadosIntgrado(Entry mensaje)
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                return false;
            }

            //ACTUALIZA GASTOS DE INTGRADO A SQL
            var listado = await App.Database.GetGastoSinProcesarEliminadoAsync();

            if (listado != null)
            {

                //GASTOS sqlite Cls_GASTOS
                foreach (var item in listado)
                {
                    // Expenses are matched on both IdNube and compania, so a row with the same
                    // cloud id under another company is left alone.
                    string Instruccion = "UPDATE LordaTro_GASTOSDEPOSITOS  SET ELIMINADO=1 WHERE IdNube=@IdNube and compania=@Compania";

                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion, Parametro("@IdNube", item.IdNubeFinal), Parametro("@Compania", item.Compania));

                    if (mensaje.Text == "Exito")
                    {
                        await App.Database.EliminadoPoneProcesadsync(item.ID, "Cls_GASTOS", "ID");
                    }
                }
            }


            // Change records are matched on the server's ID column rather than IdNube, using the
            // local IdNubeFinal value.
            var listadocambios = await App.Database.Get_Registro_cambios_SinProcesarEliminadoAsync();

            if (listadocambios != null)
            {

                //Registro CAMBIOS sqlite Cls_Registro_cambios
                foreach (var item in listadocambios)
                {
                    string Instruccion = "UPDATE LordaTro_Registro_cambios  SET ELIMINADO=1 WHERE ID=" + item.IdNubeFinal.ToString();

                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion);

                    if (mensaje.Text == "Exito")
                    {
                        await App.Database.EliminadoPoneProcesadsync(item.ID, "Cls_Registro_cambios", "ID");
                    }
                }
            }


            //ACTUALIZA ENCBZADO FACTURA ELIMINADO
            var listadoENCABEZADO = await App.Database.GetENCABEZADOSinSinProcesarEliminadoAsync();

            if (listadoENCABEZADO != null)
            {

                foreach (var item in listadoENCABEZADO)
                {
                    // Besides the deletion flag, the invoice header's bitacora text is overwritten
                    // with the local value.
                    string Instruccion = "UPDATE LordaTro_ENCABEZADO_FACTURA  SET ELIMINADO=1, bitacora=@bitacora WHERE IdNube=@IdNube";

                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion, Parametro("@bitacora", item.bitacora), Parametro("@IdNube", item.IdNubeFinal));

                    if (mensaje.Text == "Exito")
                    {
                        await App.Database.EliminadoPoneProcesadsync(item.ID, "Cls_ENCABEZADO_FACTURA", "ID");
                    }
                }
            }


            //ACTUALIZA DESCARGAS ELIMINADO
            var listadoDescarga = await App.Database.GetDESCARGASinSinProcesarEliminadoAsync();

            if (listadoDescarga != null)
            {

                foreach (var item in listadoDescarga)
                {
                    string Instruccion = "UPDATE LordaTro_Descarga_Directa  SET ELIMINADO=1 WHERE IdNube=" + item.IdNubeFinal.ToString();

                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion);

                    if (mensaje.Text == "Exito")
                    {
                        await App.Database.EliminadoPoneProcesadsync(item.ID, "Cls_Descarga_Directa", "ID");
                    }
                }
            }


            //ACTUALIZA FORMA PAGO ELIMINADO
            var listadoFormaPagoEliminado = await App.Database.GetFORMA_PAGOSinSinProcesarEliminadoAsync();

            if (listadoFormaPagoEliminado != null)
            {

                foreach (var item in listadoFormaPagoEliminado)
                {
                    // The deleted payment row also gets the local amounts, banks and references
                    // written over the server values, in the same statement that sets ELIMINADO.
                    string Instruccion = "UPDATE LordaTro_FORMA_PAGO SET  EFECTIVO=@EFECTIVO,CHEQUEMONTO=@CHEQUEMONTO,TRANSFERENCIAMONTO=@TRANSFERENCIAMONTO,TRANSFERENCIAREFERENCIA=@TRANSFERENCIAREFERENCIA,CHEQUEREFERENCIA=@CHEQUEREFERENCIA,TRANSFERENCIABANCO=@TRANSFERENCIABANCO,CHEQUEBANCO =@CHEQUEBANCO, " +
                        "ELIMINADO=1 WHERE IdNube=@IdNube";

                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion,
                        Parametro("@EFECTIVO", item.EFECTIVO), Parametro("@CHEQUEMONTO", item.CHEQUEMONTO), Parametro("@TRANSFERENCIAMONTO", item.TRANSFERENCIAMONTO),
                        Parametro("@TRANSFERENCIAREFERENCIA", item.TRANSFERENCIAREFERENCIA), Parametro("@CHEQUEREFERENCIA", item.CHEQUEREFERENCIA),
                        Parametro("@TRANSFERENCIABANCO", item.TRANSFERENCIABANCO), Parametro("@CHEQUEBANCO", item.CHEQUEBANCO), Parametro("@IdNube", item.IdNubeFinal));

                    if (mensaje.Text == "Exito")
                    {
                        await App.Database.EliminadoPoneProcesadsync(item.ID, "Cls_FORMA_PAGO", "ID");
                    }
                }
            }




            // True is returned even when some rows failed; those stay unprocessed locally and are
            // sent again on the next call.
            return true;
        }





        /// <summary>
        /// Inserts every invoice detail row that GetDetalleFacturasync returns, keeping the local
        /// ID as the server ID. This method has no connectivity check and marks nothing processed
        /// locally.
        /// </summary>
        public static async Task<bool> Escribe_Detalle_Factura_SQL(Entry mensaje)
        {
            var listado = await App.Database.GetDetalleFacturasync();

            if (listado != null)
            {

                foreach (var item in listado)
                {



                    string Instruccion = "insert into LordaTro_Detalle_Factura(ID, IDFACTURA, PROCESADO, CODIGOPRODUCTO, NOMBREPRODUCTO, CANTIDAD,PRECIOVENTA ,TOTAL ,EQUIVALENCIA ,CANTIDADREFERENCIA ,DESCUENTONOMINAL ,ContadorInicialA ,ContadorFinalA ,ContadorInicialB ,ContadorFinalB ,PORCENTAJEIVA )values(";

                    Instruccion = Instruccion + "@ID,@IDFACTURA,@PROCESADO,@CODIGOPRODUCTO,@NOMBREPRODUCTO,@CANTIDAD,@PRECIOVENTA,@TOTAL,@EQUIVALENCIA,@CANTIDADREFERENCIA,@DESCUENTONOMINAL,@ContadorInicialA,@ContadorFinalA,@ContadorInicialB,@ContadorFinalB,@PORCENTAJEIVA)";




                    // The status text is overwritten per row, so mensaje.Text ends holding only
                    // the last row's result, and no row's result changes what happens next.
                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion,
                        Parametro("@ID", item.ID), Parametro("@IDFACTURA", item.IDFACTURA), Parametro("@PROCESADO", item.PROCESADO.ToString()),
                        Parametro("@CODIGOPRODUCTO", item.CODIGOPRODUCTO), Parametro("@NOMBREPRODUCTO", item.NOMBREPRODUCTO), Parametro("@CANTIDAD", item.CANTIDAD),
                        Parametro("@PRECIOVENTA", item.PRECIOVENTA), Parametro("@TOTAL", item.TOTAL), Parametro("@EQUIVALENCIA", item.EQUIVALENCIA),
                        Parametro("@CANTIDADREFERENCIA", item.CANTIDADREFERENCIA), Parametro("@DESCUENTONOMINAL", item.DESCUENTONOMINAL), Parametro("@ContadorInicialA", item.ContadorInicialA),
                        Parametro("@ContadorFinalA", item.ContadorFinalA), Parametro("@ContadorInicialB", item.ContadorInicialB), Parametro("@ContadorFinalB", item.ContadorFinalB),
                        Parametro("@PORCENTAJEIVA", item.PORCENTAJEIVA));
                }
            }

            return true;
        }


        /// <summary>
        /// Inserts every payment-form row from GetFORMA_PAGOAsync with its local ID. It has no
        /// connectivity check and marks no local row processed.
        /// </summary>
        public static async Task<bool> Escribe_Forma_Pago_Factura_SQL(Entry mensaje)
        {
            var listado = await App.Database.GetFORMA_PAGOAsync();

            if (listado != null)
            {

                foreach (var item in listado)
                {




                    string Instruccion = "insert into LordaTro_FORMA_PAGO(ID, PROCESADO, IDFACTURA,  EFECTIVO, CHEQUEFECHA , CHEQUEMONEDA ,CHEQUEBANCO  ,CHEQUEMONTO  ,CHEQUEREFERENCIA  ,TRANSFERENCIAFECHA  ,TRANSFERENCIAMONEDA  ,TRANSFERENCIABANCO  ,TRANSFERENCIAMONTO  ,TRANSFERENCIAREFERENCIA )values(";

                    Instruccion = Instruccion + "@ID,@PROCESADO,@IDFACTURA,@EFECTIVO,@CHEQUEFECHA,@CHEQUEMONEDA,@CHEQUEBANCO,@CHEQUEMONTO,@CHEQUEREFERENCIA,@TRANSFERENCIAFECHA,@TRANSFERENCIAMONEDA,@TRANSFERENCIABANCO,@TRANSFERENCIAMONTO,@TRANSFERENCIAREFERENCIA)";




                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion,
                        Parametro("@ID", item.ID), Parametro("@PROCESADO", item.PROCESADO.ToString()), Parametro("@IDFACTURA", item.IDFACTURA),
                        Parametro("@EFECTIVO", item.EFECTIVO), Parametro("@CHEQUEFECHA", item.CHEQUEFECHA.ToString()), Parametro("@CHEQUEMONEDA", item.CHEQUEMONEDA),
                        Parametro("@CHEQUEBANCO", item.CHEQUEBANCO), Parametro("@CHEQUEMONTO", item.CHEQUEMONTO), Parametro("@CHEQUEREFERENCIA", item.CHEQUEREFERENCIA),
                        Parametro("@TRANSFERENCIAFECHA", item.TRANSFERENCIAFECHA.ToString()), Parametro("@TRANSFERENCIAMONEDA", item.TRANSFERENCIAMONEDA), Parametro("@TRANSFERENCIABANCO", item.TRANSFERENCIABANCO),
                        Parametro("@TRANSFERENCIAMONTO", item.TRANSFERENCIAMONTO), Parametro("@TRANSFERENCIAREFERENCIA", item.TRANSFERENCIAREFERENCIA));

                }
            }

            return true;
        }










        /// <summary>
        /// Changes a user's password in SEG_USUARIOS only when both the cedula and the current
        /// password match. A wrong current password updates zero rows, and since the method returns
        /// nothing, the caller cannot tell this from success.
        /// </summary>
        public static void ActualizaPass(string varCedula, string VarPASS, string VarNewPass)
        {
            string Instruccion = "update  SEG_USUARIOS set PASSWORD  =@NuevoPass where CEDULA= @Cedula  and PASSWORD =@Pass";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (SqlCommand comando = new SqlCommand(Instruccion, conexion))
                {
                    comando.Parameters.AddWithValue("@NuevoPass", VarNewPass ?? string.Empty);
                    comando.Parameters.AddWithValue("@Cedula", varCedula ?? string.Empty);
                    comando.Parameters.AddWithValue("@Pass", VarPASS ?? string.Empty);
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }


        /// <summary>
        /// Writes GPS coordinates to the INTGRADO customer whose CODIGO matches; a null code or GPS
        /// value is sent as an empty string.
        /// </summary>
        public static void ActualizaGPScliente(string VarCodigo, string VarGps)
        {
            string Instruccion = "update  CTG_CLIENTES set CoordenadasGPS  =@Gps where CODIGO= @Codigo";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (SqlCommand comando = new SqlCommand(Instruccion, conexion))
                {
                    comando.Parameters.AddWithValue("@Gps", VarGps ?? string.Empty);
                    comando.Parameters.AddWithValue("@Codigo", VarCodigo ?? string.Empty);
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }


        /// <summary>
        /// Deletes tank rows outright. A row is removed only when both the serial and the customer
        /// id match, so the same serial under another customer survives.
        /// </summary>
        public static void EliminaTanqueSQL(string VarSerie, string IdCliente)
        {
            string Instruccion = "DELETE FROM LordaTro_Tanques  where SerieTanque = @Serie AND IdCliente =@IdCliente";

            using (SqlConnection conexion = new SqlConnection(cadenaConexionLordaTro))
            {
                conexion.Open();
                using (SqlCommand comando = new SqlCommand(Instruccion, conexion))
                {
                    comando.Parameters.AddWithValue("@Serie", VarSerie ?? string.Empty);
                    comando.Parameters.AddWithValue("@IdCliente", IdCliente ?? string.Empty);
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }


        /// <summary>
        /// Flags an expense as deleted on the server by its cloud id, then removes the local copy.
        /// The server update runs first: if it throws, the local delete is never reached.
        /// </summary>
        public static void EliminaGastoSQL(int VarIDNUBE)
        {
            // The id is an int, so its ToString() yields only digits and a minus sign in the
            // statement text.
            string Instruccion = "UPDATE  LordaTro_GASTOSDEPOSITOS SET Eliminado=1 where idNube = " + VarIDNUBE.ToString();

            using (SqlConnection conexion = new SqlConnection(cadenaConexionLordaTro))
            {
                conexion.Open();
                using (SqlCommand comando = new SqlCommand(Instruccion, conexion))
                {
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }

            // Wait() blocks the calling thread until the local delete completes, and an error from
            // that task surfaces as an AggregateException.
            App.Database.EliminarGastosqlite(VarIDNUBE).Wait();

        }
        public static void version(string Version)
        {
            string Instruccion = "select * from LordaTro_Parametros  where VALOR = @Valor";

            using (SqlConnection conexion = new SqlConnection(cadenaConexionLordaTro))
            {
                conexion.Open();
                using (SqlCommand comando = new SqlCommand(Instruccion, conexion))
                {
                    comando.Parameters.AddWithValue("@Valor", Version ?? string.Empty);
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }


        /// <summary>
        /// Runs the SEG_USUARIOS lookup for the given cedula and password on the INTGRADO catalog,
        /// with both values sent as parameters and nulls sent as empty strings.
        /// </summary>
        public static void Getusuario(string varCedula, string VarPASS)
        {
            string Instruccion = "select * FROM SEG_USUARIOS where CEDULA= @Cedula  and PASSWORD =@Pass";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (SqlCommand comando = new SqlCommand(Instruccion, conexion))
                {
                    comando.Parameters.AddWithValue("@Cedula", varCedula ?? string.Empty);
                    comando.Parameters.AddWithValue("@Pass", VarPASS ?? string.Empty);
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }


        /// <summary>
        /// Uploads each unprocessed direct unload as a header plus its detail lines, treating the
        /// pair as one unit. A header is marked processed locally only when it and every one of its
        /// details reached the server. Otherwise the server copy is deleted so the next call can
        /// send it again from scratch. The local deletions are pushed after the loop.
        /// </summary>
        public static async Task<bool> Escribe_Descarga_Directa_Factura_SQL(Entry mensaje)
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                return false;
            }

            var listado = await App.Database.GetDescargaSinProcesarAsync();

            if (listado != null)
            {

                foreach (var item in listado)
                {
                    // Reset for each header; it becomes true only after the header insert returned
                    // a cloud id.
                    bool SeProcesoTodo = false;

                    string Instruccion = "insert into LordaTro_Descarga_Directa(ID,PROCESADO,FECHA,idClienteInteGrado,IdRutaIntegrado ,Cliente ,NombreComercial,CedulaCliente,TOM,idUsuarioInteGrado ,IdDispositivo ,Compania,GPS,InicialA,FinalA, PorcentajeInicial,PorcentajeFinal,Motivo,SerieTanque, Eliminado)values(";
                    Instruccion = Instruccion + "@ID,@PROCESADO,@FECHA,@idClienteInteGrado,@IdRutaIntegrado,@Cliente,@NombreComercial,@CedulaCliente,@TOM,@idUsuarioInteGrado,@IdDispositivo,@Compania,@GPS,@InicialA,@FinalA,@PorcentajeInicial,@PorcentajeFinal,@Motivo,@SerieTanque,@Eliminado);SELECT SCOPE_IDENTITY();";

                    int IDNube = EJECUTAR_LORDATROScalar(Instruccion,
                        Parametro("@ID", item.ID), Parametro("@PROCESADO", item.PROCESADO.ToString()), Parametro("@FECHA", item.FECHA.ToString("yyyy-MM-dd HH:mm:ss")),
                        Parametro("@idClienteInteGrado", item.IDCLIENTEINTEGRADO), Parametro("@IdRutaIntegrado", item.IDRUTAINTEGRADO), Parametro("@Cliente", item.CLIENTE),
                        Parametro("@NombreComercial", item.NOMBRECOMERCIAL), Parametro("@CedulaCliente", item.CedulaCliente), Parametro("@TOM", item.TOM),
                        Parametro("@idUsuarioInteGrado", item.IDUSUARIOINTEGRADO), Parametro("@IdDispositivo", item.IDDISPOSITIVO), Parametro("@Compania", item.Compania),
                        Parametro("@GPS", item.GPS), Parametro("@InicialA", item.InicialA), Parametro("@FinalA", item.FinalA), Parametro("@PorcentajeInicial", item.PorcentajeInicial),
                        Parametro("@PorcentajeFinal", item.PorcentajeFinal), Parametro("@Motivo", item.Motivo), Parametro("@SerieTanque", item.SerieTanque),
                        Parametro("@Eliminado", item.Eliminado.ToString()));

                    // Escribe_Info_Inicial_SQL runs after every header insert, before the -1 test,
                    // so it runs even when the header failed.
                    await Escribe_Info_Inicial_SQL(mensaje);

                    if (IDNube != -1)
                    {
                        SeProcesoTodo = true;

                        // Details are read by the local header ID, but each one is sent with the
                        // new cloud id in IdNubeFactura, which links them on the server.
                        var listadoDetalle = await App.Database.GetDetalleDescargaAsync(item.ID);

                        if (listadoDetalle != null)
                        {
                            foreach (var detalle in listadoDetalle)
                            {
                                string InstruccionDetalle = "insert into LordaTro_DetalleDescargaDirecta(id, idFactura, procesado, CodigoProducto, NombreProducto, Cantidad,PRECIOVENTA ,TOTAL ,EQUIVALENCIA ,CANTIDADREFERENCIA ,DESCUENTONOMINAL  ,PORCENTAJEIVA, IdNubeFactura, Eliminado)values(";
                                InstruccionDetalle = InstruccionDetalle + "@id,@idFactura,@procesado,@CodigoProducto,@NombreProducto,@Cantidad,@PRECIOVENTA,@TOTAL,@EQUIVALENCIA,@CANTIDADREFERENCIA,@DESCUENTONOMINAL,@PORCENTAJEIVA,@IdNubeFactura,@Eliminado)";

                                // The detail's Eliminado flag is copied from its header, not from
                                // the detail itself.
                                mensaje.Text = EJECUTAR_LORDATRO(InstruccionDetalle,
                                    Parametro("@id", detalle.ID), Parametro("@idFactura", detalle.IDDESCARGADIRECTA), Parametro("@procesado", detalle.PROCESADO.ToString()),
                                    Parametro("@CodigoProducto", detalle.CODIGOPRODUCTO), Parametro("@NombreProducto", detalle.NOMBREPRODUCTO), Parametro("@Cantidad", detalle.CANTIDAD),
                                    Parametro("@PRECIOVENTA", detalle.PRECIOVENTA), Parametro("@TOTAL", detalle.TOTAL), Parametro("@EQUIVALENCIA", detalle.EQUIVALENCIA),
                                    Parametro("@CANTIDADREFERENCIA", detalle.CANTIDADREFERENCIA), Parametro("@DESCUENTONOMINAL", detalle.DESCUENTONOMINAL), Parametro("@PORCENTAJEIVA", detalle.PORCENTAJEIVA),
                                    Parametro("@IdNubeFactura", IDNube), Parametro("@Eliminado", item.Eliminado.ToString()));

                                // A failed detail does not stop the loop; the remaining details
                                // are still inserted and are later removed along with the header.
                                if (mensaje.Text != "Exito")
                                {
                                    SeProcesoTodo = false;
                                }
                            }
                        }

                        if (SeProcesoTodo)
                        {
                            // The cloud id is stored locally with the processed flag.
                            await App.Database.PoneProcesadoDESCARGAAsync(item.ID, IDNube);
                        }
                        else
                        {
                            // Undoes a partial upload. If header 57 was inserted but the second of
                            // three details did not return "Exito", the batch deletes the header
                            // with IdNube 57 and all details whose IdNubeFactura is 57, including
                            // those that succeeded. The local row stays unprocessed, and the
                            // result of this delete is not checked.
                            EJECUTAR_LORDATRO("delete from LordaTro_Descarga_Directa where IdNube=@IdNube;delete from LordaTro_DetalleDescargaDirecta where IdNubeFactura=@IdNube", Parametro("@IdNube", IDNube));
                        }
                    }
                }
            }

            // Runs once after all unloads, even when there were none, so deletions recorded on the
            // device are sent on every call that got past the connectivity check.
            await ActualizaSQLEliminadosIntgrado(mensaje);

            return true;
        }


        /// <summary>
        /// Reads the detail lines of one INTGRADO billing document, matched on
        /// ID_CODIGO_FACTURACION, into Cls_DETALLE_FACTURA objects with only product code,
        /// quantity, price and total filled in. If no row matches, an empty list is returned, never
        /// null.
        /// </summary>
        public static List<Cls_DETALLE_FACTURA> DevuelveDetalleHacienda(string varCodigo)
        {
            List<Cls_DETALLE_FACTURA> listado = new List<Cls_DETALLE_FACTURA>();
            string Instruccion = "select * from PR_FACTURACION_DETALLE where ID_CODIGO_FACTURACION = @Codigo";

            using (SqlConnection conexion = new SqlConnection(cadenaConexion))
            {
                conexion.Open();
                using (SqlCommand comando = new SqlCommand(Instruccion, conexion))
                {
                    comando.Parameters.AddWithValue("@Codigo", varCodigo ?? string.Empty);
                    using (SqlDataReader lector = comando.ExecuteReader())
                    {
                        while (lector.Read())
                        {
                            // The quantity goes into CANTIDAD_HACIENDA, not CANTIDAD. A database
                            // NULL yields a null code, while each numeric column falls back to 0
                            // when it is NULL and also when its value is not boxed as a double,
                            // for example a decimal column.
                            Cls_DETALLE_FACTURA detalle = new Cls_DETALLE_FACTURA()
                            {
                                CODIGOPRODUCTO = lector["ID_ARTICULO_SERVICIO"] as string,
                                CANTIDAD_HACIENDA = (lector["CANTIDAD"] as double?) ?? 0,
                                PRECIOVENTA = (lector["PRECIO_VENTA"] as double?) ?? 0,
                                TOTAL = (lector["TOTAL"] as double?) ?? 0
                            };
                            listado.Add(detalle);
                        }
                    }
                }
                conexion.Close();
                // The return happens inside the using block, so the connection is disposed right
                // after the list is handed back.
                return listado;
            }
        }


    }
}
