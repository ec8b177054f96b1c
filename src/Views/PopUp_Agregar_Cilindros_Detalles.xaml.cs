/*
 * Collects one cylinder detail (capacity, status and quantity) and hands it back to the caller
 * through Dismiss. The constructor sets up the pickers from the tipo string. "Cambio/Valvulas"
 * locks status at index 2 and offers a fixed local capacity list. Both Regalia types also lock
 * status, and every other type loads capacities from the database.
 */
using System;
using System.Collections.Generic;

using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms.Xaml;

using LordaTro.Clases;

namespace LordaTro.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUp_Agregar_Cilindros_Detalles : Popup
    {
        public PopUp_Agregar_Cilindros_Detalles(string tipo) 
        {
            InitializeComponent();

            if (tipo == "Cambio/Valvulas")
            {
                pickerStatus.SelectedIndex = 2;
                pickerStatus.IsEnabled = false;

                List<Cls_CAPACIDAD_CILINDROS> capacidades = new List<Cls_CAPACIDAD_CILINDROS>
                {
                    new Cls_CAPACIDAD_CILINDROS{ NOMBRE = "Metal Recarga", Equivalencia = 0},
                    new Cls_CAPACIDAD_CILINDROS{ NOMBRE = "Metal Stock", Equivalencia = 0},
                    new Cls_CAPACIDAD_CILINDROS{ NOMBRE = "Aluminio Recarga", Equivalencia = 0},
                    new Cls_CAPACIDAD_CILINDROS{ NOMBRE = "Aluminio Stock", Equivalencia = 0}
                };

                pickerCapacidad.ItemsSource = capacidades;
                // Returning here skips ListaCapacidades, which would replace the fixed list with
                // database capacities.
                return;
            }
            else if (tipo == "Regalia Cilindro" || tipo == "Regalia Gas")
            {
                pickerStatus.SelectedIndex = 2;
                pickerStatus.IsEnabled = false;
            }

            ListaCapacidades();
        }

        /// <summary>
        /// The constructor cannot await this call, so the picker fills after the popup appears.
        /// </summary>
        public async void ListaCapacidades()
        {
            pickerCapacidad.ItemsSource = await App.Database.GetListaCapacidadesAsync();
        }

        async void BtnGuardar(object sender, EventArgs e)
        {
            Cls_Registro_cambios_Detalles cambios = new Cls_Registro_cambios_Detalles();
            cambios.TipoCilindro = "Cambios";

            Cls_CAPACIDAD_CILINDROS capacidad = new Cls_CAPACIDAD_CILINDROS();
            capacidad = pickerCapacidad.SelectedItem as Cls_CAPACIDAD_CILINDROS;

            // Each early return leaves the popup open without a result, so the user can correct
            // the input.
            if (capacidad == null) { return; }

            cambios.Capacidad = capacidad.NOMBRE;
            cambios.Equivalencia = capacidad.Equivalencia;

            var estatus = pickerStatus.SelectedItem;

            if (estatus == null) { return; }

            cambios.StatusCilindro = estatus.ToString();

            if (txtCantidad.Text == null) { return; }

            // Text such as "3a" fails here, while "0" and "-2" parse and pass.
            if (!int.TryParse(txtCantidad.Text, out int cantidad)) { return; }

            cambios.CantidadCilindros = cantidad;

            // The record goes back as the popup result, with TipoCilindro always "Cambios"
            // whatever the tipo.
            Dismiss(cambios);
        }
    }
}
