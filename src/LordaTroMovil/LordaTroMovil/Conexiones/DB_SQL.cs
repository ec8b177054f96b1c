using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace LordaTro.Clases
{
    public static partial class DB_SQL
    {


        private static string cadenaConexionLordaTro = "Data Source=" + App.ServidorBD + ";Initial Catalog=LORDATRO; Persist Security Info=True;User ID=YOUR_DB_USER; Password= YOUR_DB_PASSWORD;";
        private static string cadenaConexion = "Data Source=" + App.ServidorBD + ";Initial Catalog=INTGRADO; Persist Security Info=True;User ID=YOUR_DB_USER; Password= YOUR_DB_PASSWORD; ";


        public static void AsignaFlota(string VarCedula, string varFlota)
        {
            string Instruccion = "update  LordaTro_FLOTA set RESPONSABLE  =@Cedula where PLACA= @Placa ";

            using (SqlConnection conexion = new SqlConnection(cadenaConexionLordaTro))
            {
                conexion.Open();
                using (SqlCommand comando = new SqlCommand(Instruccion, conexion))
                {
                    comando.Parameters.AddWithValue("@Cedula", VarCedula ?? string.Empty);
                    comando.Parameters.AddWithValue("@Placa", varFlota ?? string.Empty);
                    comando.ExecuteNonQuery();
                }
                conexion.Close();
            }
        }



        public static async Task<bool> Escribe_DesgloseBilletes_SQL(Entry mensaje)
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                return false;
            }

            var listado = await App.Database.GetDesgloseBilletesSinProcesarAsync();

            if (listado != null)
            {

                foreach (var item in listado)
                {
                    string Instruccion = "insert into LordaTro_BilletesMonedas(UsuarioIntgrado,Fecha,Eliminado,Compania,V5,V10,V25,V50,V100,V500,VMIL,V2MIL,V5MIL,V10MIL,V20MIL,V50MIL,MontoEfectivo,MontoTotal,KMFinal )values(";
                    Instruccion = Instruccion + item.UsuarioIntgrado + ",'" + item.Fecha.ToString("yyyy-MM-dd HH:mm:ss") + "', '" + item.Eliminado.ToString() + "', '" + item.Compania + "'," + item.V5.ToString() + "," + item.V10.ToString() + "," + item.V25.ToString() + "," + item.V50.ToString() + "," + item.V100.ToString() + "," + item.V500.ToString() + "," + item.VMIL.ToString() + "," + item.V2MIL.ToString() + "," + item.V5MIL.ToString() + "," + item.V10MIL.ToString() + "," + item.V20MIL.ToString() + "," + item.V50MIL.ToString() + "," + item.MontoEfectivo.ToString() + "," + item.MontoTotal.ToString() + "," + item.KMFinal.ToString() + ");SELECT SCOPE_IDENTITY();";

                    int IDNube = EJECUTAR_LORDATROScalar(Instruccion);
                    if (IDNube != -1)
                    {
                        await App.Database.PoneProcesadoDesgloseBilletesAsync(item.ID, IDNube);
                    }

                }
            }

            return true;
        }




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
                    Instruccion = Instruccion + "'" + item.IdCliente + "','" + item.Cliente + "','" + item.fecha.ToString("yyyy-MM-dd HH:mm:ss") + "', '" + item.GPS + "', '" + item.MotivoNoCompra + "','" + item.Observaciones + "','" + item.IdRutaIntegrado + "','" + item.IDintGrado + "','" + item.IdDispositivo + "');SELECT SCOPE_IDENTITY();";
                    int IDNube = EJECUTAR_LORDATROScalar(Instruccion);
                    if (IDNube != -1)
                    {
                        await App.Database.PoneProcesadoVisitasClientesAsync(item.ID);
                    }
                }
            }

            return true;
        }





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
                    string Instruccion = "UPDATE LordaTro_Tanques SET idCliente = '" + item.IdCliente + "' , NombreCliente = '" + item.NombreCliente + "', NumeroContrato = '" +
                                          item.NumeroContrato + "', MarcaTanque = '" + item.MarcaTanque + "', Posicion ='" + item.Posicion + "',CapacidadLitros = " + item.CapacidadLitros.ToString() +
                                          " ,Fabricante = '" + item.Fabricante + "' , FechaClave = '" + item.FechaClave.ToString("yyyy-MM-dd HH:mm:ss") + "',ContratoActivo = '"
                                          + item.ContratoActivo + "',EstadoTanque = '" + item.EstadoTanque + "',Provincia = '" + item.Provincia + "',GPS = '" + item.GPS +
                                          "',Ruta = '" + item.Ruta + "',IdIntgrado = '" + item.IdIntgrado + "',IdDispositivo ='" + item.IdDispositivo + "',idUbicacion = " + item.idUbicacion.ToString() +
                                          ",NombreNegocio ='" + item.NombreComercial + "' where idNube = " + item.IdNube.ToString();

                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion);

                    if (mensaje.Text == "Exito")
                    {
                        await App.Database.PoneProcesadoRegistroTanqueAsync(item.ID);
                    }
                }
            }

            return true;
        }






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
                    Instruccion = Instruccion + "'" + item.TELEFONO + "','" + item.NOMBRE + "','" + item.IDENTIFICACION + "', '" + item.TIPO_IDENTIFICACION + "', '" + item.NOMBRE_COMERCIAL + "','" + item.DIRECCION + "','" + item.EMAIL + "'," + item.DIAS_CREDITO.ToString() + "," + item.LIMITE_CREDITO.ToString() + ",'" + item.GPS + "','" + item.RUTA + "','" + item.Provincia + "','" + item.Observaciones + "');SELECT SCOPE_IDENTITY();";
                    int IDNube = EJECUTAR_LORDATROScalar(Instruccion);
                    if (IDNube != -1)
                    {
                        await App.Database.PoneProcesadoClientesTomsAppAsync(item.ID);
                    }
                }
            }

            return true;
        }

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
                    string Instruccion = "UPDATE LordaTro_GASTOSDEPOSITOS  SET ELIMINADO=1 WHERE IdNube=" + item.IdNubeFinal.ToString() + " and compania=" + item.Compania;

                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion);

                    if (mensaje.Text == "Exito")
                    {
                        await App.Database.EliminadoPoneProcesadsync(item.ID, "Cls_GASTOS", "ID");
                    }
                }
            }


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
                    string Instruccion = "UPDATE LordaTro_ENCABEZADO_FACTURA  SET ELIMINADO=1, bitacora='" + item.bitacora + "' WHERE IdNube=" + item.IdNubeFinal.ToString();

                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion);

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
                    string Instruccion = "UPDATE LordaTro_FORMA_PAGO SET  EFECTIVO=" + item.EFECTIVO.ToString() + ",CHEQUEMONTO=" + item.CHEQUEMONTO.ToString() + ",TRANSFERENCIAMONTO=" + item.TRANSFERENCIAMONTO.ToString() + ",TRANSFERENCIAREFERENCIA='" + item.TRANSFERENCIAREFERENCIA + "',CHEQUEREFERENCIA='" + item.CHEQUEREFERENCIA + "',TRANSFERENCIABANCO='" + item.TRANSFERENCIABANCO + "',CHEQUEBANCO ='" + item.CHEQUEBANCO + "', " +
                        "ELIMINADO=1 WHERE IdNube=" + item.IdNubeFinal.ToString();

                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion);

                    if (mensaje.Text == "Exito")
                    {
                        await App.Database.EliminadoPoneProcesadsync(item.ID, "Cls_FORMA_PAGO", "ID");
                    }
                }
            }




            return true;
        }





        public static async Task<bool> Escribe_Detalle_Factura_SQL(Entry mensaje)
        {
            var listado = await App.Database.GetDetalleFacturasync();

            if (listado != null)
            {

                foreach (var item in listado)
                {



                    string Instruccion = "insert into LordaTro_Encabezado_Factura(ID, IDFACTURA, PROCESADO, CODIGOPRODUCTO, NOMBREPRODUCTO, CANTIDAD,PRECIOVENTA ,TOTAL ,EQUIVALENCIA ,CANTIDADREFERENCIA ,DESCUENTONOMINAL ,ContadorInicialA ,ContadorFinalA ,ContadorInicialB ,ContadorFinalB ,PORCENTAJEIVA )values(";

                    Instruccion = Instruccion + item.ID.ToString() + "," + item.IDFACTURA.ToString() + ",'" + item.PROCESADO.ToString() + "','" + item.CODIGOPRODUCTO + "','" + item.NOMBREPRODUCTO + "'," + item.CANTIDAD.ToString() + "," + item.PRECIOVENTA.ToString() + "," + item.TOTAL.ToString() + ",'" + item.EQUIVALENCIA + "'," + item.CANTIDADREFERENCIA.ToString() + "," + item.DESCUENTONOMINAL.ToString() + "," + item.ContadorInicialA.ToString() + "," + item.ContadorFinalA.ToString() + "," + item.ContadorInicialB.ToString() + "," + item.ContadorFinalB.ToString() + "," + item.PORCENTAJEIVA.ToString() + ")";




                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion);
                }
            }

            return true;
        }


        public static async Task<bool> Escribe_Forma_Pago_Factura_SQL(Entry mensaje)
        {
            var listado = await App.Database.GetFORMA_PAGOAsync();

            if (listado != null)
            {

                foreach (var item in listado)
                {




                    string Instruccion = "insert into LordaTro_Encabezado_Factura(ID, PROCESADO, IDFACTURA,  EFECTIVO, CHEQUEFECHA , CHEQUEMONEDA ,CHEQUEBANCO  ,CHEQUEMONTO  ,CHEQUEREFERENCIA  ,TRANSFERENCIAFECHA  ,TRANSFERENCIAMONEDA  ,TRANSFERENCIABANCO  ,TRANSFERENCIAMONTO  ,TRANSFERENCIAREFERENCIA )values(";

                    Instruccion = Instruccion + item.ID.ToString() + ",'" + item.PROCESADO.ToString() + "'," + item.IDFACTURA.ToString() + "," + item.EFECTIVO.ToString() + ",'" + item.CHEQUEFECHA.ToString() + "','" + item.CHEQUEMONEDA + "','" + item.CHEQUEBANCO + "'," + item.CHEQUEMONTO.ToString() + ",'" + item.CHEQUEREFERENCIA + "','" + item.TRANSFERENCIAFECHA.ToString() + "','" + item.TRANSFERENCIAMONEDA + "','" + item.TRANSFERENCIABANCO + "'," + item.TRANSFERENCIAMONTO.ToString() + ",'" + item.TRANSFERENCIAREFERENCIA + "')";




                    mensaje.Text = EJECUTAR_LORDATRO(Instruccion);

                }
            }

            return true;
        }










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


        public static void EliminaGastoSQL(int VarIDNUBE)
        {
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
                    bool SeProcesoTodo = false;

                    string Instruccion = "insert into LordaTro_Descarga_Directa(ID,PROCESADO,FECHA,idClienteInteGrado,IdRutaIntegrado ,Cliente ,NombreComercial,CedulaCliente,TOM,idUsuarioInteGrado ,IdDispositivo ,Compania,GPS,InicialA,FinalA, PorcentajeInicial,PorcentajeFinal,Motivo,SerieTanque, Eliminado)values(";
                    Instruccion = Instruccion + item.ID.ToString() + ",'" + item.PROCESADO.ToString() + "','" + item.FECHA.ToString("yyyy-MM-dd HH:mm:ss") + "','" + item.IDCLIENTEINTEGRADO + "','" + item.IDRUTAINTEGRADO + "','" + item.CLIENTE + "','" + item.NOMBRECOMERCIAL + "','" + item.CedulaCliente + "','" + item.TOM + "','" + item.IDUSUARIOINTEGRADO + "','" + item.IDDISPOSITIVO + "','" + item.Compania + "','" + item.GPS + "'," + item.InicialA.ToString() + "," + item.FinalA.ToString() + "," + item.PorcentajeInicial.ToString() + "," + item.PorcentajeFinal.ToString() + ",'" + item.Motivo + "','" + item.SerieTanque + "','" + item.Eliminado.ToString() + "');SELECT SCOPE_IDENTITY();";

                    int IDNube = EJECUTAR_LORDATROScalar(Instruccion);

                    await Escribe_Info_Inicial_SQL(mensaje);

                    if (IDNube != -1)
                    {
                        SeProcesoTodo = true;

                        var listadoDetalle = await App.Database.GetDetalleDescargaAsync(item.ID);

                        if (listadoDetalle != null)
                        {
                            foreach (var detalle in listadoDetalle)
                            {
                                string InstruccionDetalle = "insert into LordaTro_DetalleDescargaDirecta(id, idFactura, procesado, CodigoProducto, NombreProducto, Cantidad,PRECIOVENTA ,TOTAL ,EQUIVALENCIA ,CANTIDADREFERENCIA ,DESCUENTONOMINAL  ,PORCENTAJEIVA, IdNubeFactura, Eliminado)values(";
                                InstruccionDetalle = InstruccionDetalle + detalle.ID.ToString() + "," + detalle.IDDESCARGADIRECTA.ToString() + ",'" + detalle.PROCESADO.ToString() + "','" + detalle.CODIGOPRODUCTO + "','" + detalle.NOMBREPRODUCTO + "'," + detalle.CANTIDAD.ToString() + "," + detalle.PRECIOVENTA.ToString() + "," + detalle.TOTAL.ToString() + ",'" + detalle.EQUIVALENCIA + "'," + detalle.CANTIDADREFERENCIA.ToString() + "," + detalle.DESCUENTONOMINAL.ToString() + "," + detalle.PORCENTAJEIVA.ToString() + "," + IDNube.ToString() + ",'" + item.Eliminado.ToString() + "')";

                                mensaje.Text = EJECUTAR_LORDATRO(InstruccionDetalle);

                                if (mensaje.Text != "Exito")
                                {
                                    SeProcesoTodo = false;
                                }
                            }
                        }

                        if (SeProcesoTodo)
                        {
                            await App.Database.PoneProcesadoDESCARGAAsync(item.ID, IDNube);
                        }
                    }
                }
            }

            await ActualizaSQLEliminadosIntgrado(mensaje);

            return true;
        }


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
                return listado;
            }
        }


    }
}
