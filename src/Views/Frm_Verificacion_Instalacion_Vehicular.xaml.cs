/*
 * Builds a vehicle-installation checklist page in code: checkboxes grouped under numbered section
 * headings, a notes editor and a save button. On save, reflection finds every checked CheckBox
 * field and turns its name into an item id. The joined ids are stored in the local database with
 * the plate, fleet code, current user and adjusted time. The page then calls the SQL writer, shows
 * a toast if that returns false, confirms, and pops itself.
 */
using System;
using System.Linq;
using System.Reflection;
using DevExpress.XamarinForms.Editors;
using LordaTro.Clases;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Verificacion_Instalacion_Vehicular : ContentPage
    {
        /// <summary>
        /// The digits after "che" in each field name become the saved item id (che96 gives "96"),
        /// so renaming a field changes the stored data.
        /// </summary>
        private CheckBox che58;
        private CheckBox che59;
        private CheckBox che60;
        private CheckBox che61;
        private CheckBox che62;
        private CheckBox che63;
        private CheckBox che64;
        private CheckBox che96;
        private CheckBox che65;
        private CheckBox che66;
        private CheckBox che67;
        private CheckBox che68;
        private CheckBox che98;
        private CheckBox che69;
        private CheckBox che70;
        private CheckBox che71;
        private CheckBox che72;
        private CheckBox che73;
        private CheckBox che74;
        private CheckBox che75;
        private CheckBox che76;
        private CheckBox che77;
        private CheckBox che97;
        private CheckBox che78;
        private CheckBox che79;
        private CheckBox che80;
        private CheckBox che81;
        private CheckBox che82;
        private CheckBox che83;
        private CheckBox che84;
        private CheckBox che99;
        private CheckBox che100;
        private CheckBox che101;
        private MultilineEdit TxtObservaciones;
        private ImageButton guardar;
        private Entry mensaje;
        private string placa;
        private int codigo;

        public Frm_Verificacion_Instalacion_Vehicular()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameterless constructor leaves placa null and codigo 0, and both go straight into
        /// the saved record.
        /// </summary>
        public Frm_Verificacion_Instalacion_Vehicular(string placa, int codigo) : this()
        {
            this.placa = placa;
            this.codigo = codigo;
        }

        private async void BTNGUARDA(object sender, EventArgs e)
        {
            // Substring(3) drops the "che" prefix. Checking che58 and che100 gives "58,100". With
            // nothing checked, the joined string is empty.
            var tipos = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(campo => campo.FieldType == typeof(CheckBox) && ((CheckBox)campo.GetValue(this)).IsChecked)
                .Select(campo => campo.Name.Substring(3));

            Cls_Verificacion_Instalacion_Vehicular Detalle = new Cls_Verificacion_Instalacion_Vehicular();
            Detalle.UsuarioIntGrado = App.UsuarioActualApp.IDUSUARIOINTEGRADO;
            Detalle.Fecha = App.Database.GetAdjustedDateTime();
            Detalle.Flota = codigo;
            Detalle.Placa = placa;
            Detalle.ID_Tipo_verificacion = string.Join(",", tipos);
            Detalle.Observaciones = TxtObservaciones.Text;
            await App.Database.SaveVerificacionInstalacionVehicularAsync(Detalle);

            // The local record is already saved, so a false result here only shows a 10-second
            // toast, and the success alert still follows.
            if (!await DB_SQL.Escribe_Verificacion_Instalacion_Vehicular_SQL(mensaje))
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
            }
            await DisplayAlert("Alert", "El registro se guardo correctamente", "OK");
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Each checkbox field is assigned inline as its row is built. This is what gives
        /// BTNGUARDA's reflection non-null CheckBox values to read.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Verificación para instalación vehicular";

            var contenido = new StackLayout
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(10),
                Padding = new Thickness(10)
            };

            contenido.Children.Add(CrearEncabezado("Verificación para instalación vehicular", 20));

            contenido.Children.Add(CrearEncabezado("1. Compartimiento del motor", 18));
            contenido.Children.Add(CrearFila(che58 = new CheckBox(), "Nivel de aceite del motor."));
            contenido.Children.Add(CrearFila(che59 = new CheckBox(), "Manguera de radiador y abrazaderas."));
            contenido.Children.Add(CrearFila(che60 = new CheckBox(), "Nivel de líquido de embrague."));
            contenido.Children.Add(CrearFila(che61 = new CheckBox(), "Nivel de líquido de frenos."));
            contenido.Children.Add(CrearFila(che62 = new CheckBox(), "Nivel de líquido lavaparabrisas."));
            contenido.Children.Add(CrearFila(che63 = new CheckBox(), "Seguridad de la batería / nivel de electrolito."));
            contenido.Children.Add(CrearFila(che64 = new CheckBox(), "Filtro de combustible."));
            contenido.Children.Add(CrearFila(che96 = new CheckBox(), "Derrames de aceite."));

            contenido.Children.Add(CrearEncabezado("2. Lado derecho (desde el frente)", 18));
            contenido.Children.Add(CrearFila(che65 = new CheckBox(), "Espejos, intactos y seguros."));
            contenido.Children.Add(CrearFila(che66 = new CheckBox(), "Funcionamiento de puertas y cerraduras."));
            contenido.Children.Add(CrearFila(che67 = new CheckBox(), "Llantas: abolladuras, óxido, grietas."));
            contenido.Children.Add(CrearFila(che68 = new CheckBox(), "Neumáticos: banda de rodadura e inflado."));
            contenido.Children.Add(CrearFila(che98 = new CheckBox(), "Ranas y Tacos."));

            contenido.Children.Add(CrearEncabezado("3. Frente del vehículo", 18));
            contenido.Children.Add(CrearFila(che69 = new CheckBox(), "Parabrisas."));
            contenido.Children.Add(CrearFila(che70 = new CheckBox(), "Faros y luces de conducción."));
            contenido.Children.Add(CrearFila(che71 = new CheckBox(), "Indicadores de izquierda y derecha."));
            contenido.Children.Add(CrearFila(che72 = new CheckBox(), "Tomas de aire libres de suciedad."));

            contenido.Children.Add(CrearEncabezado("4. Cabina", 18));
            contenido.Children.Add(CrearFila(che73 = new CheckBox(), "Freno de estacionamiento."));
            contenido.Children.Add(CrearFila(che74 = new CheckBox(), "Calefacción y aire acondicionado."));
            contenido.Children.Add(CrearFila(che75 = new CheckBox(), "Freno, verifique moviendo el automóvil hacia adelante."));
            contenido.Children.Add(CrearFila(che76 = new CheckBox(), "Cinturones de seguridad en buen estado."));
            contenido.Children.Add(CrearFila(che77 = new CheckBox(), "Extintor de incendios seguro y actualizado."));
            contenido.Children.Add(CrearFila(che97 = new CheckBox(), "Asientos Deteriorados."));

            contenido.Children.Add(CrearEncabezado("5. Parte trasera del vehículo", 18));
            contenido.Children.Add(CrearFila(che78 = new CheckBox(), "Indicadores, luces traseras y luces de freno."));
            contenido.Children.Add(CrearFila(che79 = new CheckBox(), "Rueda de repuesto."));
            contenido.Children.Add(CrearFila(che80 = new CheckBox(), "Matricula/Patente sin daños."));

            contenido.Children.Add(CrearEncabezado("6. Lado izquierdo (desde el frente)", 18));
            contenido.Children.Add(CrearFila(che81 = new CheckBox(), "Espejos, intactos y seguros."));
            contenido.Children.Add(CrearFila(che82 = new CheckBox(), "Funcionamiento de puertas y cerraduras."));
            contenido.Children.Add(CrearFila(che83 = new CheckBox(), "Llantas: abolladuras, óxido, grietas."));
            contenido.Children.Add(CrearFila(che84 = new CheckBox(), "Neumáticos: banda de rodadura e inflado."));
            contenido.Children.Add(CrearFila(che99 = new CheckBox(), "Ranas y Tacos."));

            contenido.Children.Add(CrearEncabezado("7. Otros", 18));
            contenido.Children.Add(CrearFila(che100 = new CheckBox(), "Perdida Fuerza del Motor."));
            contenido.Children.Add(CrearFila(che101 = new CheckBox(), "Escape Libre."));

            TxtObservaciones = new MultilineEdit
            {
                TextColor = Color.Black,
                LabelText = "Observaciones:",
                BackgroundColor = Color.FromRgba(255, 255, 255, 49),
                BorderColor = Color.LightGray,
                BorderThickness = 1,
                CornerRadius = new CornerRadius(4),
                PlaceholderColor = Color.Gray,
                MinLineCount = 3,
                IsVisible = true,
                MaxCharacterCount = 150
            };
            Grid.SetRow(TxtObservaciones, 2);
            contenido.Children.Add(TxtObservaciones);

            var desplazamiento = new ScrollView { Content = contenido };

            var barraInferior = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(10),
                BackgroundColor = Color.FromRgb(38, 57, 135)
            };

            guardar = new ImageButton
            {
                Source = ImageSource.FromFile("save.png"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.FromRgb(224, 138, 21),
                WidthRequest = 80,
                Padding = new Thickness(5),
                BorderWidth = 2,
                BorderColor = Color.FromRgb(224, 138, 21),
                HeightRequest = 60,
                CornerRadius = 8,
                Margin = new Thickness(0)
            };
            guardar.Clicked += BTNGUARDA;
            barraInferior.Children.Add(guardar);

            mensaje = new Entry { IsVisible = false };
            barraInferior.Children.Add(mensaje);

            var principal = new StackLayout();
            principal.Children.Add(desplazamiento);
            principal.Children.Add(barraInferior);

            Content = principal;
        }

        private static Label CrearEncabezado(string texto, double tamano)
        {
            return new Label
            {
                Text = texto,
                FontSize = tamano,
                Margin = new Thickness(7),
                FontAttributes = FontAttributes.Bold
            };
        }

        /// <summary>
        /// Starts each box unchecked and places it beside its 18-point label.
        /// </summary>
        private static StackLayout CrearFila(CheckBox casilla, string texto)
        {
            casilla.IsChecked = false;
            var fila = new StackLayout { Orientation = StackOrientation.Horizontal };
            fila.Children.Add(casilla);
            fila.Children.Add(new Label { Text = texto, FontSize = 18 });
            return fila;
        }
    }
}
