/*
 * Edits the quantity of one direct-download detail line handed in through detalleFactura and shown
 * modally. Changes go only into that in-memory object; nothing is written to the database here.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LordaTro.Clases;

namespace LordaTro.Views
{
    public partial class Frm_BUSCA_DETALLE_DESCARGA_DIRECTA : ContentPage
    {
        public LordaTro.Clases.Cls_DETALLE_DESCARGA_DIRECTA detalleFactura;
        public Frm_BUSCA_DETALLE_DESCARGA_DIRECTA()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = detalleFactura;
            // Only a positive quantity is copied to the control, so a line with zero keeps the
            // control's own default.
            if (detalleFactura.CANTIDAD > 0)
            {
                txtcantidad.Value = detalleFactura.CANTIDAD;
            }
        }
        
        async void btnGuardar_Click(object sender, EventArgs a)
        {
          
        }

        async void btnEliminar_Click(object sender, EventArgs a)
        {
           
        }

        async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            var detalle = ((LordaTro.Clases.Cls_DETALLE_DESCARGA_DIRECTA)BindingContext);
            
            detalle.CANTIDAD = txtcantidad.Value.Value;
            await this.Navigation.PopModalAsync();
        }

        async void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            var detalle = ((LordaTro.Clases.Cls_DETALLE_DESCARGA_DIRECTA)(BindingContext));
            // Delete works by zeroing CANTIDAD, not by removing the object.
            detalle.CANTIDAD = 0;
            await this.Navigation.PopModalAsync();
        }
    }
}
