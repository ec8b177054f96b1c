/*
 * Shows one direct discharge record (header fields and detail list) for the ID held in TxtID, and
 * lets the user print it as an original or a copy, or delete it. Each of the three actions first
 * loads the latest discharge from App.Database and goes ahead only when its ID equals the one on
 * the page. If the current user has no printer stored, the print buttons open a PruebaImprimir
 * modal and listen to the app-wide ModalPopping event until that modal closes. Deleting updates
 * both the header and the detail rows, then replaces the main page with a new AppShell.
 */
using System;
using System.Collections.Generic;
using LordaTro.Clases;
using LordaTro.Services;
using LordaTro.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Consulta_Descarga_Detalle : ContentPage
    {
        //VARIABLE PARA MODAL DE IMPRIMIR
        PruebaImprimir _myModalPageGuardaImpresora;

        /// <summary>
        /// Header record that the caller assigns before the page appears; it becomes the binding
        /// context and is the object sent to the printer.
        /// </summary>
        public Cls_Descarga_Directa EncabezadoFact;

        public Frm_Consulta_Descarga_Detalle()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();


            //apartir de aqui estoy llenando el encabezado 
            this.BindingContext = EncabezadoFact;
            // Every field below reads mycl[0], so the query must return at least one row; an empty
            // list throws before any control is filled.
            List<Cls_Descarga_Directa> mycl = await App.Database.DevuelveDescarga(TxtID.Text);
            string myCliente = mycl[0].NOMBRECOMERCIAL;
            string myIDCLIENTEINTEGRADO = mycl[0].IDCLIENTEINTEGRADO;
            string myTOM = mycl[0].TOM;
            string Compania = mycl[0].Compania;
            decimal myInicialA = mycl[0].InicialA;
            decimal myFinalA = mycl[0].FinalA;
            decimal myPorcentajeInicial = mycl[0].PorcentajeInicial;
            decimal myPorcentajeFinal = mycl[0].PorcentajeFinal;
            string myMotivo = mycl[0].Motivo;
            string mySerieTanque = mycl[0].SerieTanque;

            // Only the code "01" shows PRIVETIX; any other value, null included, shows GARDATRA.
            if (Compania == "01")
            {
                num_compania.Text = "PRIVETIX";
            }
            else
            {
                num_compania.Text = "GARDATRA";
            }

            txtCodigo.Text = myIDCLIENTEINTEGRADO;

            TxtCliente.Text = myCliente;

            // The "n2" format adds group separators and two decimals, so 1234.5 shows as 1,234.50
            // under an en-US culture.
            txtInicial.Text = myInicialA.ToString("n2");

            txtFinal.Text = myFinalA.ToString("n2");

            // Plain ToString keeps the decimal's own scale, so 12.50 shows as "12.50%" and 12 as
            // "12%".
            txtPorcentajeInicial.Text = myPorcentajeInicial.ToString() + "%";

            txtPorcentajeFinal.Text = myPorcentajeFinal.ToString() + "%";

            txtMotivo.Text = myMotivo;

            txtTOM.Text = myTOM;

            txtSerieTanque.Text = mySerieTanque;

            //apartir de aqui estoy llenando el detalle 

            lsvDetalleFactura.ItemsSource = await App.Database.DevuelveDetalleDescarga(TxtID.Text);



        }



        //evento que permite imprimir la primera vez
        private async void btnImprimir(object sender, EventArgs e)
        {
            //VISUALIZA EL CONTROL DE ESPERA
            cargando.IsVisible = true;

            List<Cls_Descarga_Directa> UltimaFactura = await App.Database.GetUltimaDescarga();
            int VarIdSinEditar;

            // int.Parse throws a FormatException if the ID text is empty or not an integer.
            VarIdSinEditar = int.Parse(TxtID.Text);

            // Only the most recent discharge may be printed; this indexes [0], so the
            // latest-discharge query must return a row.
            if (UltimaFactura[0].ID == VarIdSinEditar)
            {
                //VALIDACION QUE VALIDA QUE LA IMPRESORA ESTÉ EN LA TABLA DE USUARIOS, SI SE LA ENVIA OFRECE LA VENTANA DONDE ESCOGE Y GUARDA LA IMPRESORA
                if (App.UsuarioActualApp.IMPRESORA == null)
                {
                    // Subscribing before the push ensures the handler sees this modal close.
                    Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;

                    _myModalPageGuardaImpresora = new PruebaImprimir();
                    await Navigation.PushModalAsync(_myModalPageGuardaImpresora);

                }
                else
                {
                    List<Cls_Descarga_Directa> MyRe = await App.Database.DevuelveDescarga(TxtID.Text);
                    int VarReimprimeFact = MyRe[0].ReImprimirFactOriginal;

                    // Prints the header object the page was given rather than the rows just
                    // reloaded, labelled ORIGINAL, and passes the mensajeError control along.
                    ClsImpresion.ImprimeDescargaDirecta(EncabezadoFact, "ORIGINAL", mensajeError);

                    int VarId;

                    VarId = int.Parse(TxtID.Text);
                    MyRe[0].ID = VarId;
                }
            }
            else
            {
                // Reached for every record that is not the latest one.
                await DisplayAlert("Alert", "Este documento ya no tiene permitido reimprimir.", "OK");
            }

            //VISUALIZA EL CONTROL DE ESPERA
            cargando.IsVisible = false;


        }

        /// <summary>
        /// ModalPopping is raised for any modal closing anywhere in the app, so the handler acts
        /// only when the closing page is the one this page opened.
        /// </summary>
        private async void HandleModalPoppingGuardaImpresora(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageGuardaImpresora)
            {
                string DataPort = _myModalPageGuardaImpresora.Data.IMPRESORA;

                // Clearing the reference and unsubscribing together keep later modals from
                // reaching this handler and stop the page staying attached to the application
                // event.
                _myModalPageGuardaImpresora = null;
                Application.Current.ModalPopping -= HandleModalPoppingGuardaImpresora;

                return;
            }
        }

        //evento que permite imprimir la segunda vez
        private async void btnImprimirCopia(object sender, EventArgs e)
        {
            //VISUALIZA EL CONTROL DE ESPERA
            cargando.IsVisible = true;

            List<Cls_Descarga_Directa> UltimaFactura = await App.Database.GetUltimaDescarga();

            int VarIdSinEditar;

            VarIdSinEditar = int.Parse(TxtID.Text);

            // Same rule as the original print: only the latest discharge gets a copy.
            if (UltimaFactura[0].ID == VarIdSinEditar)
            {
                //VALIDACION QUE VALIDA QUE LA IMPRESORA ESTÉ EN LA TABLA DE USUARIOS, SI SE LA ENVIA OFRECE LA VENTANA DONDE ESCOGE Y GUARDA LA IMPRESORA
                if (App.UsuarioActualApp.IMPRESORA == null)
                {
                    Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;

                    _myModalPageGuardaImpresora = new PruebaImprimir();
                    await Navigation.PushModalAsync(_myModalPageGuardaImpresora);

                }
                else
                {
                    List<Cls_Descarga_Directa> MyRe = await App.Database.DevuelveDescarga(TxtID.Text);
                    int VarReimprimeFact = MyRe[0].ReImprimirFactCopia;

                    // Same print call as the original, but labelled COPIA.
                    ClsImpresion.ImprimeDescargaDirecta(EncabezadoFact, "COPIA", mensajeError);
                    int VarId;

                    VarId = int.Parse(TxtID.Text);
                    MyRe[0].ID = VarId;
                }
            }
            else if (UltimaFactura[0].ID != VarIdSinEditar)
            {
                // The condition is the negation of the one above, so this branch runs whenever the
                // IDs differ.
                await DisplayAlert("Alert", "Este documento ya no tiene permitido reimprimir.", "OK");
            }

            //VISUALIZA EL CONTROL DE ESPERA
            cargando.IsVisible = false;


        }

        /// <summary>
        /// Deletion follows the same latest-record rule as printing, and it also needs the user's
        /// confirmation.
        /// </summary>
        private async void BtnEliminaFactura(object sender, EventArgs e)
        {
            List<Cls_Descarga_Directa> UltimaFactura = await App.Database.GetUltimaDescarga();
            int VarIdUltimaFact = UltimaFactura[0].ID;

            int VarIdSinEditar;

            VarIdSinEditar = int.Parse(TxtID.Text);

            if (VarIdUltimaFact == VarIdSinEditar)
            {
                if (await DisplayAlert("Pregunta?", "¿Está de acuerdo en eliminar este documento?", "si", "No"))
                {

                    int varId = int.Parse(TxtID.Text);

                    // The header is updated first and the detail rows second, both keyed by the
                    // same ID.
                    await App.Database.ActualizaEliminarDescargaDirecta(varId);

                    await App.Database.ActualizaEliminarDetalleDescarga(varId);

                    await DisplayAlert("Alert", "La Descarga se elimino correctamente", "OK");

                    // Setting a new AppShell as the main page drops this page and its whole
                    // navigation stack.
                    Application.Current.MainPage = new AppShell();


                }

            }
            else
            {
                // Shown for any discharge older than the latest one.
                await DisplayAlert("Alert", "Este documento ya no puede ser eliminado.", "OK");
            }



        }




    }

}
