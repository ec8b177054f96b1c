/*
 * Shows a route's sales-goal figures for the day before the adjusted current date, as text and as
 * three charts. The constructor fills the Dia and Ruta labels. The button handler reads those
 * labels back, passes them to Clases.ClsMetasVentas.DevuelveCadenaMetas, writes the returned
 * figures into LblResultado and builds four chart entries. The bar, pie and line charts all share
 * those entries.
 */
using DevExpress.XamarinForms.DataGrid;
using DevExpress.XamarinForms.Editors;
using Microcharts;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Frm_MetasVentas : ContentPage
    {
        #region VARIABLES
        /// <summary>
        /// Rebuilt on every confirmed load and shared by all three charts, so the charts always
        /// show the same four figures in the same order.
        /// </summary>
        List<ChartEntry> entryList;

        #endregion

        #region CONTRUCTOR
        public Frm_MetasVentas()
        {
            InitializeComponent();
            // The handler reads day, month and year back from this text by fixed positions, so the
            // "dd/MM/yyyy" format must stay as it is or the parsing there breaks.
            Dia.Text = App.Database.GetAdjustedDateTime().AddDays(-1).ToString("dd/MM/yyyy");
            Ruta.Text = App.UsuarioActualApp.RUTA;
        }
        #endregion

        #region GENERAR PRECIOS
        readonly ChartEntry[] entries = new[]
        {
        new ChartEntry(212)
        {
            Label = "UWP",
            ValueLabel = "112",
            Color = SkiaSharp.SKColor.Parse("#2c3e50")
        },
        new ChartEntry(248)
        {
            Label = "Android",
            ValueLabel = "648",
            Color = SkiaSharp.SKColor.Parse("#77d065")
        },
        new ChartEntry(128)
        {
            Label = "iOS",
            ValueLabel = "428",
            Color = SkiaSharp.SKColor.Parse("#b455b6")
        },
        new ChartEntry(514)
        {
            Label = "Forms",
            ValueLabel = "214",
            Color = SkiaSharp.SKColor.Parse("#3498db")
        }
        };

        /// <summary>
        /// Runs only when the user answers "si"; choosing "No" leaves the labels and charts as they
        /// were.
        /// </summary>
        protected async void btnCargaResultado(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Pregunta?", "Desea Cargar las Metas", "si", "No");
            if (answer)
            {
                string Ruta;
                int Mes, Dia = 0, Anio = 0;
                Ruta = this.Ruta.Text;

                // Fixed offsets match the dd/MM/yyyy text: characters 0–1 are the day, 3–4 the
                // month and 6–9 the year. int.Parse throws if the label holds anything else.
                Dia = int.Parse(this.Dia.Text.Substring(0, 2));
                Mes = int.Parse(this.Dia.Text.Substring(3, 2));
                Anio = int.Parse(this.Dia.Text.Substring(6, 4));

                // Arguments go in the order route, month, year, day, which differs from the order
                // they were parsed in.
                Clases.DiasHabilesMetas auxMetas = Clases.ClsMetasVentas.DevuelveCadenaMetas(Ruta, Mes, Anio, Dia);

                // Cleared first so each load replaces the earlier summary instead of adding to it.
                LblResultado.Text = "";
                LblResultado.Text += "Cilindros Vendidos " + auxMetas.TOTAL_CILINDROS_VENDIDOS + Environment.NewLine;
                LblResultado.Text += "Meta Mes " + auxMetas.META_MES_CILINDROS + Environment.NewLine;
                LblResultado.Text += "Diferencia Mes " + auxMetas.DIF_META_MES_CILINDROS + Environment.NewLine;
                LblResultado.Text += "Meta a la Fecha " + auxMetas.META_FECHA_CILINDROS + Environment.NewLine;
                LblResultado.Text += "Diferencia Fecha " + auxMetas.DIF_META_FECHA_CILINDROS + Environment.NewLine;
                LblResultado.Text += "Porcentaje " + auxMetas.PORCENTAJE_CUMPLIDO_MES + Environment.NewLine;
                LblResultado.Text += "Porcentaje a Fecha " + auxMetas.PORCENTAJE_CUMPLIDO_FECHA + Environment.NewLine;
                LblResultado.Text += "Meta 105 " + auxMetas.META_MES_105_CILINDROS + Environment.NewLine;
                LblResultado.Text += "Dif Meta 105 x Dia " + auxMetas.DIFERENCIA_META_MES_105_CILINDROS_X_DIA + Environment.NewLine;


                //LISTA CARGADA CON LOS DATOS TOTAL_CILINDROS_VENDIDOS, META_MES_CILINDROS, DIF_META_MES_CILINDROS, DIF_META_FECHA_CILINDROS
                entryList = new List<ChartEntry>();
                // ChartEntry takes a float, so each figure is turned to text and parsed back.
                // ValueLabel keeps the figure's own text for display.
                var TOTAL_CILINDROS_VENDIDOS = new ChartEntry(float.Parse(auxMetas.TOTAL_CILINDROS_VENDIDOS.ToString()))
                {
                    Label = "Cilindros Vendidos",
                    ValueLabel = auxMetas.TOTAL_CILINDROS_VENDIDOS.ToString(),
                    Color = SkiaSharp.SKColor.Parse("#00bcd4")
                };
                var META_MES_CILINDROS = new ChartEntry(float.Parse(auxMetas.META_MES_CILINDROS.ToString()))
                {
                    Label = "Meta Cilindros",
                    ValueLabel = auxMetas.META_MES_CILINDROS.ToString(),
                    Color = SkiaSharp.SKColor.Parse("#F44336")
                };
                var DIF_META_MES_CILINDROS = new ChartEntry(float.Parse(auxMetas.DIF_META_MES_CILINDROS.ToString()))
                {
                    Label = "Diferencia Mes",
                    ValueLabel = auxMetas.DIF_META_MES_CILINDROS.ToString(),
                    Color = SkiaSharp.SKColor.Parse("#43A047")
                };
                var DIF_META_FECHA_CILINDROS = new ChartEntry(float.Parse(auxMetas.DIF_META_FECHA_CILINDROS.ToString()))
                {
                    Label = "Diferencia a la Fecha",
                    ValueLabel = auxMetas.DIF_META_FECHA_CILINDROS.ToString(),
                    Color = SkiaSharp.SKColor.Parse("#F9A825")
                };


                // The order of these adds sets the order of the bars, the pie slices and the line
                // points.
                entryList.Add(TOTAL_CILINDROS_VENDIDOS);
                entryList.Add(META_MES_CILINDROS);
                entryList.Add(DIF_META_MES_CILINDROS);
                entryList.Add(DIF_META_FECHA_CILINDROS);


                // LabelTextSize 30 sets the size of the entry labels under the bars.
                // ValueLabelOrientation sets how the value labels are drawn.
                chartViewBar.Chart = new BarChart { Entries = entryList, ValueLabelOrientation = Orientation.Horizontal, LabelTextSize = 30 };
                // HoleRadius 0.3 leaves an empty center, so the pie is drawn as a ring.
                chartViewPie.Chart = new PieChart { Entries = entryList, HoleRadius = 0.3f };
                // Spline mode joins the four points with a smooth curve rather than straight
                // segments.
                chartViewLine.Chart = new LineChart { Entries = entryList, LineMode = LineMode.Spline };
            }
        }
        #endregion
    } //CIERRE PUBLIC PARTIAL CLASS
} //CIERRE NAMESPACE
