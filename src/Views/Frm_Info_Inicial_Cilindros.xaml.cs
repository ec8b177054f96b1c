/*
 * Records the vehicle and helpers at the start of a route: the user picks a fleet vehicle and up
 * to two helpers, types a starting kilometre reading, and the page saves one record through
 * App.Database and then closes. OnAppearing reloads all three pickers each time the page shows, so
 * entries added on the pushed add-plate and add-helper pages are listed on return. The opener must
 * set InfoDetalle first, because its TIPO is copied into every saved record. A search button
 * assigns a typed fleet number to the current user through DB_SQL and then reloads the vehicle
 * picker.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;
using DevExpress.XamarinForms.Editors;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
namespace LordaTro.Views
{
    public partial class Frm_Info_Inicial_Cilindros : ContentPage
    {
        /// <summary>
        /// Set by the page that opens this one; only TIPO is read, and a null value makes the save
        /// fall into the generic incomplete-information alert.
        /// </summary>
        public Cls_Info_Inicial_Cilindros_Granel InfoDetalle;

        public Frm_Info_Inicial_Cilindros()
        {
            InitializeComponent();
        }

        protected async void GoToNextPage(System.Object sender, System.EventArgs e)
        {
            Cls_Info_Inicial_Cilindros_Granel info = new Cls_Info_Inicial_Cilindros_Granel();

            try
            {
                Cls_FLOTA placa = new Cls_FLOTA();
                // With no vehicle selected the cast gives null, reading PLACA throws, and the
                // outer catch shows the alert, so a vehicle is required.
                placa = (Cls_FLOTA)ComboPlaca.SelectedItem;
                //OBTENGO LA INFORMACION DE LA PLACA
                info.Nplaca = placa.PLACA;
                info.CodigoPlaca = placa.CODIGO;
                
                //OBTENGO LA INFORMACION DE LOS AYUDANTES 
                try
                {
                    // Helpers are optional: when nothing is selected this lookup or the cast below
                    // throws, and the catch stores empty helper values instead of stopping the
                    // save.
                    info.AYUDANTE = ComboAyudante.Items[ComboAyudante.SelectedIndex];
                    Cls_AYUDANTES NewAyu = new Cls_AYUDANTES();
                    NewAyu = (Cls_AYUDANTES)ComboAyudante.SelectedItem;
                    info.IDAYUDANTE1 = NewAyu.ID;
                    info.CEDULA_AYUDANTE1 = NewAyu.Cedula;
                    info.ID_Ayudante = NewAyu.IDUSUARIOINTEGRADO;
                }
                catch
                {
                    info.AYUDANTE = null;
                    info.IDAYUDANTE1 = 0;
                    info.CEDULA_AYUDANTE1 = "";
                }

                try
                {
                    info.AYUDANTE2 = ComboAyudante2.Items[ComboAyudante2.SelectedIndex];
                    Cls_AYUDANTES NewAyu2 = new Cls_AYUDANTES();
                    NewAyu2 = (Cls_AYUDANTES)ComboAyudante2.SelectedItem;
                    info.IDAYUDANTE2 = NewAyu2.ID;
                    info.CEDULA_AYUDANTE2 = NewAyu2.Cedula;
                    info.ID_Ayudante2 = NewAyu2.IDUSUARIOINTEGRADO;
                }
                catch
                {
                    info.AYUDANTE2 = null;
                    info.IDAYUDANTE2 = 0;
                    info.CEDULA_AYUDANTE2 = "";
                }
                //OBTENGO EL TIPO 
                info.TIPO = InfoDetalle.TIPO;
                //INFORMACION INICIAL DEL VEHICULO
                info.SINCRONIZADO = false;
                // An empty or non-numeric entry throws here and ends in the outer catch; the text
                // is parsed with the device culture, so "12500" becomes 12500.
                info.KMInicial = decimal.Parse(txtKMI.Text);
                info.Date =  App.Database.GetAdjustedDateTime();
                info.Ruta =  App.UsuarioActualApp.RUTA;
                info.UsuarioIntGrado = App.UsuarioActualApp.IDUSUARIOINTEGRADO;
                info.Dispositivo = App.UsuarioActualApp.IDDispositivo;
                info.Version = Xamarin.Essentials.VersionTracking.CurrentVersion;
                //GUARDO LA INFORMACION
                await App.Database.Save_INFO_INICIAL_Async(info);
                // The page closes only after the save has finished; if the save throws, the alert
                // shows and the user stays on this page.
                await Navigation.PopAsync();
            }
            catch
            {
                await DisplayAlert("Alert", "Verificar que la información este completa", "OK");
            }
        }

        protected async void NPLACA(System.Object sender, System.EventArgs e)
        {
            Cls_placa cls_Placa = new Cls_placa();
            // The add page gets a new, empty object, so it opens blank.
            NavegarDetallePlaca(cls_Placa);
        }

        protected async void Nayudante(System.Object sender, System.EventArgs e)
        {
            Cls_AYUDANTES cls_Ayudante = new Cls_AYUDANTES();
            NavegarDetalleAyudante(cls_Ayudante);
        }

        private void NavegarDetallePlaca(Cls_placa detalle)
        {
            var secondPage = new Frm_AGREGA_PLACA
            {
                detallePlaca = detalle
            };

            // The push is not awaited, so the handler returns before the new page is shown.
            Navigation.PushAsync(secondPage);
        }

        private void NavegarDetalleAyudante(Cls_AYUDANTES detalle)
        {
            var secondPage = new Frm_AGREGA_AYUDANTE
            {
                detalleAyudante = detalle
            };

            Navigation.PushAsync(secondPage);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The helper pickers are filled from two separate queries, so each gets its own list.
            ComboPlaca.ItemsSource = await App.Database.GetFLOTASAsync();
            ComboAyudante2.ItemsSource = await App.Database.GetayudanteAsync();
            ComboAyudante.ItemsSource = await App.Database.GetayudanteAsync();
        }

        private async void BtnVerificacionVehicular(object sender, EventArgs e)
        {
            string varPlacaFinal;
            int varCodigo;

            Cls_FLOTA placa = new Cls_FLOTA();
            placa = (Cls_FLOTA)ComboPlaca.SelectedItem;

            // Without a selected vehicle the user is told to choose one and nothing is opened.
            if (placa != null)
            {
                varPlacaFinal = placa.PLACA;
                varCodigo = placa.CODIGO;
            }
            else
            {
                await DisplayAlert("Alert", "Seleccionar Flota", "OK");
                return;
            }
            
            await Navigation.PushAsync(new Frm_Verificacion_Instalacion_Vehicular(varPlacaFinal, varCodigo));
        }
        
        private async void BtnBuscaFlota(object sender, EventArgs e)
        {
            string varCedula = App.UsuarioActualApp.CEDULA;
            string flotaNumber = TxtBuscarFlota.Text;

            // No DB_SQL call is made without internet access; the toast stays for 10000 ms.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                return;
            }

            //SE VERIFICA SI LA FLOTA EXISTE
            int Ver = DB_SQL.ObtenerFlotas(flotaNumber).Count();

            // Ver counts the fleets that match the typed number; zero means the number is unknown
            // and nothing is assigned.
            if (Ver == 0)
            {
                await DisplayAlert("Alert", "Número de placa invalida", "OK");
                return;
            }

            // The assignment comes first, then the local fleet list is written and reloaded, so
            // the new vehicle appears in the picker.
            DB_SQL.AsignaFlota(varCedula, flotaNumber);
            await DisplayAlert("Alert", "La flota fue asignada correctamente.", "OK");
            TxtBuscarFlota.Text = "";
            await DB_SQL.EscribeFlotasLite(mensaje, varCedula);

            ComboPlaca.ItemsSource = await App.Database.GetFLOTASAsync();
        }
    }
}
