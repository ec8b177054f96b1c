/*
 * Sets up the application and chooses its first page. The constructor initializes the DevExpress
 * editors and grid and registers a mock data store. It then starts three async void methods
 * without awaiting them: two read the server address and hour count from a local SQLite database
 * into static fields, and one loads the stored user to pick MainPage. The constructor returns
 * before these reads finish, so other code may see the static fields unset until they complete.
 */
using System;

using Xamarin.Forms;
using LordaTro.Services;

using DevExpress.XamarinForms.DataGrid;
using DevExpress.XamarinForms.Editors;


using LordaTro.Clases;
using LordaTro.Views;
using System.Threading.Tasks;
using System.Collections.Generic;
using LordaTro.Data;
using System.IO;

namespace LordaTro {
    public partial class App : Application {

        /// <summary>
        /// Created on first use by the Database getter below and shared by every caller.
        /// </summary>
        static DB_LITE databaseLite;

        public static DB_LITE Database {
            get {
                if (databaseLite == null) {
                    // The database file sits in the local application data folder.
                    databaseLite = new DB_LITE(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NornetraLordaTro.db3"));
                }
                return databaseLite;
            }
        }



        public static Cls_USUARIO_SQLITE UsuarioActualApp;

        public static string ServidorBD;

        public static string servidorDos;

        public static int CantidadHoras;


        /// <summary>
        /// Reads the first stored server row and writes it to servidorDos. It yields null when the
        /// table is empty.
        /// </summary>
        private async Task<string> DevuelveConexionAsync() {
            List<Cls_Conexion> lstconexión = await Database.GetListaServidorAsync();
            if (lstconexión.Count == 0) {
                servidorDos = null;
                return servidorDos;
            }
            servidorDos = lstconexión[0].SERVIDOR; 

            return servidorDos;
        }

        /// <summary>
        /// Takes the hour count from the first stored row, or yields 0 when the table is empty.
        /// </summary>
        private async Task<int> DevuelveHorasAsync() {
            List<Cls_Actualiza_Hora> lsthoras = await Database.GetListaHorasAsync();
            if (lsthoras.Count == 0) {
                CantidadHoras = 0;               
                return CantidadHoras;
            }
            CantidadHoras = lsthoras[0].CantidadHoras;

            return CantidadHoras;
        }


        public App() {
             
            DevExpress.XamarinForms.Editors.Initializer.Init();
            DevExpress.XamarinForms.DataGrid.Initializer.Init();
            InitializeComponent();


            DependencyService.Register<MockDataStore>();



            // UsuarioActualApp is non-null until CargaMenu replaces it with the stored record,
            // which can be null.
            UsuarioActualApp = new Cls_USUARIO_SQLITE();


            EstableceServidor();
            EstableceHora();


            CargaMenu();


        }


       
        /// <summary>
        /// A null result means no server row exists, so a fixed default address is used instead.
        /// </summary>
        async void EstableceServidor() {
            string valorServidor = await DevuelveConexionAsync();
            if (valorServidor != null) {
                ServidorBD = valorServidor;
            }
            else {
                ServidorBD = "203.0.113.10";
            }

        }


        async void EstableceHora() {
            int hora = await DevuelveHorasAsync();
            // An empty table and a stored zero both end with CantidadHoras at 0.
            if (hora != 0) {
                CantidadHoras = hora;
            }
            else {
                CantidadHoras = 0;
            }

        }



        async void CargaMenu() {


            // Looks up the user stored under key 0. Null sends the app to login, TipoFactura 0
            // opens the route-loading page, and any other value opens the shell.
            UsuarioActualApp = await Database.Get_USUARIO_SQLITE_Async(0);

            if (UsuarioActualApp == null) {
                MainPage = new LOGIN();

            }
            
            else {
                if (UsuarioActualApp.TipoFactura == 0) {
                    MainPage = new Frm_CARGA_RUTA_CEDI();
                }
                else {

                    
                    MainPage = new AppShell();
                }
            }

        }




        /// <summary>
        /// Runs from OnStart, so the culture change comes only after the constructor.
        /// </summary>
        void SetCultureToUSEnglish() {
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
        }

        protected override void OnStart() {
            SetCultureToUSEnglish();
        }

        protected override void OnSleep() {
        }

        protected override void OnResume() {
        }
    }
}
