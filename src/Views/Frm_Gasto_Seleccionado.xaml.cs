/*
 * Shows one expense and lets the user soft-delete it: the caller sets EncabezadoGasto, which
 * becomes the binding context, and the fields are filled from a database lookup keyed by TxtID's
 * text.
 */
using DevExpress.XamarinForms.Grid;
using System;
using System.Collections.Generic;
using LordaTro.Clases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Gasto_Seleccionado : ContentPage
    {
        /// <summary>
        /// Must be set before the page appears, because the delete handler casts the binding
        /// context back to this type.
        /// </summary>
        public Cls_GASTOS EncabezadoGasto;
        public Frm_Gasto_Seleccionado()
        {
            InitializeComponent();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            BindingContext = EncabezadoGasto;
            // Only the first returned row is shown; an empty list makes gastos[0] throw.
            List<Cls_GASTOS> gastos = await App.Database.DevuelveGastos(TxtID.Text);
            string tipo = gastos[0].TipoGasto;
            string referencia = gastos[0].NumeroReferencia;
            decimal monto = gastos[0].monto;
            string detalle = gastos[0].Detalle;
            TxtTipo.Text = tipo;
            txtReferencia.Text = referencia;
            // "n2" gives group separators and two decimals, so 1234.5 shows as 1,234.50 under
            // en-US.
            txtMonto.Text = monto.ToString("n2");
            txtDetalle.Text = detalle;
        }
        private async void btnEliminar(object sender, EventArgs e)
        {

            var respuesta = await DisplayAlert("Pregunta?", "¿Deseas eliminar el registro seleccionado?", "si", "No");
            if (respuesta)
            {

               Cls_GASTOS cuenta = (Cls_GASTOS)this.BindingContext;

               // The record is saved with Eliminado set instead of being removed, and the page is
               // popped only after the save finishes.
               cuenta.Eliminado = true;

                await App.Database.SaveGASTOSAsync(cuenta);

                await Navigation.PopAsync();
            }

        }
    }
}
