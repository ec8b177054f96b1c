// Stand-in for Microsoft SQL Server (the company server holding the INTGRADO and LORDATRO catalogs that
// the app reaches through System.Data.SqlClient). Commands:
//   dotnet run --project stubs/SqlServer -- [--port N] [--data DIR]
//       serves TDS on 127.0.0.1:N (default 1433) until killed.
//   dotnet run --project stubs/SqlServer -- [--data DIR] --exec CATALOG "T-SQL"
//       runs one batch on the stored data as the server's administrator (add users, routes, prices,
//       approve a device: UPDATE LordaTro_Validar_Dispositivo SET Valido=1 WHERE Dispositivo='X') and
//       prints a header line and a tab-separated line per row, or the row count; then exits.
// DIR defaults to $LORDATRO_SQLSERVER_DATA, else <local application data>/LordaTroSqlServer (on Linux
// $XDG_DATA_HOME or ~/.local/share). It holds INTGRADO.db and LORDATRO.db, made from Schema/*.sql when
// missing; delete them to start again empty.
using System;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        public static int Main(string[] args)
        {
            int port = 1433;
            string data = Environment.GetEnvironmentVariable("LORDATRO_SQLSERVER_DATA");
            if (string.IsNullOrEmpty(data))
                data = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "LordaTroSqlServer");
            string catalog = null, sql = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port" when i + 1 < args.Length: port = int.Parse(args[++i]); break;
                    case "--data" when i + 1 < args.Length: data = args[++i]; break;
                    case "--exec" when i + 2 < args.Length: catalog = args[++i]; sql = args[++i]; break;
                    default:
                        Console.Error.WriteLine("usage: SqlServer [--port N] [--data DIR] | [--data DIR] --exec CATALOG \"SQL\"");
                        return 2;
                }
            }
            if (sql != null)
            {
                try
                {
                    var engine = new SqlEngine(data);
                    Console.Write(engine.Exec(catalog, sql).ToString());
                    return 0;
                }
                catch (Exception e) when (e is SqlStandInException || e is ArgumentException)
                {
                    Console.Error.WriteLine($"Msg {(e as SqlStandInException)?.Number ?? 0}: {e.Message}");
                    return 1;
                }
            }
            var server = new TdsServer(data, port);
            server.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port} (catalogs INTGRADO, LORDATRO in {server.DataDirectory})");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
