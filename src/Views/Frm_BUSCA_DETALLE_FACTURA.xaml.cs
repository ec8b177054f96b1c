/*
 * Edits one invoice detail line handed in through detalleFactura and shown modally: quantity, a
 * per-unit discount and a choice between the current and an older price. Save works out the sale
 * price and total from the controls and writes them into the bound object without touching the
 * database; delete only zeroes the quantity.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LordaTro.Clases;

namespace LordaTro.Views
{
    public partial class Frm_BUSCA_DETALLE_FACTURA : ContentPage
    {
        public LordaTro.Clases.Cls_DETALLE_FACTURA detalleFactura;
        public Frm_BUSCA_DETALLE_FACTURA()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = detalleFactura;
            if (detalleFactura.CANTIDAD > 0)
            {
                txtcantidad.Value = detalleFactura.CANTIDAD;
            }
            // Old-price controls are hidden unless FiltroPrecioViejo is on; when txtcantidad2
            // shows anything but "0" it takes the place of txtcantidad.
            var permiteAnterior = FiltroPrecioViejo.IsToggled;
            if (permiteAnterior != true)
            {
                txtprecioViejo.IsVisible = false;
                CambioPrecio.IsVisible = false;
            }

            if (txtcantidad2.Text != "0")
            {
                txtcantidad2.IsVisible = true;
                txtcantidad.IsVisible = false;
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
            var detalle = ((LordaTro.Clases.Cls_DETALLE_FACTURA)BindingContext);
            // An unparsable discount stops the save with an alert before any field changes.
            if (!Double.TryParse(txtDescuento.Text, out double descuento))
            {
                await DisplayAlert("Alert", "Valor invalido.", "OK");
                return;
            }
            detalle.DESCUENTONOMINAL = descuento;
            if (SwitchCambioPrecio.IsToggled)
            {
                // The discount is subtracted per unit: price 50 with discount 5 gives PRECIOVENTA
                // 45, and a quantity of 3 then gives TOTAL 135.
                detalle.PRECIOVENTA = Double.Parse(txtprecioViejo.Text) - descuento;
            }
            else
            {
                detalle.PRECIOVENTA = Double.Parse(txtprecio.Text) - descuento;
            }

            // Quantity comes from txtcantidad2 unless its text is "0", the same rule OnAppearing
            // uses to choose which control to show.
            if (txtcantidad2.Text != "0")
            {
                detalle.TOTAL = detalle.PRECIOVENTA * Double.Parse(txtcantidad2.Text);
            }
            else
            {
                detalle.TOTAL = detalle.PRECIOVENTA * (double)txtcantidad.Value.Value;
            }

            if (txtcantidad2.Text != "0")
            {
                detalle.CANTIDAD = decimal.Parse(txtcantidad2.Text);
            }
            else
            {
                detalle.CANTIDAD = txtcantidad.Value.Value;
            }

            await this.Navigation.PopModalAsync();
        }

        async void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            var detalle = ((LordaTro.Clases.Cls_DETALLE_FACTURA)(BindingContext));
            detalle.CANTIDAD = 0;

            await this.Navigation.PopModalAsync();
        }
    }
}
