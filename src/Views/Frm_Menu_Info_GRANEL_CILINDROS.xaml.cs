/*
 * Shows a Xamarin.Forms menu page that works in cylinder or bulk mode, picked from
 * App.UsuarioActualApp.TipoFactura. The mode decides which panel is visible and sets the txtTipo
 * label. That label text is then the type filter for every DevuelveUltimoInfoInicial query that
 * fills lsvDetalle: when the page appears, after a sync, after a row is deleted and on refresh.
 * The info buttons create a new Cls_Info_Inicial_Cilindros_Granel tagged with its type and push
 * the matching entry page. GoToNextPage checks the catalogs and the current initial info before it
 * opens the mode's menu, and CambioRuta clears the mode and resets the root page.
 */
using Plugin.DeviceInfo;
using System;
using System.Linq;
using LordaTro.Clases;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;


namespace LordaTro.Views
{
    public partial class Frm_Menu_Info_GRANEL_CILINDROS : ContentPage
    {
        public Frm_Menu_Info_GRANEL_CILINDROS()
        {
            InitializeComponent();

            // Must run after InitializeComponent, because it uses cili, granel and txtTipo, which
            // are created there.
            Predeterminapantalla();
        }

        private void Predeterminapantalla()
        {
           
            // A value of 1 shows the cylinder panel and 2 shows the bulk panel. Any other value,
            // such as the 0 that CambioRuta stores, changes neither panel and leaves txtTipo.Text
            // as it was, and that text is the filter used by later list queries.
            switch(App.UsuarioActualApp.TipoFactura)
            {
                case 1: Console.WriteLine("Case 1");
                    cili.IsVisible = true;
                    txtTipo.Text = "CILINDROS";
                    break;
                case 2:Console.WriteLine("Case 2");
                    granel.IsVisible = true;
                    txtTipo.Text = "GRANEL";
                    break;

                default:Console.WriteLine("Default case"); 
                    break;
            }
           
        }
        //*******************************************************************************************
        void NavegarCilindros(Clases.Cls_Info_Inicial_Cilindros_Granel detalle)
            {

            var siguientePagina = new Frm_Info_Inicial_Cilindros();
            // The entry page receives a record whose only field set is TIPO.
            siguientePagina.InfoDetalle = detalle;
            // PushAsync is not awaited, so the handler returns before the navigation completes.
            Navigation.PushAsync(siguientePagina);

        }
        //***************************************************************************************
        void NavegarGranel(Clases.Cls_Info_Inicial_Cilindros_Granel detalle)
        {

            var siguientePagina = new Frm_Info_Inicial_Granel();
            siguientePagina.InfoDetalle = detalle;
            Navigation.PushAsync(siguientePagina);

        }

        void BtnInfoCili(object sender, EventArgs a)
        {

           var info= new Clases.Cls_Info_Inicial_Cilindros_Granel();
            info.TIPO = "CILINDROS";
            NavegarCilindros(info);

        }

        protected async void GoToNextPage(object sender, EventArgs e)
        {

            
            var Cliente = await App.Database.GetListaClientesSAsync();

            var Bancos = await App.Database.GetListaBancosSAsync();
            // The catalogs are checked in this order: banks, no-purchase reasons, expenses. The
            // first empty one shows an alert asking the user to sync and stops the handler.
            if (Bancos.Count() == 0)
            {
                await DisplayAlert("Alert", "catálogo de bancos se encuentra vacío favor cargar datos en la pantalla SINCRONIZA DATOS.", "OK");
                return;
            }
            //========================
            var Motivo_noCompra = await App.Database.GetListaMotivoNoCompraSAsync();
            if (Motivo_noCompra.Count() == 0)
            {
                await DisplayAlert("Alert", "catálogo de motivos de no compra se encuentra vacío favor cargar datos en la pantalla SINCRONIZA DATOS.", "OK");
                return;
            }
            //========================
            var gasto = await App.Database.GetListaGASTOSAsync();
            if (gasto.Count() == 0)
            {
                await DisplayAlert("Alert", "catálogo de Gastos se encuentra vacío favor cargar datos en la pantalla SINCRONIZA DATOS.", "OK");
                return;
            }

            // Uses the adjusted date and the label text as the type. The check passes only if
            // initial info exists for that date and the mode on screen.
            var infoinicial = await App.Database.DevuelveUltimoInfoInicial(App.Database.GetAdjustedDateTime(), txtTipo.Text);
            if (infoinicial.Count() == 0)
            {

                await DisplayAlert("Alert", "Debe ingresar información inicial antes de continuar.", "OK");
                return;

            }
            else
            {

                // Every TipoFactura other than 1 opens the bulk menu, including 0.
                if (App.UsuarioActualApp.TipoFactura == 1)
                {
                    await Navigation.PushAsync(new Frm_Menu_Cilindros());
                    return;
                }

                else
                {
                    await Navigation.PushAsync(new Frm_Menu_Granel());
                    return;
                }
            }

           
            
        }

        //*******************************************************************************************
        protected async void BtnInfoGranel(object sender, EventArgs e)
        {

            var info = new Clases.Cls_Info_Inicial_Cilindros_Granel();
            info.TIPO = "GRANEL";
            NavegarGranel(info);
        }
        //******************************************************************************************
        async void BtnSincronizar(object sender, EventArgs e)
        {
            if (await DisplayAlert("Pregunta?", "Desea sincronizar ", "si", "No"))
            {
                await DB_SQL.Escribe_Info_Inicial_SQL(mensaje);

                // Reloads the list with the same date and type filter as OnAppearing, so it shows
                // what the sync changed.
                this.lsvDetalle.ItemsSource = await App.Database.DevuelveUltimoInfoInicial(App.Database.GetAdjustedDateTime(), txtTipo.Text);
            }

        }
        //******************************************************************************************
        async void DeleteButton(object sender, EventArgs e)
        {
           
            if (await DisplayAlert("Pregunta?", "Desea borrar la INFO INICIAL ", "si", "No"))
            {
                // The page's BindingContext is cast directly, so the cast throws if it holds a
                // different type.
                var detalle = (Cls_Info_Inicial_Cilindros_Granel)BindingContext;

            await App.Database.DeleteTodas_INFO_INICIAL_Async(detalle);

             // Reloads through Get_INFO_INICIAL_Async, not the date and type query, so the list
             // may differ from the filtered view until OnAppearing or RefreshData runs again.
             this.lsvDetalle.ItemsSource = await App.Database.Get_INFO_INICIAL_Async();
            }

        }
        //********************************************************************************************
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs each time the page is shown, so returning from a pushed entry page refreshes
            // the list.
            this.lsvDetalle.ItemsSource = await App.Database.DevuelveUltimoInfoInicial(App.Database.GetAdjustedDateTime(), txtTipo.Text);
        }

        private async void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and that event is ignored.
            if (e.SelectedItem != null)
            {
                await DetalleSeleccionado(e.SelectedItem as Clases.Cls_Info_Inicial_Cilindros_Granel);
            }
        }

        private async System.Threading.Tasks.Task DetalleSeleccionado(Clases.Cls_Info_Inicial_Cilindros_Granel detalle)
        {
            // Rows with ID 0 are skipped. Other rows are deleted by ID after confirmation, and
            // then the filtered list is reloaded.
            if (detalle.ID != 0)
            {
                if (await DisplayAlert("Pregunta?", "Desea borrar la INFO INICIAL ", "si", "No"))
                {
                    await App.Database.DeleteInfoInicialSele(detalle.ID);

                    this.lsvDetalle.ItemsSource = await App.Database.DevuelveUltimoInfoInicial(App.Database.GetAdjustedDateTime(), txtTipo.Text);
                }
        }
    }
        /// <summary>
        /// Being async void, it can be called from other code to reload the list without awaiting
        /// it.
        /// </summary>
        public  async void RefreshData()
        {

            this.lsvDetalle.ItemsSource = await App.Database.DevuelveUltimoInfoInicial(App.Database.GetAdjustedDateTime(), txtTipo.Text);
        }
        protected async void CambioRuta(object sender, EventArgs e)
        {

                // The mode is reset to 0 and saved before MainPage is replaced. Replacing the root
                // page discards this page's navigation stack.
                App.UsuarioActualApp.TipoFactura = 0;
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);
                Application.Current.MainPage = new Frm_CARGA_RUTA_CEDI();
        }


    }
}
