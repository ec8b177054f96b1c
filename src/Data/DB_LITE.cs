/*
 * Keeps the app's local SQLite store. It creates the tables, then offers reads, writes and status
 * flags over invoice headers and lines, direct discharges, payments, expenses, cash breakdowns,
 * visits, tanks, cylinder changes, fuel supply and attachments, plus the reference lists. All
 * database work goes through one shared SQLiteAsyncConnection that stores DateTime values as
 * ticks, which is why the raw SQL compares date columns against DateTime.Ticks. Records usually
 * move in three steps: saved with Procesado false, listed by a "SinProcesar" query, then set to
 * Procesado 1 (often with an IdNubeFinal value) by a PoneProcesado method. Rows are flagged
 * through Eliminado rather than removed, and a second flag, EliminadoProcesado, acknowledges them.
 * Most reference lists are refreshed by a DeleteTodas call and then one Sincroniza call per row.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LordaTro.Clases;

namespace LordaTro.Data
{
    /// <summary>
    /// Data-access class over a single connection. No method caches results, so each call reads the
    /// current table contents. Methods either return the connection's Task directly or await it, so
    /// callers must await them to observe completed writes and any exception.
    /// </summary>
    public class DB_LITE
    {
        /// <summary>
        /// Created once in the constructor and used by every query. Because it is readonly, the
        /// database file stays the same for the life of this object.
        /// </summary>
        readonly SQLiteAsyncConnection _database;
        /// <summary>
        /// dbPath is the SQLite file to open. The constructor blocks until every mapped table
        /// exists, so any method can run right after construction.
        /// </summary>
        public DB_LITE(string dbPath)
        {
            // The second argument turns on storeDateTimeAsTicks: DateTime properties are written
            // as 64-bit tick counts, not text. That is why the hand-written SQL below puts
            // DateTime.Ticks numbers into its date comparisons.
            _database = new SQLiteAsyncConnection(dbPath, true);
            // CreateTableAsync builds the table from the class mapping when it is missing, and
            // adds columns the class has but the table lacks. Wait() blocks the calling thread and
            // wraps a failure in an AggregateException. A failure here therefore stops the
            // constructor, and the tables after it are not created.
            _database.CreateTableAsync<Cls_RUTAS>().Wait();
            _database.CreateTableAsync<Cls_CEDIS>().Wait();
            _database.CreateTableAsync<Cls_PRECIO_PRODUCTOS>().Wait();
            _database.CreateTableAsync<Cls_USUARIOS>().Wait();
            _database.CreateTableAsync<Cls_CLIENTES>().Wait();
            _database.CreateTableAsync<Cls_DETALLE_FACTURA>().Wait();
            _database.CreateTableAsync<Cls_Info_Inicial_Cilindros_Granel>().Wait();
            _database.CreateTableAsync<Cls_Info_Inicial>().Wait();
            _database.CreateTableAsync<Cls_placa>().Wait();
            _database.CreateTableAsync<Cls_AYUDANTES>().Wait();
            _database.CreateTableAsync<Cls_lista_Bancos>().Wait();
            _database.CreateTableAsync<Cls_USUARIO_SQLITE>().Wait();
            _database.CreateTableAsync<Cls_FORMA_PAGO>().Wait();
            _database.CreateTableAsync<Cls_ENCABEZADO_FACTURA>().Wait();
            _database.CreateTableAsync<Cls_GASTOS>().Wait();
            _database.CreateTableAsync<Cls_Lista_Gastos>().Wait();
            _database.CreateTableAsync<Cls_MOTIVOS_NOCOMPRA>().Wait();
            _database.CreateTableAsync<Cls_VisitasClientes>().Wait();
            _database.CreateTableAsync<Cls_Clientes_LordaTro>().Wait();
            _database.CreateTableAsync<Cls_Registra_Tanque>().Wait();
            _database.CreateTableAsync<Cls_Descarga_Directa>().Wait();
            _database.CreateTableAsync<Cls_Version>().Wait();
            _database.CreateTableAsync<ClsBilletesMonedas>().Wait();
            _database.CreateTableAsync<Cls_DETALLE_DESCARGA_DIRECTA>().Wait();
            _database.CreateTableAsync<Cls_Conexion>().Wait();
            _database.CreateTableAsync<Cls_Verificacion_Instalacion_Vehicular>().Wait();
            _database.CreateTableAsync<Cls_FLOTA>().Wait();            
            _database.CreateTableAsync<Cls_CAPACIDAD_CILINDROS>().Wait();            
            _database.CreateTableAsync<Cls_TIPO_CILINDRO_REMESA>().Wait();
            _database.CreateTableAsync<Cls_Registro_cambios>().Wait();
            _database.CreateTableAsync<Cls_Registro_cambios_Detalles>().Wait();
            _database.CreateTableAsync<Cls_Tipo_Combustible>().Wait();
            _database.CreateTableAsync<Cls_Proveedores>().Wait();
            _database.CreateTableAsync<Cls_Suministro_Combustible_Unidades>().Wait();
            _database.CreateTableAsync<Cls_Archivos_Adjuntos>().Wait();
            _database.CreateTableAsync<Cls_Actualiza_Hora>().Wait();
            _database.CreateTableAsync<Cls_Encabezado_Hacienda>().Wait();
        }

        /// <summary>
        /// Drops the mapped tables one at a time in this order and returns a fixed status string.
        /// Cls_Conexion and Cls_Actualiza_Hora are not in the list, so their rows survive.
        /// CreateTableAsync is called only in the constructor, so queries on a dropped table fail
        /// until a new DB_LITE is built on the same path.
        /// </summary>
        public async Task<string> BorrarEstructura()
        {
            await _database.DropTableAsync<Cls_RUTAS>();
            await _database.DropTableAsync<Cls_CEDIS>();
            await _database.DropTableAsync<Cls_PRECIO_PRODUCTOS>();
            await _database.DropTableAsync<Cls_USUARIOS>();
            await _database.DropTableAsync<Cls_CLIENTES>();
            await _database.DropTableAsync<Cls_DETALLE_FACTURA>();
            await _database.DropTableAsync<Cls_Info_Inicial_Cilindros_Granel>();
            await _database.DropTableAsync<Cls_Info_Inicial>();
            await _database.DropTableAsync<Cls_placa>();
            await _database.DropTableAsync<Cls_AYUDANTES>();
            await _database.DropTableAsync<Cls_lista_Bancos>();
            await _database.DropTableAsync<Cls_USUARIO_SQLITE>();
            await _database.DropTableAsync<Cls_FORMA_PAGO>();
            await _database.DropTableAsync<Cls_ENCABEZADO_FACTURA>();
            await _database.DropTableAsync<Cls_GASTOS>();
            await _database.DropTableAsync<Cls_Lista_Gastos>();
            await _database.DropTableAsync<Cls_MOTIVOS_NOCOMPRA>();
            await _database.DropTableAsync<Cls_VisitasClientes>();
            await _database.DropTableAsync<Cls_Clientes_LordaTro>();
            await _database.DropTableAsync<Cls_Registra_Tanque>();
            await _database.DropTableAsync<Cls_Descarga_Directa>();
            await _database.DropTableAsync<Cls_Version>();
            await _database.DropTableAsync<ClsBilletesMonedas>();
            await _database.DropTableAsync<Cls_DETALLE_DESCARGA_DIRECTA>();
            await _database.DropTableAsync<Cls_Verificacion_Instalacion_Vehicular>();
            await _database.DropTableAsync<Cls_FLOTA>();                        
            await _database.DropTableAsync<Cls_CAPACIDAD_CILINDROS>();            
            await _database.DropTableAsync<Cls_TIPO_CILINDRO_REMESA>();            
            await _database.DropTableAsync<Cls_Registro_cambios>();
            await _database.DropTableAsync<Cls_Registro_cambios_Detalles>();
            await _database.DropTableAsync<Cls_Tipo_Combustible>();
            await _database.DropTableAsync<Cls_Proveedores>();
            await _database.DropTableAsync<Cls_Suministro_Combustible_Unidades>();
            await _database.DropTableAsync<Cls_Archivos_Adjuntos>();            
            await _database.DropTableAsync<Cls_Encabezado_Hacienda>();
            // Reached only when every drop succeeded. A drop that throws ends the method there,
            // and the tables after it stay in place.
            return "EXito";
        }

        /// <summary>
        /// Returns every Cls_Proveedores row, in the order SQLite yields them, since no ordering is
        /// applied.
        /// </summary>
        public Task<List<Cls_Proveedores>> GetListaProveedoresAsync()
        {
            return _database.Table<Cls_Proveedores>().ToListAsync();
        }

        /// <summary>
        /// Removes every Cls_Proveedores row; SincronizaListaProveedoresAsync adds rows back one at
        /// a time. The Task result is the number of rows removed, zero on an empty table.
        /// </summary>
        public Task<int> Delete_Proveedores()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Proveedores");
        }


        /// <summary>
        /// Lists the Cls_Suministro_Combustible_Unidades rows whose Fecha falls on the calendar day
        /// of FechaHoy, whatever its time of day. Both bounds are strict, so the window covers from
        /// midnight through the last tick before the next midnight.
        /// </summary>
        public Task<List<Cls_Suministro_Combustible_Unidades>> DevuelveUltimoSuministroCombustible(DateTime FechaHoy)
        {
            // Rebuilding the date from year, month and day drops the time part, and the minus-one
            // tick lets the strict > keep a row stamped exactly at midnight. Example: for FechaHoy
            // at 14:30, the start is 23:59:59.9999999 of the previous day and the end is 00:00 of
            // the next day.
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            string sql;
            // Both the column values and the inlined constants are plain integers under the tick
            // storage mode, so the comparison is numeric.
            sql = "SELECT * FROM Cls_Suministro_Combustible_Unidades  WHERE Fecha > " + varFechaInicio.Ticks + " AND Fecha < " + varFechaFinal.Ticks;

            return _database.QueryAsync<Cls_Suministro_Combustible_Unidades>(sql);

        }

        /// <summary>
        /// Replaces one row by primary key. DeleteAsync removes the stored row with Detalle's key
        /// and changes nothing if there is none; InsertAsync then adds Detalle. These are two
        /// separate statements, and the result is the insert count.
        /// </summary>
        public async Task<int> SincronizaListaProveedoresAsync(Cls_Proveedores Detalle)
        {
            await _database.DeleteAsync(Detalle);
            return await _database.InsertAsync(Detalle);
        }

        /// <summary>
        /// Picks the write from the key. A non-zero ID means an existing row, which is updated; an
        /// ID of zero means a new row, which is inserted. UpdateAsync returns 0 and changes nothing
        /// when no row has that ID, so an unknown non-zero ID is not added.
        /// </summary>
        public Task<int> Save_Suministro_Combustible(Cls_Suministro_Combustible_Unidades detalle)
        {
            if (detalle.ID != 0)
            {
                return _database.UpdateAsync(detalle);
            }
            else
            {
                return _database.InsertAsync(detalle);
            }
        }

        /// <summary>
        /// Pending rows only. Bool columns are stored as 0 or 1, so Procesado == false matches 0. A
        /// row leaves this list once PoneProcesadoSuministroCombustibleAsync sets it to 1.
        /// </summary>
        public Task<List<Cls_Suministro_Combustible_Unidades>> GetSuministroCombustibleAsync()
        {
            return this._database.Table<Cls_Suministro_Combustible_Unidades>().Where(i => i.Procesado == false).ToListAsync();
        }
        /// <summary>
        /// Sets Procesado = 1 on the row with this ID. The result is the number of rows changed: 0
        /// when no row has that ID.
        /// </summary>
        public Task<int> PoneProcesadoSuministroCombustibleAsync(int Id)
        {
            string sql = "update Cls_Suministro_Combustible_Unidades set Procesado=1 where ID=" + Id;
            return _database.ExecuteAsync(sql);

        }
        /// <summary>
        /// Every route row, with no filter or ordering.
        /// </summary>
        public Task<List<Cls_RUTAS>> GetRUTASAsync()
        {
            return _database.Table<Cls_RUTAS>().ToListAsync();
        }
        /// <summary>
        /// Exact match of CODIGORUTA against the bound parameter. The list is empty when no route
        /// has that code and holds every row if codes repeat.
        /// </summary>
        public Task<List<Cls_RUTAS>> GetRutaxID(string VarIDRuta)
        {
            string sql;
            sql = "SELECT * FROM Cls_RUTAS where CODIGORUTA=?";
            return _database.QueryAsync<Cls_RUTAS>(sql, VarIDRuta);
        }
        /// <summary>
        /// Looks up by ID. FirstOrDefaultAsync yields null when no row matches.
        /// </summary>
        public Task<Cls_RUTAS> GetRUTASAsync(int id)
        {
            return _database.Table<Cls_RUTAS>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Same ID rule as Save_Suministro_Combustible: update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveRUTASAsync(Cls_RUTAS ruta)
        {
            if (ruta.ID != 0)
            {
                return _database.UpdateAsync(ruta);
            }
            else
            {
                return _database.InsertAsync(ruta);
            }
        }
        /// <summary>
        /// Same delete-by-key then insert replacement as SincronizaListaProveedoresAsync.
        /// </summary>
        public async Task<int> SincronizaRUTASAsync(Cls_RUTAS ruta)
        {
            await _database.DeleteAsync(ruta);
            return await _database.InsertAsync(ruta);
        }
        /// <summary>
        /// Unlike the other Sincroniza methods, this one deletes by IDUSUARIOINTEGRADO instead of
        /// by primary key. Every stored row with that value goes before the insert, so routing all
        /// writes through here keeps at most one row per IDUSUARIOINTEGRADO.
        /// </summary>
        public async Task<int> SincronizaAyudantesAsync(Cls_AYUDANTES ayudante)
        {
            await _database.ExecuteAsync("DELETE FROM Cls_AYUDANTES WHERE IDUSUARIOINTEGRADO=?", ayudante.IDUSUARIOINTEGRADO);
            return await _database.InsertAsync(ayudante);
        }



        /// <summary>
        /// Every Cls_Tipo_Combustible row, unordered.
        /// </summary>
        public Task<List<Cls_Tipo_Combustible>> GetListaTipoCombustiblesAsync()
        {
            return _database.Table<Cls_Tipo_Combustible>().ToListAsync();
        }
        /// <summary>
        /// Empties Cls_Tipo_Combustible and returns the number of rows removed.
        /// </summary>
        public Task<int> Delete_Tipo_Combustible()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Tipo_Combustible");
        }
        /// <summary>
        /// Delete-by-key then insert, as in the other Sincroniza methods.
        /// </summary>
        public async Task<int> SincronizaListaCombustibleAsync(Cls_Tipo_Combustible Detalle)
        {
            await _database.DeleteAsync(Detalle);
            return await _database.InsertAsync(Detalle);
        }

        /// <summary>
        /// Empties Cls_RUTAS; DeleteTodas_Rutas_Async runs the same statement.
        /// </summary>
        public Task<int> DeleteTodasRUTASAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_RUTAS");
        }
        /// <summary>
        /// Empties Cls_AYUDANTES; DeleteTodasAyudanteAsync runs the same statement.
        /// </summary>
        public Task<int> DeleteTodasAyudantesAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_AYUDANTES");
        }
        /// <summary>
        /// Deletes by the primary key of the given object; its other fields play no part.
        /// </summary>
        public Task<int> DeleteRUTASAsync(Cls_RUTAS ruta)
        {
            return _database.DeleteAsync(ruta);
        }

        /// <summary>
        /// Compares the argument with the PASSWORD column of Cls_CEDIS. SQLite's default text
        /// comparison is exact and case-sensitive, and an empty list means no match.
        /// </summary>
        public Task<List<Cls_CEDIS>> DevuelveCedis(string VarIdCedi)
        {
            string sql;
            sql = "SELECT * FROM Cls_CEDIS where PASSWORD=?";
            return _database.QueryAsync<Cls_CEDIS>(sql, VarIdCedi);
        }
        /// <summary>
        /// Every Cls_CEDIS row, unordered.
        /// </summary>
        public Task<List<Cls_CEDIS>> GetCEDISAsync()
        {
            return _database.Table<Cls_CEDIS>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_CEDIS> GetCEDISAsync(int id)
        {
            return _database.Table<Cls_CEDIS>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveCEDISAsync(Cls_CEDIS cedi)
        {
            if (cedi.ID != 0)
            {
                return _database.UpdateAsync(cedi);
            }
            else
            {
                return _database.InsertAsync(cedi);
            }
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> DeleteCEDISAsync(Cls_CEDIS cedi)
        {
            return _database.DeleteAsync(cedi);
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaCEDISAsync(Cls_CEDIS cedi)
        {
            await _database.DeleteAsync(cedi);
            return await _database.InsertAsync(cedi);
        }
        /// <summary>
        /// Empties Cls_CEDIS and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasCEDISAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_CEDIS");
        }
        /// <summary>
        /// Empties Cls_FLOTA; SincronizaFLOTASAsync refills it row by row.
        /// </summary>
        public Task<int> DeleteTodasFLOTASAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_FLOTA");
        }

        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaFLOTASAsync(Cls_FLOTA FLOTA)
        {
            await _database.DeleteAsync(FLOTA);
            return await _database.InsertAsync(FLOTA);
        }

        /// <summary>
        /// Totals one user's cylinder counts for FechaHoy's day from the change headers and their
        /// detail rows, joined on header ID = CodigoEncabezado. It keeps rows with Eliminado = 0
        /// and returns one row per user, day, TipoCilindro, Capacidad and StatusCilindro, with
        /// CantidadCilindros summed. Columns map by name onto RegistroCambioDetalle; QueryAsync
        /// needs no table for that type.
        /// </summary>
        public async Task<List<RegistroCambioDetalle>> GetRegistroCambioDetallesAsync(DateTime FechaHoy, string IdUsuario)
        {
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            // 864000000000 is the number of ticks in one day (24 × 3600 × 10,000,000). Integer
            // division followed by the multiplication truncates a stamp to its day's midnight.
            // Example: a stamp at 14:30 loses 522,000,000,000 ticks (52,200 seconds) and becomes
            // 00:00, so all of one day's changes group together and the returned Fecha is that
            // midnight.
            string sql = @"
        SELECT 
            Cls_Registro_cambios.UsuarioIntGrado, 
           (Cls_Registro_cambios.Fecha / 864000000000) * 864000000000 as Fecha, 
            Cls_Registro_cambios_Detalles.TipoCilindro, 
            Cls_Registro_cambios_Detalles.Capacidad, 
            Cls_Registro_cambios_Detalles.StatusCilindro, 
            SUM(Cls_Registro_cambios_Detalles.CantidadCilindros) AS CantidadCilindros 
        FROM 
            Cls_Registro_cambios 
        INNER JOIN 
            Cls_Registro_cambios_Detalles 
        ON 
            Cls_Registro_cambios.ID = Cls_Registro_cambios_Detalles.CodigoEncabezado 
        WHERE   UsuarioIntGrado = ?  AND  Eliminado = 0 and Fecha > " + varFechaInicio.Ticks + " AND Fecha < " + varFechaFinal.Ticks + "  GROUP BY  Cls_Registro_cambios.UsuarioIntGrado,   (Cls_Registro_cambios.Fecha / 864000000000),  Cls_Registro_cambios_Detalles.TipoCilindro,  Cls_Registro_cambios_Detalles.Capacidad,  Cls_Registro_cambios_Detalles.StatusCilindro";
         
            // IdUsuario binds to the only ? placeholder, the one for UsuarioIntGrado; the tick
            // bounds are already inlined in the text.
            return await _database.QueryAsync<RegistroCambioDetalle>(sql, IdUsuario);
        }

        /// <summary>
        /// Every Cls_FLOTA row, unordered.
        /// </summary>
        public Task<List<Cls_FLOTA>> GetFLOTASAsync()
        {
            return _database.Table<Cls_FLOTA>().ToListAsync();
        }

        /// <summary>
        /// Every price row, unordered.
        /// </summary>
        public Task<List<Cls_PRECIO_PRODUCTOS>> GetPRECIOAsync()
        {
            return _database.Table<Cls_PRECIO_PRODUCTOS>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_PRECIO_PRODUCTOS> GetPRECIOAsync(int id)
        {
            return _database.Table<Cls_PRECIO_PRODUCTOS>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SavePRECIOAsync(Cls_PRECIO_PRODUCTOS producto)
        {
            if (producto.ID != 0)
            {
                return _database.UpdateAsync(producto);
            }
            else
            {
                return _database.InsertAsync(producto);
            }
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> DeletePRECIOAsync(Cls_PRECIO_PRODUCTOS producto)
        {
            return _database.DeleteAsync(producto);
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaPRECIOAsync(Cls_PRECIO_PRODUCTOS producto)
        {
            await _database.DeleteAsync(producto);
            return await _database.InsertAsync(producto);
        }
        /// <summary>
        /// Empties Cls_PRECIO_PRODUCTOS and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasPRECIOAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_PRECIO_PRODUCTOS");
        }
        /// <summary>
        /// Empties Cls_Conexion, one of the two tables BorrarEstructura leaves in place.
        /// </summary>
        public Task<int> DeleteTodasServidoresAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Conexion");
        }

        /// <summary>
        /// Empties Cls_Actualiza_Hora, the other table BorrarEstructura leaves in place.
        /// </summary>
        public Task<int> DeleteTodasHorasAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Actualiza_Hora");
        }

        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveServidoresAsync(Cls_Conexion Servidor)
        {
            if (Servidor.ID != 0)
            {
                return _database.UpdateAsync(Servidor);
            }
            else
            {
                return _database.InsertAsync(Servidor);
            }
        }

        /// <summary>
        /// Same ID rule for the Cls_Actualiza_Hora row.
        /// </summary>
        public Task<int> SaveCantidadHorasAsync(Cls_Actualiza_Hora horas)
        {
            if (horas.ID != 0)
            {
                return _database.UpdateAsync(horas);
            }
            else
            {
                return _database.InsertAsync(horas);
            }
        }

        /// <summary>
        /// Every Cls_Conexion row, unordered.
        /// </summary>
        public Task<List<Cls_Conexion>> GetListaServidorAsync()
        {
            return _database.Table<Cls_Conexion>().ToListAsync();
        }

        /// <summary>
        /// Local time shifted by App.CantidadHoras hours, where a negative value moves it back.
        /// DevuelveEncabezadoFechaValida uses this as its reference time.
        /// </summary>
        public DateTime GetAdjustedDateTime()
        {
            return DateTime.Now.AddHours(App.CantidadHoras);
        }

        /// <summary>
        /// Every Cls_Actualiza_Hora row, unordered.
        /// </summary>
        public Task<List<Cls_Actualiza_Hora>> GetListaHorasAsync()
        {
            return _database.Table<Cls_Actualiza_Hora>().ToListAsync();
        }

        /// <summary>
        /// Every user row, unordered.
        /// </summary>
        public Task<List<Cls_USUARIOS>> GetUSUARIOSAsync()
        {
            return _database.Table<Cls_USUARIOS>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_USUARIOS> GetUSUARIOSAsync(int id)
        {
            return _database.Table<Cls_USUARIOS>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveUSUARIOSAsync(Cls_USUARIOS usuario)
        {
            if (usuario.ID != 0)
            {
                return _database.UpdateAsync(usuario);
            }
            else
            {
                return _database.InsertAsync(usuario);
            }
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaUSUARIOSAsync(Cls_USUARIOS usuario)
        {
            await _database.DeleteAsync(usuario);
            return await _database.InsertAsync(usuario);
        }
        /// <summary>
        /// Empties Cls_USUARIOS and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasUSUARIOSAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_USUARIOS");
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> DeleteUSUARIOSAsync(Cls_USUARIOS usuario)
        {
            return _database.DeleteAsync(usuario);
        }

        /// <summary>
        /// CEDULA and PASSWORD must both equal the arguments, compared exactly and
        /// case-sensitively; they bind in that order. An empty list means no matching pair.
        /// </summary>
        public Task<List<Cls_USUARIOS>> DevuelveUsuarioValido(string VarCEDULA, string VarPassword)
        {
            string sql;
            sql = "SELECT * FROM Cls_USUARIOS where CEDULA = ? and PASSWORD=?";
            return _database.QueryAsync<Cls_USUARIOS>(sql, VarCEDULA, VarPassword);
        }

        /// <summary>
        /// Exact CODIGO match; DevuelveCliente runs the identical query.
        /// </summary>
        public Task<List<Cls_CLIENTES>> DevuelveClienteValido(string VarCodigo)
        {
            string sql;
            sql = "SELECT * FROM Cls_CLIENTES where CODIGO = ?";
            return _database.QueryAsync<Cls_CLIENTES>(sql, VarCodigo);
        }
        /// <summary>
        /// The % on both sides matches VarDia anywhere inside DiasVisita. SQLite's LIKE ignores
        /// ASCII case, so "lu" also matches "LU". An empty VarDia becomes "%%" and matches every
        /// row with a non-null DiasVisita, and any % or _ inside VarDia acts as a wildcard.
        /// </summary>
        public Task<List<Cls_CLIENTES>> DevuelveClientesXDia(string VarDia)
        {
            string sql;
            sql = "SELECT * FROM Cls_CLIENTES where DiasVisita like ? ";
            return _database.QueryAsync<Cls_CLIENTES>(sql, "%" + VarDia + "%");
        }
        /// <summary>
        /// Same DiasVisita filter as DevuelveClientesXDia, plus three computed columns giving each
        /// client the highest ID of its invoice header, visit and direct discharge dated on
        /// FechaHoy's day. A column is NULL when the client has no such row that day. They map by
        /// name onto the FACTURA, VISITA and DESCARGA members of Cls_CLIENTES.
        /// </summary>
        public Task<List<Cls_CLIENTES>> DevuelveClientesPendientes(string VarDia, DateTime FechaHoy)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);

            string Factura;
            // Cls_CLIENTES.CODIGO inside the subquery refers to the outer row, so SQLite evaluates
            // it once per client. MAX over no rows returns NULL rather than no row at all.
            Factura = "SELECT  max(ID) FROM Cls_ENCABEZADO_FACTURA WHERE  IDCLIENTEINTEGRADO = Cls_CLIENTES.CODIGO AND FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;

            string Visita;
            Visita = "SELECT  max(ID) FROM Cls_VisitasClientes WHERE  IdCliente = Cls_CLIENTES.CODIGO and fecha > " + varFechaInicio.Ticks + " AND fecha < " + varFechaFinal.Ticks;
            string Descarga;
            Descarga = "SELECT  max(ID) FROM Cls_Descarga_Directa WHERE  IDCLIENTEINTEGRADO = Cls_CLIENTES.CODIGO AND FECHA > " + varFechaInicio.Ticks + " AND fecha < " + varFechaFinal.Ticks;

            // The computed columns follow the client columns. The day pattern is the only bound
            // parameter; the tick bounds are inlined in the subqueries.
            sql = "SELECT *, (" + Factura + ") AS FACTURA,(" + Visita + ") AS VISITA, (" + Descarga + ") AS DESCARGA FROM Cls_CLIENTES  where DiasVisita like ? ";
            return _database.QueryAsync<Cls_CLIENTES>(sql, "%" + VarDia + "%");
        }
        /// <summary>
        /// Builds the same three per-client columns as DevuelveClientesPendientes, but over every
        /// client, with no DiasVisita filter and no bound parameters.
        /// </summary>
        public Task<List<Cls_CLIENTES>> GetCLIENTESAsync(DateTime FechaHoy)
        {
            string sql;

            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);

            string Factura;
            Factura = "SELECT  max(ID) FROM Cls_ENCABEZADO_FACTURA WHERE  IDCLIENTEINTEGRADO = Cls_CLIENTES.CODIGO AND FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;
            string Visita;
            Visita = "SELECT  max(ID) FROM Cls_VisitasClientes WHERE  IdCliente = Cls_CLIENTES.CODIGO and fecha > " + varFechaInicio.Ticks + " AND fecha < " + varFechaFinal.Ticks;

            string Descarga;
            Descarga = "SELECT  max(ID) FROM Cls_Descarga_Directa WHERE  IDCLIENTEINTEGRADO = Cls_CLIENTES.CODIGO AND FECHA > " + varFechaInicio.Ticks + " AND fecha < " + varFechaFinal.Ticks;

            sql = "SELECT *, (" + Factura + ") AS FACTURA,(" + Visita + ") AS VISITA, (" + Descarga + ") AS DESCARGA FROM Cls_CLIENTES ";
            return _database.QueryAsync<Cls_CLIENTES>(sql);
        }
        /// <summary>
        /// Plain rows with no computed columns, so members filled only by the dated overload keep
        /// their default values.
        /// </summary>
        public Task<List<Cls_CLIENTES>> GetCLIENTESAsync()
        {
            return _database.Table<Cls_CLIENTES>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_CLIENTES> GetCLIENTESAsync(int id)
        {
            return _database.Table<Cls_CLIENTES>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }


        /// <summary>
        /// Always inserts. There is no ID check here, unlike the Save methods that choose between
        /// update and insert.
        /// </summary>
        public Task<int> SaveVerificacionInstalacionVehicularAsync(Cls_Verificacion_Instalacion_Vehicular detalle)
        {
            return _database.InsertAsync(detalle);
        }
        
               
        /// <summary>
        /// Rows with PROCESADO stored as 0; they leave once
        /// PoneProcesado_Verificacion_Instalacion_VehicularAsync sets 1.
        /// </summary>
        public Task<List<Cls_Verificacion_Instalacion_Vehicular>> GetVerificacion_Instalacion_VehicularAsync()
        {
            return this._database.Table<Cls_Verificacion_Instalacion_Vehicular>().Where(i => i.PROCESADO == false).ToListAsync();
        }

        /// <summary>
        /// Sets PROCESADO = 1 on the row with this ID and returns the count changed.
        /// </summary>
        public Task<int> PoneProcesado_Verificacion_Instalacion_VehicularAsync(int Id)
        {
            string sql = "update Cls_Verificacion_Instalacion_Vehicular set PROCESADO=1 where ID=" + Id;
            return _database.ExecuteAsync(sql);
        }


        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveCLIENTESAsync(Cls_CLIENTES cliente)
        {
            if (cliente.ID != 0)
            {
                return _database.UpdateAsync(cliente);
            }
            else
            {
                return _database.InsertAsync(cliente);
            }
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaCLIENTESAsync(Cls_CLIENTES cliente)
        {
            await _database.DeleteAsync(cliente);
            return await _database.InsertAsync(cliente);
        }


        /// <summary>
        /// Empties Cls_CLIENTES and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasCLIENTESAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_CLIENTES");
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> DeleteCLIENTESAsync(Cls_CLIENTES cliente)
        {
            return _database.DeleteAsync(cliente);
        }

        /// <summary>
        /// Same exact CODIGO query as DevuelveClienteValido.
        /// </summary>
        public Task<List<Cls_CLIENTES>> DevuelveCliente(string VarCODIGO)
        {
            string sql;
            sql = "SELECT * FROM Cls_CLIENTES where CODIGO = ?";
            return _database.QueryAsync<Cls_CLIENTES>(sql, VarCODIGO);
        }

        /// <summary>
        /// Compares the integer ID with a string parameter. SQLite applies the column's INTEGER
        /// affinity to the text, so "42" finds row 42, while a non-numeric string finds nothing.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> DevuelveEncabezado(string VarFactura)
        {
            string sql;
            sql = "SELECT * FROM Cls_ENCABEZADO_FACTURA where ID = ?";
            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql, VarFactura);
        }

        /// <summary>
        /// Same string-to-integer ID comparison as DevuelveEncabezado, over Cls_Descarga_Directa.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> DevuelveDescarga(string VarFactura)
        {
            string sql;
            sql = "SELECT * FROM Cls_Descarga_Directa where ID = ?";
            return _database.QueryAsync<Cls_Descarga_Directa>(sql, VarFactura);
        }

        /// <summary>
        /// Lines of one direct discharge, leaving out lines flagged by
        /// ActualizaEliminarDetalleDescarga. GetDetalleDescargaAsync returns them all.
        /// </summary>
        public Task<List<Cls_DETALLE_DESCARGA_DIRECTA>> DevuelveDetalleDescarga(string VarFactura)
        {
            string sql;
            sql = "SELECT * FROM Cls_DETALLE_DESCARGA_DIRECTA where IDDESCARGADIRECTA = ?  and Eliminado=0";
            return _database.QueryAsync<Cls_DETALLE_DESCARGA_DIRECTA>(sql, VarFactura);
        }
        /// <summary>
        /// String ID compared with the integer column, as in DevuelveEncabezado.
        /// </summary>
        public Task<List<Cls_GASTOS>> DevuelveGastos(string VarID)
        {
            string sql;
            sql = "SELECT * FROM Cls_GASTOS where ID = ?";
            return _database.QueryAsync<Cls_GASTOS>(sql, VarID);
        }
        /// <summary>
        /// Returns every invoice header for the compania dated on FechaHoy's day, flagged or not,
        /// with no ordering; it is a whole-day list, not a single row. The sibling methods below
        /// differ only by an added Eliminado or route filter.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> DevuelveUltimoEncabezado(DateTime FechaHoy, string CodCompania)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_ENCABEZADO_FACTURA WHERE compania=? and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;

            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql, CodCompania);
        }
        /// <summary>
        /// Adds Eliminado = 0. DevuelveUltimoSinEliminado applies the same filters in a different
        /// order and returns the same rows.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> DevuelveUltimoEncabezadoSinEliminar(DateTime FechaHoy, string CodCompania)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_ENCABEZADO_FACTURA WHERE compania=? and Eliminado =0 and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;

            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql, CodCompania);
        }

        /// <summary>
        /// Direct-discharge headers of the day for the compania, leaving out flagged ones.
        /// DevuelveUltimoSinEliminadoDescargaDirecta returns the same rows.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> DevuelveUltimoDescargaSinEliminar(DateTime FechaHoy, string CodCompania)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_Descarga_Directa WHERE compania=? and Eliminado =0 and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;

            return _database.QueryAsync<Cls_Descarga_Directa>(sql, CodCompania);
        }

        /// <summary>
        /// Like DevuelveUltimoDescargaSinEliminar but without the Eliminado filter, so flagged
        /// discharges are included.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> DevuelveUltimaDescargaDierecta(DateTime FechaHoy, string CodCompania)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_Descarga_Directa WHERE compania=? and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;

            return _database.QueryAsync<Cls_Descarga_Directa>(sql, CodCompania);
        }

        /// <summary>
        /// The single ? binds CodCompania, and the day window is inlined.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> DevuelveUltimoSinEliminado(DateTime FechaHoy, string CodCompania)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_ENCABEZADO_FACTURA WHERE Eliminado=0 and compania=? and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;

            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql, CodCompania);
        }

        /// <summary>
        /// The placeholders bind in text order: CodCompania to compania, then Ruta to
        /// IDRUTAINTEGRADO. Swapping the arguments matches neither column as intended.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> DevuelveUltimoSinEliminadoXRuta(DateTime FechaHoy, string CodCompania, string Ruta)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_ENCABEZADO_FACTURA WHERE Eliminado=0 and compania=? and IDRUTAINTEGRADO=? and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;

            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql, CodCompania, Ruta);
        }




        /// <summary>
        /// Same rows as DevuelveUltimoDescargaSinEliminar.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> DevuelveUltimoSinEliminadoDescargaDirecta(DateTime FechaHoy, string CodCompania)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_Descarga_Directa WHERE Eliminado=0 and compania=? and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;

            return _database.QueryAsync<Cls_Descarga_Directa>(sql, CodCompania);
        }

        /// <summary>
        /// Discharge version of DevuelveUltimoSinEliminadoXRuta, with the same argument order.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> DevuelveUltimoSinEliminadoDescargaDirectaXRuta(DateTime FechaHoy, string CodCompania, string Ruta)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_Descarga_Directa WHERE Eliminado=0 and compania=? and IDRUTAINTEGRADO=? and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;

            return _database.QueryAsync<Cls_Descarga_Directa>(sql, CodCompania, Ruta);
        }


        /// <summary>
        /// Only the headers flagged Eliminado = 1 by ActualizaEliminarEncabezado, for the compania
        /// and day.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> DevuelveEncabezadoEliminado(DateTime FechaHoy, string CodCompania)
        {
            string sql;

            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);

            sql = "SELECT * FROM Cls_ENCABEZADO_FACTURA WHERE Eliminado = 1 AND compania=? and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;
            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql, CodCompania);
        }
        /// <summary>
        /// Looks for unflagged invoice headers dated on the day after the adjusted current time.
        /// The reference time comes from GetAdjustedDateTime through App.Database, not from a
        /// parameter. Only the ID column is selected, so the other members of the returned objects
        /// keep their defaults; callers can read a non-empty list as "such a header exists".
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> DevuelveEncabezadoFechaValida()
        {
            DateTime FechaHoy = App.Database.GetAdjustedDateTime();
            string sql;
            // Both bounds start on the adjusted date and move forward one day, giving 00:00:00 to
            // 23:59:59 of the next day. BETWEEN includes both ends.
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day, 0, 0, 0);
            varFechaInicio = varFechaInicio.AddDays(1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day, 23, 59, 59);
            varFechaFinal = varFechaFinal.AddDays(1);
            if (DateTime.IsLeapYear(FechaHoy.Year))
            {
                varFechaFinal = varFechaFinal.AddSeconds(1);
            }
            sql = "SELECT ID FROM Cls_ENCABEZADO_FACTURA WHERE Eliminado = 0 AND FECHA BETWEEN " + varFechaInicio.Ticks + " AND " + varFechaFinal.Ticks;
            
            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql);
        }

        /// <summary>
        /// Discharges flagged Eliminado = 1 for the compania and day.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> DevuelveDescargasEliminado(DateTime FechaHoy, string CodCompania)
        {
            string sql;

            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);

            sql = "SELECT * FROM Cls_Descarga_Directa WHERE Eliminado = 1 AND compania=? and FECHA > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;
            return _database.QueryAsync<Cls_Descarga_Directa>(sql, CodCompania);
        }
        /// <summary>
        /// Lines of one invoice, leaving out lines flagged by ActualizaEliminarDetalle.
        /// GetDetallesFacturaAsync and GetDetalleFactura return all of them.
        /// </summary>
        public Task<List<Cls_DETALLE_FACTURA>> DevuelveDetalle(string VarFactura)
        {
            string sql;
            sql = "SELECT * FROM Cls_DETALLE_FACTURA where IDFACTURA = ?  and Eliminado=0";
            return _database.QueryAsync<Cls_DETALLE_FACTURA>(sql, VarFactura);
        }

        /// <summary>
        /// Every payment row of the invoice with no Eliminado filter, so rows changed by
        /// ActualizaFormaPagoSqlite still appear.
        /// </summary>
        public Task<List<Cls_FORMA_PAGO>> DevuelveFormaPago(string VarFactura)
        {
            string sql;
            sql = "SELECT * FROM Cls_FORMA_PAGO where IDFACTURA = ? ";
            return _database.QueryAsync<Cls_FORMA_PAGO>(sql, VarFactura);
        }

        /// <summary>
        /// Every invoice line in the table; GetDetallesAsync returns the same.
        /// </summary>
        public Task<List<Cls_DETALLE_FACTURA>> GetDetalleFacturasync()
        {
            return _database.Table<Cls_DETALLE_FACTURA>().ToListAsync();
        }
        /// <summary>
        /// Lines of one invoice, flagged ones included.
        /// </summary>
        public Task<List<Cls_DETALLE_FACTURA>> GetDetallesFacturaAsync(int IdOrden)
        {
            return _database.Table<Cls_DETALLE_FACTURA>().Where(i => i.IDFACTURA == IdOrden).ToListAsync();
        }
        /// <summary>
        /// Lines of one discharge, flagged ones included; same query as GetDetalleDescargaDirecta.
        /// </summary>
        public Task<List<Cls_DETALLE_DESCARGA_DIRECTA>> GetDetalleDescargaAsync(int IdOrden)
        {
            return _database.Table<Cls_DETALLE_DESCARGA_DIRECTA>().Where(i => i.IDDESCARGADIRECTA == IdOrden).ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_DETALLE_FACTURA> GetDetalleFacturaAsync(int id)
        {
            return _database.Table<Cls_DETALLE_FACTURA>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveDetalleFacturaAsync(Cls_DETALLE_FACTURA detalle)
        {
            if (detalle.ID != 0)
            {
                return _database.UpdateAsync(detalle);
            }
            else
            {
                return _database.InsertAsync(detalle);
            }
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaDetalleFacturaAsync(Cls_DETALLE_FACTURA detalle)
        {
            await _database.DeleteAsync(detalle);
            return await _database.InsertAsync(detalle);
        }
        /// <summary>
        /// Empties Cls_DETALLE_FACTURA and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasDetalleFacturaAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_DETALLE_FACTURA");
        }
        /// <summary>
        /// Hard delete by primary key, unlike the flag set by ActualizaEliminarDetalle.
        /// </summary>
        public Task<int> DeleteDetalleFacturaAsync(Cls_DETALLE_FACTURA detalle)
        {
            return _database.DeleteAsync(detalle);
        }


        /// <summary>
        /// Exact, case-sensitive PLACA match; an empty list means the plate is not stored.
        /// </summary>
        public Task<List<Cls_placa>> DevuelvePlacaIngresada(string VarPlaca)
        {
            string sql;
            sql = "SELECT * FROM Cls_placa where PLACA =?";
            return _database.QueryAsync<Cls_placa>(sql, VarPlaca);
        }
        /// <summary>
        /// Every plate row, unordered.
        /// </summary>
        public Task<List<Cls_placa>> GetPlacasAsync()
        {
            return _database.Table<Cls_placa>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_placa> GetPlacasAsync(int id)
        {
            return _database.Table<Cls_placa>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SavePlacasAsync(Cls_placa placa)
        {
            if (placa.ID != 0)
            {
                return _database.UpdateAsync(placa);
            }
            else
            {
                return _database.InsertAsync(placa);
            }
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> DeletePlacasAsync(Cls_placa placa)
        {
            return _database.DeleteAsync(placa);
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaPlacaAsync(Cls_placa placa)
        {
            await _database.DeleteAsync(placa);
            return await _database.InsertAsync(placa);
        }
        /// <summary>
        /// Empties Cls_placa and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasPlacasAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_placa");
        }

        /// <summary>
        /// Exact Cedula match against Cls_AYUDANTES.
        /// </summary>
        public Task<List<Cls_AYUDANTES>> DevuelveAyudanteIngresada(string VarCedula)
        {
            string sql;
            sql = "SELECT * FROM Cls_AYUDANTES where Cedula =?";
            return _database.QueryAsync<Cls_AYUDANTES>(sql, VarCedula);
        }
        /// <summary>
        /// Every helper row, unordered.
        /// </summary>
        public Task<List<Cls_AYUDANTES>> GetayudanteAsync()
        {
            return _database.Table<Cls_AYUDANTES>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_AYUDANTES> GetayudanteAsync(int id)
        {
            return _database.Table<Cls_AYUDANTES>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveayudanteAsync(Cls_AYUDANTES ayudante)
        {
            if (ayudante.ID != 0)
            {
                return _database.UpdateAsync(ayudante);
            }
            else
            {
                return _database.InsertAsync(ayudante);
            }
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> DeleteayudanteAsync(Cls_AYUDANTES ayudante)
        {
            return _database.DeleteAsync(ayudante);
        }
        /// <summary>
        /// Delete-by-key replacement; SincronizaAyudantesAsync instead deletes by
        /// IDUSUARIOINTEGRADO.
        /// </summary>
        public async Task<int> SincronizaAyudanteAsync(Cls_AYUDANTES ayudante)
        {
            await _database.DeleteAsync(ayudante);
            return await _database.InsertAsync(ayudante);
        }
        /// <summary>
        /// Same statement as DeleteTodasAyudantesAsync.
        /// </summary>
        public Task<int> DeleteTodasAyudanteAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_AYUDANTES");
        }
        /// <summary>
        /// Every Cls_Info_Inicial_Cilindros_Granel row, unordered.
        /// </summary>
        public Task<List<Cls_Info_Inicial_Cilindros_Granel>> Get_INFO_INICIAL_Async()
        {
            return this._database.Table<Cls_Info_Inicial_Cilindros_Granel>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_Info_Inicial_Cilindros_Granel> Get_INFO_INICIAL_Async(int id)
        {
            return _database.Table<Cls_Info_Inicial_Cilindros_Granel>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> Save_INFO_INICIAL_Async(Cls_Info_Inicial_Cilindros_Granel INFO_INICIAL)
        {
            if (INFO_INICIAL.ID != 0)
            {
                return _database.UpdateAsync(INFO_INICIAL);
            }
            else
            {
                return _database.InsertAsync(INFO_INICIAL);
            }
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> Delete_INFO_INICIAL_Async(Cls_Info_Inicial_Cilindros_Granel INFO_INICIAL)
        {
            return _database.DeleteAsync(INFO_INICIAL);
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> Sincroniza_INFO_INICIAL_Async(Cls_Info_Inicial_Cilindros_Granel INFO_INICIAL)
        {
            await _database.DeleteAsync(INFO_INICIAL);
            return await _database.InsertAsync(INFO_INICIAL);
        }
        /// <summary>
        /// Removes every row of Cls_Info_Inicial_Cilindros_Granel.
        /// </summary>
        public Task<int> DeleteTodas_INFO_INICIAL_Async(Cls_Info_Inicial_Cilindros_Granel detalle)
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Info_Inicial_Cilindros_Granel");
        }
        /// <summary>
        /// Removes the rows whose ID equals Id and returns how many went.
        /// </summary>
        public Task<int> DeleteInfoInicialSele(int Id)
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Info_Inicial_Cilindros_Granel  where ID =" + Id);
        }
        /// <summary>
        /// SQLite identifiers ignore case, so Cls_lista_Bancos here and Cls_Lista_Bancos in
        /// DeleteTodasBancosAsync name the same table; both calls empty it.
        /// </summary>
        public Task<int> DeleteTodasBANCOAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_lista_Bancos");
        }

        /// <summary>
        /// Every Cls_USUARIO_SQLITE row, unordered.
        /// </summary>
        public Task<List<Cls_USUARIO_SQLITE>> Get_USUARIO_SQLITE_Async()
        {
            return this._database.Table<Cls_USUARIO_SQLITE>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_USUARIO_SQLITE> Get_USUARIO_SQLITE_Async(int id)
        {
            return _database.Table<Cls_USUARIO_SQLITE>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Every capacity row, unordered.
        /// </summary>
        public Task<List<Cls_CAPACIDAD_CILINDROS>> GetListaCapacidadesAsync()
        {
             return _database.Table<Cls_CAPACIDAD_CILINDROS>().ToListAsync();
        }

        /// <summary>
        /// Every Cls_TIPO_CILINDRO_REMESA row, unordered.
        /// </summary>
        public Task<List<Cls_TIPO_CILINDRO_REMESA>> GetListaTiposRemesaAsync()
        {
            return _database.Table<Cls_TIPO_CILINDRO_REMESA>().ToListAsync();
        }

        /// <summary>
        /// Unflagged change headers dated on FechaHoy's day. Their detail rows come from
        /// GetCambiosDetallesAsync, keyed by each header's ID.
        /// </summary>
        public Task<List<Cls_Registro_cambios>> DevuelveReporteRegistroCambios(DateTime FechaHoy)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_Registro_cambios  WHERE Eliminado =0 and  Fecha > " + varFechaInicio.Ticks + " AND Fecha < " + varFechaFinal.Ticks;
            return _database.QueryAsync<Cls_Registro_cambios>(sql);
        }

       /// <summary>
       /// Detail rows linked to one header through CodigoEncabezado; GetDetallesListaCambiosAsync
       /// runs the same query.
       /// </summary>
       public Task<List<Cls_Registro_cambios_Detalles>> GetCambiosDetallesAsync(int ID)
        {
            return _database.Table<Cls_Registro_cambios_Detalles>().Where(i => i.CodigoEncabezado == ID).ToListAsync();
        }

        /// <summary>
        /// Empties Cls_CAPACIDAD_CILINDROS; SincronizaListaCapacidadesAsync refills it.
        /// </summary>
        public Task<int> DeleteTodasCapacidadAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_CAPACIDAD_CILINDROS");
        }

        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaListaCapacidadesAsync(Cls_CAPACIDAD_CILINDROS Detalle)
        {
            await _database.DeleteAsync(Detalle);
            return await _database.InsertAsync(Detalle);
        }

        /// <summary>
        /// Empties Cls_TIPO_CILINDRO_REMESA; SincronizaListaTiposRemesasAsync refills it.
        /// </summary>
        public Task<int> DeleteTodasTiposRemesasAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_TIPO_CILINDRO_REMESA");
        }

        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaListaTiposRemesasAsync(Cls_TIPO_CILINDRO_REMESA Detalle)
        {
            await _database.DeleteAsync(Detalle);
            return await _database.InsertAsync(Detalle);
        }


        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> Save_USUARIO_SQLITE_Async(Cls_USUARIO_SQLITE usuario)
        {
            if (usuario.ID != 0)
            {
                return _database.UpdateAsync(usuario);
            }
            else
            {
                return _database.InsertAsync(usuario);
            }
        }
        /// <summary>
        /// Always inserts, with no ID check.
        /// </summary>
        public Task<int> Insert_USUARIO_SQLITE_Async(Cls_USUARIO_SQLITE usuario)
        {
            return _database.InsertAsync(usuario);
        }
        public Task<int> Update_USUARIO_SQLITE_Async(Cls_USUARIO_SQLITE usuario)
        {
            if (usuario.ID != 1)
            {
                return _database.UpdateAsync(usuario);
            }
            else
            {
                return _database.InsertAsync(usuario);
            }
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> Delete_USUARIO_SQLITE_Async(Cls_USUARIO_SQLITE usuario)
        {
            return _database.DeleteAsync(usuario);
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> Sincroniza_USUARIO_SQLITE_Async(Cls_USUARIO_SQLITE usuario)
        {
            await _database.DeleteAsync(usuario);
            return await _database.InsertAsync(usuario);
        }
        /// <summary>
        /// Removes every row of Cls_USUARIO_SQLITE.
        /// </summary>
        public Task<int> DeleteTodas_USUARIO_SQLITE_Async(Cls_USUARIO_SQLITE detalle)
        {
            return _database.ExecuteAsync("DELETE FROM Cls_USUARIO_SQLITE");
        }


        /// <summary>
        /// Same statement as DeleteTodasRUTASAsync.
        /// </summary>
        public Task<int> DeleteTodas_Rutas_Async(Cls_RUTAS detalle)
        {
            return _database.ExecuteAsync("DELETE FROM Cls_RUTAS");
        }


        /// <summary>
        /// Matches TIPO_PRECIO and ID_ARTICULO, bound in that order. Every matching price row is
        /// returned, and the list is empty when none match.
        /// </summary>
        public Task<List<Cls_PRECIO_PRODUCTOS>> DevuelvePrecioValido(string VarID_PRECIO, string VarID_ARTICULO)
        {
            string sql;
            sql = "SELECT * FROM Cls_PRECIO_PRODUCTOS where TIPO_PRECIO = ? and ID_ARTICULO=?";
            return _database.QueryAsync<Cls_PRECIO_PRODUCTOS>(sql, VarID_PRECIO, VarID_ARTICULO);
        }
        /// <summary>
        /// Every invoice header, flagged or not.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> GetENCABEZADOAsync()
        {
            return _database.Table<Cls_ENCABEZADO_FACTURA>().ToListAsync();
        }

        /// <summary>
        /// Headers still at Procesado 0. They leave once PoneProcesadoENCABEZADOAsync or GetCierre
        /// sets Procesado = 1.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> GetENCABEZADOSinProcesarAsync()
        {
            return _database.Table<Cls_ENCABEZADO_FACTURA>().Where(i => i.PROCESADO == false).ToListAsync();
        }

        /// <summary>
        /// Discharges still at Procesado 0; PoneProcesadoDESCARGAAsync takes them out.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> GetDescargaSinProcesarAsync()
        {
            return _database.Table<Cls_Descarga_Directa>().Where(i => i.PROCESADO == false).ToListAsync();
        }

        /// <summary>
        /// Flagged headers whose flag is not yet acknowledged. A row stays here until
        /// EliminadoPoneProcesadsync sets EliminadoProcesado = 1 on it. A NULL in either column
        /// does not equal the constant, so such rows are not listed.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> GetENCABEZADOSinSinProcesarEliminadoAsync()
        {
            string sql;
            sql = "SELECT * FROM Cls_ENCABEZADO_FACTURA where Eliminado=1 AND EliminadoProcesado=0";
            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql);
        }

        /// <summary>
        /// Same pending-acknowledgement rule for Cls_Descarga_Directa.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> GetDESCARGASinSinProcesarEliminadoAsync()
        {
            string sql;
            sql = "SELECT * FROM Cls_Descarga_Directa where Eliminado=1 AND EliminadoProcesado=0";
            return _database.QueryAsync<Cls_Descarga_Directa>(sql);
        }

        /// <summary>
        /// Same rule for payment rows, including those flagged by ActualizaFormaPagoSqlite.
        /// </summary>
        public Task<List<Cls_FORMA_PAGO>> GetFORMA_PAGOSinSinProcesarEliminadoAsync()
        {
            string sql;
            sql = "SELECT * FROM Cls_FORMA_PAGO where Eliminado=1 AND EliminadoProcesado=0";
            return _database.QueryAsync<Cls_FORMA_PAGO>(sql);
        }



        /// <summary>
        /// The header with the highest ID across the whole table, flagged or not. On an empty table
        /// MAX gives NULL, ID = NULL is never true, and the list comes back empty.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> GetUltimaFactura()
        {
            string sql;
            sql = " SELECT* FROM Cls_ENCABEZADO_FACTURA WHERE ID = (SELECT MAX(ID) FROM Cls_ENCABEZADO_FACTURA)";
            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql);
        }
        /// <summary>
        /// Highest ID among headers with TipoFactura = 3 and Eliminado = 0; the list is empty when
        /// none qualify.
        /// </summary>
        public Task<List<Cls_ENCABEZADO_FACTURA>> GetUltimaFacturaGranel()
        {
            string sql;
            sql = " SELECT* FROM Cls_ENCABEZADO_FACTURA WHERE ID = (SELECT MAX(ID) FROM Cls_ENCABEZADO_FACTURA WHERE TipoFactura = 3 and Eliminado =0) ";
            return _database.QueryAsync<Cls_ENCABEZADO_FACTURA>(sql);
        }
        /// <summary>
        /// Highest-ID discharge, flagged or not; empty on an empty table.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> GetUltimaDescarga()
        {
            string sql;
            sql = " SELECT* FROM Cls_Descarga_Directa WHERE ID = (SELECT MAX(ID) FROM Cls_Descarga_Directa)";
            return _database.QueryAsync<Cls_Descarga_Directa>(sql);
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_ENCABEZADO_FACTURA> GetENCABEZADOAsync(int id)
        {
            return _database.Table<Cls_ENCABEZADO_FACTURA>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }



        /// <summary>
        /// Expenses still at Procesado 0; PoneProcesadoGastoAsync takes them out.
        /// </summary>
        public Task<List<Cls_GASTOS>> GetGastoSinProcesarAsync()
        {
            return _database.Table<Cls_GASTOS>().Where(i => i.Procesado == false).ToListAsync();
        }
        /// <summary>
        /// Cash breakdowns still at Procesado 0; PoneProcesadoDesgloseBilletesAsync takes them out.
        /// </summary>
        public Task<List<ClsBilletesMonedas>> GetDesgloseBilletesSinProcesarAsync()
        {
            return _database.Table<ClsBilletesMonedas>().Where(i => i.Procesado == false).ToListAsync();
        }
        /// <summary>
        /// Visits still at PROCESADO 0; PoneProcesadoVisitasClientesAsync takes them out.
        /// </summary>
        public Task<List<Cls_VisitasClientes>> GetVisitasClientesSinProcesarAsync()
        {
            return _database.Table<Cls_VisitasClientes>().Where(i => i.PROCESADO == false).ToListAsync();
        }
        /// <summary>
        /// Tank rows still at PROCESADO 0; PoneProcesadoRegistroTanqueAsync takes them out.
        /// </summary>
        public Task<List<Cls_Registra_Tanque>> Get_Registro_Tanque_SinProcesarAsync()
        {
            return _database.Table<Cls_Registra_Tanque>().Where(i => i.PROCESADO == false).ToListAsync();
        }
        /// <summary>
        /// Returns every row with no Procesado filter; GetInfoInicialSinProcesarAsync is the
        /// filtered query.
        /// </summary>
        public Task<List<Cls_Info_Inicial_Cilindros_Granel>> GetInfoInicialProcesarAsync()
        {
            return _database.Table<Cls_Info_Inicial_Cilindros_Granel>().ToListAsync();
        }
        /// <summary>
        /// Same result as GetTanques.
        /// </summary>
        public Task<List<Cls_Registra_Tanque>> GetRegistraTanqueAsync()
        {
            return _database.Table<Cls_Registra_Tanque>().ToListAsync();
        }
        /// <summary>
        /// Every discharge header, flagged or not.
        /// </summary>
        public Task<List<Cls_Descarga_Directa>> GetDescargaDirectaAsync()
        {
            return _database.Table<Cls_Descarga_Directa>().ToListAsync();
        }

        /// <summary>
        /// Same result as GetDetalleFacturasync.
        /// </summary>
        public Task<List<Cls_DETALLE_FACTURA>> GetDetallesAsync()
        {
            return _database.Table<Cls_DETALLE_FACTURA>().ToListAsync();
        }
        /// <summary>
        /// Same result as GetBILLETESAsync.
        /// </summary>
        public Task<List<ClsBilletesMonedas>> GetBilletesAsync()
        {
            return _database.Table<ClsBilletesMonedas>().ToListAsync();
        }
        /// <summary>
        /// Rows still at Procesado 0; PoneProcesadoInfoInicialAsync takes them out.
        /// </summary>
        public Task<List<Cls_Info_Inicial_Cilindros_Granel>> GetInfoInicialSinProcesarAsync()
        {
            return _database.Table<Cls_Info_Inicial_Cilindros_Granel>().Where(i => i.Procesado == false).ToListAsync();
        }
        
        /// <summary>
        /// Rows still at PROCESADO 0; PoneProcesadoClientesTomsAppAsync takes them out.
        /// </summary>
        public Task<List<Cls_Clientes_LordaTro>> GetClientesLordaTroSinProcesarAsync()
        {
            return _database.Table<Cls_Clientes_LordaTro>().Where(i => i.PROCESADO == false).ToListAsync();
        }
        /// <summary>
        /// Flagged expenses not yet acknowledged through EliminadoPoneProcesadsync.
        /// </summary>
        public Task<List<Cls_GASTOS>> GetGastoSinProcesarEliminadoAsync()
        {
            string sql;
            sql = "SELECT * FROM Cls_GASTOS where Eliminado=1 AND EliminadoProcesado=0";
            return _database.QueryAsync<Cls_GASTOS>(sql);
        }
        /// <summary>
        /// Flagged change headers not yet acknowledged through EliminadoPoneProcesadsync.
        /// </summary>
        public Task<List<Cls_Registro_cambios>> Get_Registro_cambios_SinProcesarEliminadoAsync()
        {
            string sql;
            sql = "SELECT * FROM Cls_Registro_cambios where Eliminado=1 AND EliminadoProcesado=0";
            return _database.QueryAsync<Cls_Registro_cambios>(sql);
        }

        /// <summary>
        /// Every tank row whose IdCliente equals the argument exactly.
        /// </summary>
        public Task<List<Cls_Registra_Tanque>> GetSeriesTanquesAsync(string VarCodigoCliente)
        {
            string sql;
            sql = "SELECT * FROM Cls_Registra_Tanque where IdCliente=?";
            return _database.QueryAsync<Cls_Registra_Tanque>(sql, VarCodigoCliente);
        }

        /// <summary>
        /// Matches by IdNube. The int is inlined into the SQL text, so nothing is bound.
        /// </summary>
        public Task<List<Cls_Registra_Tanque>> GetSeriesTanquesAsyncIdNube(int VarIdNube)
        {
            string sql;
            sql = "SELECT * FROM Cls_Registra_Tanque where IdNube="  + VarIdNube;
            return _database.QueryAsync<Cls_Registra_Tanque>(sql);
        }
        /// <summary>
        /// Every tank row, unordered.
        /// </summary>
        public Task<List<Cls_Registra_Tanque>> GetTanques()
        {
            return _database.Table<Cls_Registra_Tanque>().ToListAsync();
        }
        /// <summary>
        /// Every Cls_Encabezado_Hacienda row, unordered.
        /// </summary>
        public Task<List<Cls_Encabezado_Hacienda>> GetFacturaHacienda()
        {
            return _database.Table<Cls_Encabezado_Hacienda>().ToListAsync();
        }




        /// <summary>
        /// Lowers ReImprimirFactCopia by one in a single UPDATE, so the read and write cannot
        /// interleave with another statement. The statement does not look at the current value
        /// before lowering it.
        /// </summary>
        public Task<int> ActualizaENCABEZADOCopia(int Id)
        {
            string sql;
            sql = "update Cls_ENCABEZADO_FACTURA set ReImprimirFactCopia = (ReImprimirFactCopia -1) where ID =" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Same one-statement decrement, applied to ReImprimirFactOriginal.
        /// </summary>
        public Task<int> ActualizaEncabezadoOriginal(int Id)
        {
            string sql;
            sql = "update Cls_ENCABEZADO_FACTURA set ReImprimirFactOriginal = (ReImprimirFactOriginal-1) where ID =" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveENCABEZADOAsync(Cls_ENCABEZADO_FACTURA ENCABEZADO)
        {
            if (ENCABEZADO.ID != 0)
            {
                return _database.UpdateAsync(ENCABEZADO);
            }
            else
            {
                return _database.InsertAsync(ENCABEZADO);
            }
        }
        /// <summary>
        /// Writes UCaraA and UCaraB on every client row with that CODIGO; the floats are stored as
        /// REAL. Returns the number of rows changed, 0 for an unknown code.
        /// </summary>
        public Task<int> ActualizarContadoresAsync(float UCaraA, float UCaraB, string CODIGO)
        {
            string sql;
            sql = "update Cls_CLIENTES set UCaraA=?, UCaraB=? where CODIGO=?";
            return _database.ExecuteAsync(sql, UCaraA, UCaraB, CODIGO);
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveDescargaDirectaAsync(Cls_Descarga_Directa descarga)
        {
            if (descarga.ID != 0)
            {
                return _database.UpdateAsync(descarga);
            }
            else
            {
                return _database.InsertAsync(descarga);
            }
        }
        /// <summary>
        /// Hard delete by primary key, unlike the Eliminado flag set by
        /// ActualizaEliminarEncabezado.
        /// </summary>
        public Task<int> DeleteENCABEZADOAsync(Cls_ENCABEZADO_FACTURA ENCABEZADO)
        {
            return _database.DeleteAsync(ENCABEZADO);
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaENCABEZADOAsync(Cls_ENCABEZADO_FACTURA ENCABEZADO)
        {
            await _database.DeleteAsync(ENCABEZADO);
            return await _database.InsertAsync(ENCABEZADO);
        }
        /// <summary>
        /// Empties Cls_ENCABEZADO_FACTURA and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasENCABEZADOAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_ENCABEZADO_FACTURA");
        }
        /// <summary>
        /// Sets Procesado = 1 and stores IDNube in IdNubeFinal. Column names ignore case in SQLite,
        /// so Procesado is the column behind the PROCESADO member that
        /// GetENCABEZADOSinProcesarAsync filters on.
        /// </summary>
        public Task<int> PoneProcesadoENCABEZADOAsync(int Id, int IDNube)
        {
            string sql = "update Cls_ENCABEZADO_FACTURA set Procesado=1, IdNubeFinal=" + IDNube + " where id=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Same Procesado and IdNubeFinal update for a discharge, taking it out of
        /// GetDescargaSinProcesarAsync.
        /// </summary>
        public Task<int> PoneProcesadoDESCARGAAsync(int Id, int IDNube)
        {
            string sql = "update Cls_Descarga_Directa set Procesado=1, IdNubeFinal=" + IDNube + " where id=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Same update for one payment row, taking it out of GetFORMA_PAGOSINPROCESARAsync.
        /// </summary>
        public Task<int> PoneProcesadoFORMAPAGOsync(int Id, int IDNube)
        {
            string sql = "update Cls_FORMA_PAGO set Procesado=1, IdNubeFinal=" + IDNube + " where id=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Flags only the header and stores bitacora as a bound parameter. Its lines and payments
        /// need their own calls, ActualizaEliminarDetalle and ActualizaEliminarFormaPago, which
        /// both key on IDFACTURA.
        /// </summary>
        public Task<int> ActualizaEliminarEncabezado(int Id, string bitacora)
        {
            string sql = "update Cls_ENCABEZADO_FACTURA set Eliminado=1, bitacora =? where id=" + Id;
            return _database.ExecuteAsync(sql, bitacora);
        }
        /// <summary>
        /// Flags one change header; it then drops out of DevuelveReporteRegistroCambios and
        /// GetRegistroCambioDetallesAsync.
        /// </summary>
        public Task<int> ActualizaEliminarCambio(int Id)
        {
            string sql = "update Cls_Registro_cambios set Eliminado=1 where id=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Flags the discharge header only; its lines need ActualizaEliminarDetalleDescarga.
        /// </summary>
        public Task<int> ActualizaEliminarDescargaDirecta(int Id)
        {
            string sql = "update Cls_Descarga_Directa set Eliminado=1 where id=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Flags every line of the invoice, matched by IDFACTURA rather than by the line's own ID.
        /// </summary>
        public Task<int> ActualizaEliminarDetalle(int Id)
        {
            string sql = "update Cls_DETALLE_FACTURA set Eliminado=1 where IDFACTURA=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Flags every line of the discharge, matched by IDDESCARGADIRECTA.
        /// </summary>
        public Task<int> ActualizaEliminarDetalleDescarga(int Id)
        {
            string sql = "update Cls_DETALLE_DESCARGA_DIRECTA set Eliminado=1 where IDDESCARGADIRECTA=" + Id;
            return _database.ExecuteAsync(sql);
        }
        
        /// <summary>
        /// Flags every payment row of the invoice, matched by IDFACTURA.
        /// </summary>
        public Task<int> ActualizaEliminarFormaPago(int Id)
        {
            string sql = "update Cls_FORMA_PAGO set Eliminado=1 where IDFACTURA=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Removes expense rows outright instead of flagging them. The match is on IdNubeFinal, the
        /// value PoneProcesadoGastoAsync writes, not on the local ID.
        /// </summary>
        public Task<int> EliminarGastosqlite(int Id)
        {
            string sql = "DELETE FROM Cls_GASTOS where IdNubeFinal =" + Id;
            return _database.ExecuteAsync(sql);
        }
        
        /// <summary>
        /// Sets Procesado = 1 and records varIdFinal in IdNubeFinal, which EliminarGastosqlite
        /// later matches on.
        /// </summary>
        public Task<int> PoneProcesadoGastoAsync(int Id, int varIdFinal)
        {
            string sql = "update Cls_GASTOS set Procesado=1, IdNubeFinal = " + varIdFinal + "  where id=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Same Procesado and IdNubeFinal update for a cash-breakdown row.
        /// </summary>
        public Task<int> PoneProcesadoDesgloseBilletesAsync(int Id, int varIdFinal)
        {
            string sql = "update ClsBilletesMonedas set Procesado=1, IdNubeFinal = " + varIdFinal + "  where id=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Sets PROCESADO = 1 on one visit and returns the count changed.
        /// </summary>
        public Task<int> PoneProcesadoVisitasClientesAsync(int Id)
        {
            string sql = "update Cls_VisitasClientes set PROCESADO=1 where ID=" + Id;
            return _database.ExecuteAsync(sql);

        }
        /// <summary>
        /// Sets PROCESADO = 1 on one tank row.
        /// </summary>
        public Task<int> PoneProcesadoRegistroTanqueAsync(int Id)
        {
            string sql = "update Cls_Registra_Tanque set PROCESADO=1 where ID=" + Id;
            return _database.ExecuteAsync(sql);

        }
        /// <summary>
        /// Sets Procesado = 1 on one Cls_Info_Inicial_Cilindros_Granel row.
        /// </summary>
        public Task<int> PoneProcesadoInfoInicialAsync(int Id)
        {
            string sql = "update Cls_Info_Inicial_Cilindros_Granel set Procesado=1 where ID=" + Id;
            return _database.ExecuteAsync(sql);

        }

        

        /// <summary>
        /// Sets PROCESADO = 1 on one Cls_Clientes_LordaTro row.
        /// </summary>
        public Task<int> PoneProcesadoClientesTomsAppAsync(int Id)
        {
            string sql = "update Cls_Clientes_LordaTro set PROCESADO=1 where ID=" + Id;
            return _database.ExecuteAsync(sql);

        }


        /// <summary>
        /// Shared acknowledgement for flagged rows: sets EliminadoProcesado = 1 in table tabla
        /// where column campo equals Id. Both names are pasted into the SQL text, so they must be
        /// exact table and column names. Afterwards the matching SinSinProcesarEliminado query
        /// stops returning those rows.
        /// </summary>
        public Task<int> EliminadoPoneProcesadsync(int Id, string tabla, string campo)
        {
            string sql = "update " + tabla + " set EliminadoProcesado=1 where " + campo + "=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Sets Procesado = 1 on one header without touching IdNubeFinal, unlike
        /// PoneProcesadoENCABEZADOAsync.
        /// </summary>
        public Task<int> GetCierre(int Id)
        {
            string sql = "update Cls_ENCABEZADO_FACTURA set Procesado=1 where id=" + Id;
            return _database.ExecuteAsync(sql);
        }

        /// <summary>
        /// Every payment row, unordered.
        /// </summary>
        public Task<List<Cls_FORMA_PAGO>> GetFORMA_PAGOAsync()
        {
            return _database.Table<Cls_FORMA_PAGO>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_FORMA_PAGO> GetFORMA_PAGOAsync(int id)
        {
            return _database.Table<Cls_FORMA_PAGO>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Payment rows of one invoice, flagged ones included.
        /// </summary>
        public Task<List<Cls_FORMA_PAGO>> GetFORMA_PAGOFACTURAAsync(int idFactura)
        {
            return _database.Table<Cls_FORMA_PAGO>().Where(i => i.IDFACTURA == idFactura).ToListAsync();
        }
        /// <summary>
        /// Same query as GetDetallesFacturaAsync.
        /// </summary>
        public Task<List<Cls_DETALLE_FACTURA>> GetDetalleFactura(int idFactura)
        {
            return _database.Table<Cls_DETALLE_FACTURA>().Where(i => i.IDFACTURA == idFactura).ToListAsync();
        }

        /// <summary>
        /// Same query as GetDetalleDescargaAsync.
        /// </summary>
        public Task<List<Cls_DETALLE_DESCARGA_DIRECTA>> GetDetalleDescargaDirecta(int idFactura)
        {
            return _database.Table<Cls_DETALLE_DESCARGA_DIRECTA>().Where(i => i.IDDESCARGADIRECTA == idFactura).ToListAsync();
        }

        /// <summary>
        /// Payment rows still at PROCESADO 0.
        /// </summary>
        public Task<List<Cls_FORMA_PAGO>> GetFORMA_PAGOSINPROCESARAsync()
        {
            return _database.Table<Cls_FORMA_PAGO>().Where(i => i.PROCESADO == false).ToListAsync();
        }
        /// <summary>
        /// Overwrites amounts, references and banks on every payment row of the invoice, and also
        /// sets Eliminado = 1. Those rows then appear in GetFORMA_PAGOSinSinProcesarEliminadoAsync
        /// until EliminadoPoneProcesadsync acknowledges them.
        /// </summary>
        public Task<int> ActualizaFormaPagoSqlite(int IdFactura, decimal EFECTIVO, decimal CHEQUEMONTO, decimal TRANSFERENCIAMONTO, string TRANSFERENCIAREFERENCIA, string CHEQUEREFERENCIA, string TRANSFERENCIABANCO, string CHEQUEBANCO)
        {
            string sql;

            sql = "update Cls_FORMA_PAGO set EFECTIVO=?,CHEQUEMONTO=?,TRANSFERENCIAMONTO=?,TRANSFERENCIAREFERENCIA=?,CHEQUEREFERENCIA=?,TRANSFERENCIABANCO=?,CHEQUEBANCO =?, Eliminado= 1 where IDFACTURA=" + IdFactura;

            // The seven values bind to the seven ? in the order they appear in the SET list; the
            // invoice ID is already inlined.
            return _database.ExecuteAsync(sql, EFECTIVO, CHEQUEMONTO, TRANSFERENCIAMONTO, TRANSFERENCIAREFERENCIA, CHEQUEREFERENCIA, TRANSFERENCIABANCO, CHEQUEBANCO);
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveFORMA_PAGOAsync(Cls_FORMA_PAGO FORMA_PAGO)
        {
            if (FORMA_PAGO.ID != 0)
            {
                return _database.UpdateAsync(FORMA_PAGO);
            }
            else
            {
                return _database.InsertAsync(FORMA_PAGO);
            }
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> DeleteFORMA_PAGOAsync(Cls_FORMA_PAGO FORMA_PAGO)
        {
            return _database.DeleteAsync(FORMA_PAGO);
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaFORMA_PAGOAsync(Cls_FORMA_PAGO FORMA_PAGO)
        {
            await _database.DeleteAsync(FORMA_PAGO);
            return await _database.InsertAsync(FORMA_PAGO);
        }
        /// <summary>
        /// Empties Cls_FORMA_PAGO and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasFORMA_PAGOAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_FORMA_PAGO");
        }


        /// <summary>
        /// Rows whose VALOR equals the argument exactly; an empty list means no such value is
        /// stored.
        /// </summary>
        public Task<List<Cls_Version>> version(string Version)
        {
            string sql;
            sql = "SELECT * FROM Cls_Version where VALOR = ?";
            return _database.QueryAsync<Cls_Version>(sql, Version);
        }

        /// <summary>
        /// Every expense row, unordered.
        /// </summary>
        public Task<List<Cls_GASTOS>> GetGASTOSAsync()
        {
            return _database.Table<Cls_GASTOS>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_GASTOS> GetGASTOSAsync(int id)
        {
            return _database.Table<Cls_GASTOS>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveGASTOSAsync(Cls_GASTOS gastos)
        {
            if (gastos.ID != 0)
            {
                return _database.UpdateAsync(gastos);
            }
            else
            {
                return _database.InsertAsync(gastos);
            }
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> DeleteGASTOSAsync(Cls_GASTOS gastos)
        {
            return _database.DeleteAsync(gastos);
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaGASTOSAsync(Cls_GASTOS gastos)
        {
            await _database.DeleteAsync(gastos);
            return await _database.InsertAsync(gastos);
        }
        /// <summary>
        /// Empties Cls_GASTOS; DeleteTodasGastosAsync runs the same statement.
        /// </summary>
        public Task<int> DeleteTodasGASTOSAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_GASTOS");
        }

        /// <summary>
        /// Unflagged expenses of one compania dated on FechaHoy's day, using the same
        /// minus-one-tick window as DevuelveUltimoSuministroCombustible.
        /// </summary>
        public Task<List<Cls_GASTOS>> DevuelveUltimoGasto(DateTime FechaHoy, string CodCompania)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_GASTOS  WHERE Eliminado = 0  AND compania=? AND  fecha > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;
            return _database.QueryAsync<Cls_GASTOS>(sql, CodCompania);
        }

        /// <summary>
        /// Every Cls_Lista_Gastos row, unordered.
        /// </summary>
        public Task<List<Cls_Lista_Gastos>> GetListaGASTOSAsync()
        {
            return _database.Table<Cls_Lista_Gastos>().ToListAsync();
        }
        /// <summary>
        /// Every bank row, unordered.
        /// </summary>
        public Task<List<Cls_lista_Bancos>> GetListaBancosSAsync()
        {
            return _database.Table<Cls_lista_Bancos>().ToListAsync();
        }
        /// <summary>
        /// Same result as GetCLIENTESAsync().
        /// </summary>
        public Task<List<Cls_CLIENTES>> GetListaClientesSAsync()
        {
            return _database.Table<Cls_CLIENTES>().ToListAsync();
        }
        /// <summary>
        /// Every version row, unordered.
        /// </summary>
        public Task<List<Cls_Version>> GetVersionSAsync()
        {
            return _database.Table<Cls_Version>().ToListAsync();
        }
        /// <summary>
        /// Every visit row, flagged or not.
        /// </summary>
        public Task<List<Cls_VisitasClientes>> GetVisitasClientesSAsync()
        {
            return _database.Table<Cls_VisitasClientes>().ToListAsync();
        }
        /// <summary>
        /// Every Cls_Clientes_LordaTro row, unordered.
        /// </summary>
        public Task<List<Cls_Clientes_LordaTro>> GetClientesLordaTroSAsync()
        {
            return _database.Table<Cls_Clientes_LordaTro>().ToListAsync();
        }
        /// <summary>
        /// Every Cls_MOTIVOS_NOCOMPRA row, unordered.
        /// </summary>
        public Task<List<Cls_MOTIVOS_NOCOMPRA>> GetListaMotivoNoCompraSAsync()
        {
            return _database.Table<Cls_MOTIVOS_NOCOMPRA>().ToListAsync();
        }
        public Task<int> SincronizaListaGastosAsync(Cls_Lista_Gastos gastos)
        {
            _database.DeleteAsync(gastos);
            return _database.InsertAsync(gastos);
        }

        public Task<int> SincronizaListaBancosAsync(Cls_lista_Bancos bancos)
        {
            _database.DeleteAsync(bancos);
            return _database.InsertAsync(bancos);
        }
        public Task<int> SincronizaListaMotivoNOCompraAsync(Cls_MOTIVOS_NOCOMPRA motivos)
        {
            _database.DeleteAsync(motivos);
            return _database.InsertAsync(motivos);
        }

        public Task<int> SincronizaVersionAsync(Cls_Version version)
        {
            _database.DeleteAsync(version);
            return _database.InsertAsync(version);
        }

        /// <summary>
        /// Delete-by-key then insert, awaited in order.
        /// </summary>
        public async Task<int> SincronizaListaTanquesAsync(Cls_Registra_Tanque tanque)
        {
            await _database.DeleteAsync(tanque);
            return await _database.InsertAsync(tanque);
        }
        public Task<int> SincronizaFacturasHaciendaAsync(Cls_Encabezado_Hacienda encabezado)
        {
            _database.DeleteAsync(encabezado);
            return _database.InsertAsync(encabezado);
        }
        




        /// <summary>
        /// Rows of one TIPO dated on FechaHoy's day. This table's date column is Date, not Fecha.
        /// </summary>
        public Task<List<Cls_Info_Inicial_Cilindros_Granel>> DevuelveUltimoInfoInicial(DateTime FechaHoy, string varTipo)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_Info_Inicial_Cilindros_Granel  WHERE TIPO =? AND    Date > " + varFechaInicio.Ticks + " AND Date < " + varFechaFinal.Ticks;
            return _database.QueryAsync<Cls_Info_Inicial_Cilindros_Granel>(sql, varTipo);
        }

        /// <summary>
        /// Every visit dated on FechaHoy's day, with no processing or client filter.
        /// </summary>
        public Task<List<Cls_VisitasClientes>> DevuelveVisitas(DateTime FechaHoy)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM Cls_VisitasClientes  WHERE fecha > " + varFechaInicio.Ticks + " AND fecha < " + varFechaFinal.Ticks;
            return _database.QueryAsync<Cls_VisitasClientes>(sql);
        }
        /// <summary>
        /// Empties Cls_Lista_Gastos.
        /// </summary>
        public Task<int> DeleteTodasListaGastosAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Lista_Gastos");
        }

        /// <summary>
        /// Same table as DeleteTodasBANCOAsync, since identifier case does not matter.
        /// </summary>
        public Task<int> DeleteTodasBancosAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Lista_Bancos");
        }
        /// <summary>
        /// Empties Cls_MOTIVOS_NOCOMPRA.
        /// </summary>
        public Task<int> DeleteTodasListaMotivosNOcompraAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_MOTIVOS_NOCOMPRA");
        }
        /// <summary>
        /// Empties Cls_Version.
        /// </summary>
        public Task<int> DeleteTodasVersionAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Version");
        }
        /// <summary>
        /// Empties Cls_Registra_Tanque; SincronizaListaTanquesAsync refills it.
        /// </summary>
        public Task<int> DeleteTodasTanquesAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Registra_Tanque");
        }
        /// <summary>
        /// Empties Cls_Encabezado_Hacienda.
        /// </summary>
        public Task<int> DeleteTodasFacturasHaciendaAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_Encabezado_Hacienda");
        }
        /// <summary>
        /// Same statement as DeleteTodasGASTOSAsync.
        /// </summary>
        public Task<int> DeleteTodasGastosAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_GASTOS");
        }

        /// <summary>
        /// Writes a Cls_VisitasClientes row: update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveMotivoNoCompraAsync(Cls_VisitasClientes detalle)
        {
            if (detalle.ID != 0)
            {
                return _database.UpdateAsync(detalle);
            }
            else
            {
                return _database.InsertAsync(detalle);
            }
        }

        /// <summary>
        /// Update for a non-zero ID, insert for zero. On insert, a new header starts out of the
        /// Eliminado lists until ActualizaEliminarCambio flags it.
        /// </summary>
        public Task<int> SaveRegistroCambiosAsync(Cls_Registro_cambios detalle)
        {
            if (detalle.ID != 0)
            {
                return _database.UpdateAsync(detalle);
            }
            else
            {
                return _database.InsertAsync(detalle);
            }
        }


        /// <summary>
        /// Change headers still at PROCESADO 0; PoneProcesadoRegistroCambioAsync takes them out.
        /// </summary>
        public Task<List<Cls_Registro_cambios>> GetCambiosAsync()
        {
            return this._database.Table<Cls_Registro_cambios>().Where(i => i.PROCESADO == false).ToListAsync();
        }
        
        /// <summary>
        /// Copies a header's IDNube into IdNubeEncabezado on every detail row whose
        /// CodigoEncabezado equals the local header ID.
        /// </summary>
        public Task<int> ActualizaIdnubeCambiosDetalleAsync(int CodigoRegistro, int IDNube)
        {
            string sql = "update Cls_Registro_cambios_Detalles set IdNubeEncabezado =" + IDNube + " where CodigoEncabezado =" + CodigoRegistro;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Sets PROCESADO = 1 and IdNubeFinal on one change header.
        /// </summary>
        public Task<int> PoneProcesadoRegistroCambioAsync(int Id, int varIdFinal)
        {
            string sql = "update Cls_Registro_cambios set PROCESADO=1, IdNubeFinal = " + varIdFinal + " where ID=" + Id;
            return _database.ExecuteAsync(sql);
        }
        /// <summary>
        /// Same query as GetCambiosDetallesAsync.
        /// </summary>
        public Task<List<Cls_Registro_cambios_Detalles>> GetDetallesListaCambiosAsync(int IdOrden)
        {
            return _database.Table<Cls_Registro_cambios_Detalles>().Where(i => i.CodigoEncabezado == IdOrden).ToListAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveDetallesRegistroCambiosAsync(Cls_Registro_cambios_Detalles detalle)
        {
            if (detalle.ID != 0)
            {
                return _database.UpdateAsync(detalle);
            }
            else
            {
                return _database.InsertAsync(detalle);
            }
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveRegistroTanqueAsync(Cls_Registra_Tanque detalle)
        {
            if (detalle.ID != 0)
            {
                return _database.UpdateAsync(detalle);
            }
            else
            {
                return _database.InsertAsync(detalle);
            }
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveClienteLordaTroAsync(Cls_Clientes_LordaTro detalle)
        {
            if (detalle.ID != 0)
            {
                return _database.UpdateAsync(detalle);
            }
            else
            {
                return _database.InsertAsync(detalle);
            }
        }

        /// <summary>
        /// Attachments at PROCESADO 0 that already have a CodigoNube. ActualizaIdnubeAdjuntoAsync
        /// fills that column, so an attachment is listed only after it has one. It leaves once
        /// PoneProcesadoAdjuntolAsync sets PROCESADO.
        /// </summary>
        public Task<List<Cls_Archivos_Adjuntos>> GetAdjuntoSinProcesarAsync()
        {
            string sql;
            sql = "SELECT * FROM Cls_Archivos_Adjuntos where PROCESADO=0 AND CodigoNube IS NOT NULL ";
            return _database.QueryAsync<Cls_Archivos_Adjuntos>(sql);
        }
        /// <summary>
        /// Sets PROCESADO = 1 on one attachment.
        /// </summary>
        public Task<int> PoneProcesadoAdjuntolAsync(int Id)
        {
            string sql = "update Cls_Archivos_Adjuntos set PROCESADO=1 where ID=" + Id;
            return _database.ExecuteAsync(sql);

        }
        /// <summary>
        /// Always inserts, with no ID check.
        /// </summary>
        public Task<int> SaveAdjuntoAsync(Cls_Archivos_Adjuntos detalle)
        {
            return _database.InsertAsync(detalle);
        }
        /// <summary>
        /// Sets CodigoNube on every attachment whose CodigoRegistro matches, which makes them
        /// eligible for GetAdjuntoSinProcesarAsync.
        /// </summary>
        public Task<int> ActualizaIdnubeAdjuntoAsync(int CodigoRegistro, int IDNube)
        {
            string sql = "update Cls_Archivos_Adjuntos set CodigoNube =" + IDNube + " where CodigoRegistro =" + CodigoRegistro;
            return _database.ExecuteAsync(sql);
        }



        /// <summary>
        /// Every cash-breakdown row, unordered.
        /// </summary>
        public Task<List<ClsBilletesMonedas>> GetBILLETESAsync()
        {
            return _database.Table<ClsBilletesMonedas>().ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<ClsBilletesMonedas> GetBILLETESAsync(int id)
        {
            return _database.Table<ClsBilletesMonedas>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveBILLETESAsync(ClsBilletesMonedas BILLETES)
        {
            if (BILLETES.ID != 0)
            {
                return _database.UpdateAsync(BILLETES);
            }
            else
            {
                return _database.InsertAsync(BILLETES);
            }
        }
        /// <summary>
        /// Deletes by the object's primary key.
        /// </summary>
        public Task<int> DeleteBILLETESAsync(ClsBilletesMonedas BILLETES)
        {
            return _database.DeleteAsync(BILLETES);
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaBILLETESAsync(ClsBilletesMonedas BILLETES)
        {
            await _database.DeleteAsync(BILLETES);
            return await _database.InsertAsync(BILLETES);
        }
        /// <summary>
        /// Empties ClsBilletesMonedas and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasBILLETESAsync()
        {
            return _database.ExecuteAsync("DELETE FROM ClsBilletesMonedas");
        }
        /// <summary>
        /// Unflagged cash breakdowns of one compania dated on FechaHoy's day, using the same strict
        /// tick window as the other day queries.
        /// </summary>
        public Task<List<ClsBilletesMonedas>> DevuelveUltimoBilletes(DateTime FechaHoy, string CodCompania)
        {
            string sql;
            DateTime varFechaInicio = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddTicks(-1);
            DateTime varFechaFinal = new DateTime(FechaHoy.Year, FechaHoy.Month, FechaHoy.Day).AddDays(1);
            sql = "SELECT * FROM ClsBilletesMonedas  WHERE Eliminado = 0  AND compania=? AND  fecha > " + varFechaInicio.Ticks + " AND FECHA < " + varFechaFinal.Ticks;
            return _database.QueryAsync<ClsBilletesMonedas>(sql, CodCompania);
        }

        /// <summary>
        /// Every discharge line, flagged or not.
        /// </summary>
        public Task<List<Cls_DETALLE_DESCARGA_DIRECTA>> GetDetalleDescargaDirectaAsync()
        {
            return _database.Table<Cls_DETALLE_DESCARGA_DIRECTA>().ToListAsync();
        }
        /// <summary>
        /// Lines of one discharge; same as GetDetalleDescargaAsync.
        /// </summary>
        public Task<List<Cls_DETALLE_DESCARGA_DIRECTA>> GetDetalleDescargaDirectaAsync(int IdOrden)
        {
            return _database.Table<Cls_DETALLE_DESCARGA_DIRECTA>().Where(i => i.IDDESCARGADIRECTA == IdOrden).ToListAsync();
        }
        /// <summary>
        /// ID lookup; null when absent.
        /// </summary>
        public Task<Cls_DETALLE_DESCARGA_DIRECTA> GetDetallesDescargaDirectaAsync(int id)
        {
            return _database.Table<Cls_DETALLE_DESCARGA_DIRECTA>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Update for a non-zero ID, insert for zero.
        /// </summary>
        public Task<int> SaveDetalleDescargaDirectaAsync(Cls_DETALLE_DESCARGA_DIRECTA detalle)
        {
            if (detalle.ID != 0)
            {
                return _database.UpdateAsync(detalle);
            }
            else
            {
                return _database.InsertAsync(detalle);
            }
        }
        /// <summary>
        /// Delete-by-key then insert.
        /// </summary>
        public async Task<int> SincronizaDetalleDescargaDirectaAsync(Cls_DETALLE_DESCARGA_DIRECTA detalle)
        {
            await _database.DeleteAsync(detalle);
            return await _database.InsertAsync(detalle);
        }
        /// <summary>
        /// Empties Cls_DETALLE_DESCARGA_DIRECTA and returns the count removed.
        /// </summary>
        public Task<int> DeleteTodasDetalleDescargaDirectaAsync()
        {
            return _database.ExecuteAsync("DELETE FROM Cls_DETALLE_DESCARGA_DIRECTA");
        }
        /// <summary>
        /// Hard delete by primary key, unlike the flag set by ActualizaEliminarDetalleDescarga.
        /// </summary>
        public Task<int> DeleteDetalleDescargaDirectaAsync(Cls_DETALLE_DESCARGA_DIRECTA detalle)
        {
            return _database.DeleteAsync(detalle);
        }

    }
}
