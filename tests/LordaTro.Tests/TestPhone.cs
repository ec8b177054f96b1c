using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using LordaTro;
using PhoneStandIn;
using SqlServerStandIn;
using Xamarin.Forms.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LordaTro.Tests
{
    /// <summary>Starts the app through the phone stand-in on a fresh local data folder, as a new install.</summary>
    public static class TestPhone
    {
        /// <summary>
        /// One root per test process, so two runs on the same machine never share folders; every
        /// data folder and the server's files sit under it, and the exit handler deletes it all at
        /// once.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "lordatro-tests-" + Process.GetCurrentProcess().Id);
        /// <summary>
        /// Must stay above Server: static fields are initialised in text order, and StartServer
        /// reads both Root and Sql.
        /// </summary>
        static readonly TdsServer Sql = new TdsServer(Path.Combine(Root, "sqlserver"));

        /// <summary>The SQL Server stand-in, started once for the test run (the app's connection strings are fixed at first use).</summary>
        public static readonly string Server = StartServer();

        static string StartServer()
        {
            // Only IOException is swallowed, so a file still held open at exit does not fail the
            // process.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Root, true); } catch (IOException) { } };
            Sql.Start();
            // "host,port" is the SQL Server connection-string form for a TCP port.
            return "127.0.0.1," + Sql.Port;
        }

        /// <summary>A statement on the server, as its administrator runs it.</summary>
        public static QueryResult Exec(string catalog, string sql) => Sql.Exec(catalog, sql);

        /// <summary>
        /// Static, like the environment variables set below, so tests in this assembly must not run
        /// in parallel.
        /// </summary>
        public static string DataFolder { get; private set; }

        /// <summary>A fresh phone: new data folder, default settings; `prepare` runs before the app starts.</summary>
        public static Phone Start(Action prepare = null)
        {
            // Order matters: the folder and the server are reset before `prepare`, because
            // `prepare` writes into both, and the app starts last so it reads what was prepared.
            NewDataFolder();
            Sql.Reset();
            prepare?.Invoke();
            return Phone.Start();
        }

        public static void NewDataFolder()
        {
            DataFolder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            // .NET resolves the local application data folder from XDG_DATA_HOME on Linux, so each
            // phone gets an empty local store.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Environment.SetEnvironmentVariable("PHONE_SERVER", Server);
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "on");
            Environment.SetEnvironmentVariable("PHONE_DEVICE_ID", "TEST-DEVICE-1");
            Environment.SetEnvironmentVariable("PHONE_GPS", "9.93,-84.08");
            // Setting a variable to null removes it, so printer settings left by an earlier test
            // do not carry over.
            Environment.SetEnvironmentVariable("PHONE_PRINTERS", null);
            Environment.SetEnvironmentVariable("PHONE_PRINTER_DIR", null);
            // Clears the app's cached local database through reflection; otherwise App.Database
            // would keep the previous test's instance.
            typeof(App).GetField("databaseLite", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Null when no alert is showing.
        /// </summary>
        public static string Alert(this Phone phone) => phone.Alert?.Message;

        /// <summary>Runs the phone stand-in as its own process on the given data folder, typing the lines; returns what it printed.</summary>
        public static string RunChild(string dataFolder, params string[] lines)
        {
            var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Phone.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // Only these two are set here; every other PHONE_ variable is inherited from this
            // process's current environment.
            psi.Environment["XDG_DATA_HOME"] = dataFolder;
            psi.Environment["PHONE_SERVER"] = Server;
            using (var p = Process.Start(psi))
            {
                foreach (var l in lines) p.StandardInput.WriteLine(l);
                // Closing input ends the typed lines, so the child can finish.
                p.StandardInput.Close();
                // Output is read to the end before waiting, so the child cannot stall on a full
                // output pipe.
                var output = p.StandardOutput.ReadToEnd();
                // The text printed so far becomes the exception message.
                if (!p.WaitForExit(60000)) { p.Kill(); throw new TimeoutException(output); }
                return output;
            }
        }
    }
}
