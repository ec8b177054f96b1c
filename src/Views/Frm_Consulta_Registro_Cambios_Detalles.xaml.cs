/*
 * Shows one change/recharge record: the caller sets Encabezado, which becomes the binding context,
 * and each appearance loads its detail lines from App.Database into the list. Printing uses both,
 * but opens the PruebaImprimir modal instead when the user has no printer set.
 */
using System;
using LordaTro.Clases;
using LordaTro.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Consulta_Registro_Cambios_Detalles : ContentPage
    {
        #region Declaracion de Modal Pages
        /// <summary>
        /// Holds the printer modal only while it is open and is cleared by the popping handler.
        /// </summary>
        PruebaImprimir _myModalPageGuardaImpresora;

        #endregion
        #region Datos del Registro Cambios/Recargas

        /// <summary>
        /// Must be set by the caller before the page appears, since OnAppearing and printing read
        /// it.
        /// </summary>
        public Cls_Registro_cambios Encabezado;

        public List<Cls_Registro_cambios_Detalles> ItemsDetalles { get; set; }

        #endregion
        #region Constructor

        public Frm_Consulta_Registro_Cambios_Detalles()
        {
            InitializeComponent();
        }
        #endregion
        #region Controller
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Bound before the record id is read from TXTID's text, and int.Parse there throws if
            // that text is not a whole number.
            BindingContext = Encabezado;


            //Cargamos lista de los detalles
            ItemsDetalles = await App.Database.GetCambiosDetallesAsync(int.Parse(TXTID.Text));
            lsvDetalle.ItemsSource = ItemsDetalles;
        }
        #endregion
        #region Actions
        /// <summary>
        /// Seleccion un item del listview detalle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }
        #endregion


        #region ModalGuardaImpresora
        private async void HandleModalPoppingGuardaImpresora(object sender, ModalPoppingEventArgs e)
        {
            // Other modals also raise ModalPopping, so only the printer page is handled.
            if (e.Modal == _myModalPageGuardaImpresora)
            {
                _myModalPageGuardaImpresora = null;
                // Unsubscribing here means BtnImprimir must subscribe again on each push.
                Application.Current.ModalPopping -= HandleModalPoppingGuardaImpresora;
            }
        }
        #endregion

        #region Imprimir
        /// <summary>
        /// Imprimimos los registros obtenidos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnImprimir(object sender, EventArgs e)
        {
            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;
                _myModalPageGuardaImpresora = new PruebaImprimir();
                await Navigation.PushModalAsync(_myModalPageGuardaImpresora);

                return;
            }

            // ItemsDetalles is whatever the last OnAppearing loaded.
            ClsImpresion.ImprimeCambiosRecargas(ItemsDetalles, mensajeError, Encabezado.Cliente, Encabezado.Fecha,Encabezado.IdRutaIntegrado, Encabezado.idClienteInteGrado);
        }
        #endregion


    }
}
