/*
 * Lets the user pick a client from lists loaded from the local database: today's pending clients,
 * the full route list, clients near the current GPS position, or a text search. Each loader
 * replaces the shared field list and points lsvDetalle at it, and the search filters whatever list
 * holds. Selecting a row copies the client into Data and closes the modal page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LordaTro.Clases;
using LordaTro.Services;

namespace LordaTro.Views
{
    public partial class Frm_BUSCA_CLIENTES : ContentPage
    {
        /// <summary>
        /// Set only when a row is selected, with just CODIGO, NOMBRE and NOMBRE_COMERCIAL filled;
        /// it stays null if the page closes any other way.
        /// </summary>
        public Cls_CLIENTES Data { get; set; }
        /// <summary>
        /// Base list for the search bar; every loading handler replaces it, so a search filters the
        /// last list that was loaded, not what is on screen.
        /// </summary>
        private List<LordaTro.Clases.Cls_CLIENTES> list = new List<LordaTro.Clases.Cls_CLIENTES>();
        LordaTro.Services.ClsLocalizacion GPSActual = new LordaTro.Services.ClsLocalizacion();
        public Frm_BUSCA_CLIENTES()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance, so coming back from another page reloads today's pending
        /// clients and drops any search filter. An empty client catalog stops here with an alert,
        /// before the list or route label are touched.
        /// </summary>
        protected override async void OnAppearing()
        {
            var ClientesEnArchivoXRuta = await App.Database.GetListaClientesSAsync();
            if (ClientesEnArchivoXRuta.Count() == 0)
            {
                await DisplayAlert("Alert", "catálogo de Clientes se encuentra vacío favor sincronizar. ", "OK");
                return;
            }
            DateTime fechaactual = App.Database.GetAdjustedDateTime();
            var clientelist = await App.Database.GetCLIENTESAsync(fechaactual);
            TxtRuta.Text = clientelist[0].ID_VENDEDOR;
            System.Console.WriteLine((int)fechaactual.DayOfWeek);
            DayOfWeek rol = fechaactual.DayOfWeek;
            string Ruteo = "";
            // Maps the weekday to the one-letter code passed to DevuelveClientesPendientes, e.g.
            // Tuesday gives "K"; BtnXDia and BtnPendientes repeat this table, so a change must be
            // made in all three.
            if (rol == DayOfWeek.Monday) { Ruteo = "L"; }
            if (rol == DayOfWeek.Tuesday) { Ruteo = "K"; }
            if (rol == DayOfWeek.Wednesday) { Ruteo = "M"; }
            if (rol == DayOfWeek.Thursday) { Ruteo = "J"; }
            if (rol == DayOfWeek.Friday) { Ruteo = "V"; }
            if (rol == DayOfWeek.Saturday) { Ruteo = "S"; }
            if (rol == DayOfWeek.Sunday) { Ruteo = "D"; }
            list = await App.Database.DevuelveClientesPendientes(Ruteo, fechaactual);
            lsvDetalle.ItemsSource = list;
            base.OnAppearing();
            BuscaCliente.Focus();
           }

        void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var  detalle = e.SelectedItem as Cls_CLIENTES;
                
                // A new object is built, so Data is not the instance held in list, and it is
                // assigned before PopModalAsync so it is in place when the page closes.
                Data = new Cls_CLIENTES();
                Data.CODIGO = detalle.CODIGO;
                Data.NOMBRE = detalle.NOMBRE;
                Data.NOMBRE_COMERCIAL = detalle.NOMBRE_COMERCIAL;
                Navigation.PopModalAsync();
            }
        }

        async void ATRAS(object sender, EventArgs a)
        {
        }

        async void OnNuevoClienteClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Frm_BUSCA_DETALLE_CLIENTE
            {
                detalleCLIENTE = new Cls_CLIENTES()
            });
        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            lsvDetalle.BeginRefresh();
            // Case-insensitive substring match on commercial name, name or code, so "abc" matches
            // a NOMBRE of "Tienda ABC"; list itself is not changed, so clearing the box restores
            // the loaded list.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
                lsvDetalle.ItemsSource = list;
            else
                lsvDetalle.ItemsSource = list.Where(i => i.NOMBRE_COMERCIAL.ToLower().Contains(e.NewTextValue.ToLower()) || i.NOMBRE.ToLower().Contains(e.NewTextValue.ToLower()) || i.CODIGO.ToLower().Contains(e.NewTextValue.ToLower()) );
            lsvDetalle.EndRefresh();
        }
        private async void FiltrarGPS(object sender, EventArgs e)
        {
            DateTime fechaactual = App.Database.GetAdjustedDateTime();
            list = await App.Database.GetCLIENTESAsync(fechaactual);
            GPSActual = await FnGlobales.ObtieneGPS();
            // The same 0.005 offset is applied to both latitude and longitude, making a square box
            // around the position: a latitude of 19.4320 gives 19.4270 to 19.4370.
            double distanciaKilometros = 0.005;
            double LatitudMaxima = GPSActual.LATITUD + distanciaKilometros;
            double LatitudMinima = GPSActual.LATITUD - distanciaKilometros;
            double LongitudMaxima = GPSActual.LONGITUD + distanciaKilometros;
            double LongitudMinima = GPSActual.LONGITUD - distanciaKilometros;

            // Bounds are inclusive; list was reloaded with all route clients, so a later search
            // filters all of them, not just the GPS hits.
            var FiltroGPS = list.Where(c => c.LATITUD >= (LatitudMinima) && c.LATITUD <= (LatitudMaxima) && c.LOGITUD >= (LongitudMinima) && c.LOGITUD <= (LongitudMaxima));
            lsvDetalle.ItemsSource = FiltroGPS;
            TxtLista.Text = "Lista por GPS";
        }

        async void BtnListaCompleta(object sender, EventArgs e)
        {
            DateTime fechaactual = App.Database.GetAdjustedDateTime();
            list = await App.Database.GetCLIENTESAsync(fechaactual);
            lsvDetalle.ItemsSource = list;
            TxtLista.Text = "Lista completa por Ruta";
        }
        private async void BtnXDia(object sender, EventArgs e)
        {
            DateTime fechaactual = App.Database.GetAdjustedDateTime();
            System.Console.WriteLine((int)fechaactual.DayOfWeek);
            DayOfWeek rol = fechaactual.DayOfWeek;
            string Ruteo = "";
            if (rol == DayOfWeek.Monday) { Ruteo = "L"; }
            if (rol == DayOfWeek.Tuesday) { Ruteo = "K"; }
            if (rol == DayOfWeek.Wednesday) { Ruteo = "M"; }
            if (rol == DayOfWeek.Thursday) { Ruteo = "J"; }
            if (rol == DayOfWeek.Friday) { Ruteo = "V"; }
            if (rol == DayOfWeek.Saturday) { Ruteo = "S"; }
            if (rol == DayOfWeek.Sunday) { Ruteo = "D"; }
            list = await App.Database.DevuelveClientesPendientes(Ruteo, fechaactual);
            lsvDetalle.ItemsSource = list;
            TxtLista.Text = "Lista Rol del día";
        }

        private async void BtnActualiza(object sender, EventArgs e)
        {
            // A route of "-1" makes the button do nothing; without Internet access only a
            // ten-second toast is shown.
            if (App.UsuarioActualApp.RUTA == "-1") return;
            var current = Connectivity.NetworkAccess;
            if (current != NetworkAccess.Internet)
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                return;
            }
            // The page is disabled and the loading indicator shown during the sync; clients are
            // written before tanks, both for the user's route.
            this.IsEnabled = false;
            cargando.IsVisible = true;
            string varID_Ruta = App.UsuarioActualApp.RUTA;
            await DB_SQL.EscribeClientesPorRutaLite(mensaje, varID_Ruta);
            await DB_SQL.EscribetanquesLite(mensaje, varID_Ruta);

            DateTime fechaactual = App.Database.GetAdjustedDateTime();
            var clienteslist = await App.Database.GetCLIENTESAsync(fechaactual);
            // FirstOrDefault with ?. sets the label to null when no clients come back for the
            // date.
            TxtRuta.Text = clienteslist.FirstOrDefault()?.ID_VENDEDOR;
            list = await App.Database.GetCLIENTESAsync(fechaactual);
            lsvDetalle.ItemsSource = list;
            TxtLista.Text = "Lista completa por Ruta";
            cargando.IsVisible = false;
            this.IsEnabled = true;
        }

        private async void BtnPendientes(object sender, EventArgs e)
        {
            DateTime fechaactual = App.Database.GetAdjustedDateTime();
            System.Console.WriteLine((int)fechaactual.DayOfWeek);
            DayOfWeek rol = fechaactual.DayOfWeek;
            string Ruteo = "";
            if (rol == DayOfWeek.Monday) { Ruteo = "L"; }
            if (rol == DayOfWeek.Tuesday) { Ruteo = "K"; }
            if (rol == DayOfWeek.Wednesday) { Ruteo = "M"; }
            if (rol == DayOfWeek.Thursday) { Ruteo = "J"; }
            if (rol == DayOfWeek.Friday) { Ruteo = "V"; }
            if (rol == DayOfWeek.Saturday) { Ruteo = "S"; }
            if (rol == DayOfWeek.Sunday) { Ruteo = "D"; }
            list = await App.Database.DevuelveClientesPendientes(Ruteo, fechaactual);
            lsvDetalle.ItemsSource = list;
            TxtLista.Text = "Lista Rol del día";
        }
    }
}
