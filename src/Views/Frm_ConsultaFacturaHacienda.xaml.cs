/*
 * A page that writes an electronic invoice from the Tom field's text, reloads the stored invoice
 * headers into lsvDetalle, and offers to print whichever row the user taps.
 */
using System;
using System.Collections.Generic;
using LordaTro.Clases;
using LordaTro.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_ConsultaFacturaHacienda : ContentPage
    {
        public List<Cls_Encabezado_Hacienda> ItemsDetalles { get; set; }
        public Frm_ConsultaFacturaHacienda()
        {
            InitializeComponent();
            ItemsDetalles = new List<Cls_Encabezado_Hacienda>();
        
        }

        private async void cargaFactura(object sender, EventArgs e)
        {
            // Awaited before the reload, so the list is queried only after this write finishes.
            await DB_SQL.EscribeFacturaElectronica(mensaje, Tom.Text);
           
           
            
            ItemsDetalles = await App.Database.GetFacturaHacienda();
            // Rebinding the new list replaces whatever rows the previous load showed.
            this.lsvDetalle.ItemsSource = ItemsDetalles;
           
        }

        private async void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {         

            // The prompt comes before the null check, so clearing the selection still asks, and
            // answering yes then prints nothing.
            if (await DisplayAlert("Pregunta?", "¿Desea imprimir el registro seleccionado?", "si", "No"))
            {
                if (e.SelectedItem != null)
                {
                    var objDetalles = e.SelectedItem as Cls_Encabezado_Hacienda;
                    ClsImpresion.ImprimeFacturaHacienda(objDetalles, "FACTURA ELECTRONICA", mensajeError);
                }
            }
        }
    }
}
