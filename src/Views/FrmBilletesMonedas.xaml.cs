/*
 * Records a cash-closing breakdown from the counts of coins and notes a user enters on this page.
 * On save, the handler reads the stored user and maps the chosen company name to a code. It checks
 * that a final mileage was entered and refuses a second record for the same date and company. It
 * then multiplies each count by its face value to get the totals. The record is saved to the local
 * SQLite database, a remote write is attempted, and the app returns to the main shell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;
using Xamarin.CommunityToolkit.Extensions;

namespace LordaTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FrmBilletesMonedas : ContentPage
	{
		public FrmBilletesMonedas()
		{
			InitializeComponent();          
           
		}

        protected override async void OnAppearing()
        {
            // Preselects the first company so the index lookup in the save handler normally finds
            // a valid item.
            ComboCompania.SelectedIndex = 0;
            base.OnAppearing();
        }

        async void btnGuardar(System.Object sender, System.EventArgs e)
        {
            // Assumes at least one stored user row; the first row's integrated-user ID is stamped
            // on the record.
            List<Cls_USUARIO_SQLITE> user = await App.Database.Get_USUARIO_SQLITE_Async();
            string VarID_UsuarioIntegrado = user[0].IDUSUARIOINTEGRADO;

            ClsBilletesMonedas Detalle = new ClsBilletesMonedas();


            // This date is used for the duplicate check; Detalle.Fecha is set by a separate call
            // further down.
            DateTime fecha = App.Database.GetAdjustedDateTime();

            ////origen de compañia
            try
            {
                // An invalid index, such as -1 when nothing is selected, throws here, and the
                // catch asks for a company and stops. Names other than the three listed leave
                // Compania unset.
                string Item = ComboCompania.Items[ComboCompania.SelectedIndex];
                if (Item == "PRIVETIX")
                {
                    Detalle.Compania = "01";
                }
                if (Item == "GARDATRA")
                {
                    Detalle.Compania = "02";
                }
                if (Item == "SUPER GAS")
                {
                    Detalle.Compania = "06";
                }
            }
            catch
            {
                await DisplayAlert("Alert", "Seleccionar Compañia", "OK");
                return;
            }

            
            // Checked after the company, so a missing company is reported first.
            if (string.IsNullOrWhiteSpace(TxtKmFinal.Text))
            {
                await DisplayAlert("Alert", "Ingresar kilometraje final", "OK");
                return;
            }
            await App.Database.DevuelveUltimoBilletes(fecha, Detalle.Compania);
            // Any existing record for this date and company blocks the save, so only one breakdown
            // per closing is stored.
            List<ClsBilletesMonedas> lista = await App.Database.DevuelveUltimoBilletes(fecha, Detalle.Compania);
            if (lista.Count() != 0)
            {
                await DisplayAlert("Alert", "Ya existe un registro para el desglose del cierre.", "OK");
                return;
            }

            Detalle.Fecha = App.Database.GetAdjustedDateTime();
            Detalle.UsuarioIntgrado = VarID_UsuarioIntegrado;

            // GetValueOrDefault turns an empty field into 0.
            Detalle.V5 = txt5.Value.GetValueOrDefault();
            Detalle.V10 = txt10.Value.GetValueOrDefault();
            Detalle.V25 = txt25.Value.GetValueOrDefault();
            Detalle.V50 = txt50.Value.GetValueOrDefault();
            Detalle.V100 = txt100.Value.GetValueOrDefault();
            Detalle.V500 = txt500.Value.GetValueOrDefault();
            Detalle.VMIL = txtMil.Value.GetValueOrDefault();
            Detalle.V2MIL = txt2Mil.Value.GetValueOrDefault();
            Detalle.V5MIL = txt5Mil.Value.GetValueOrDefault();
            Detalle.V10MIL = txt10Mil.Value.GetValueOrDefault();
            Detalle.V20MIL = txt20Mil.Value.GetValueOrDefault();
            Detalle.V50MIL = txt50Mil.Value.GetValueOrDefault();

            //kmFinal
            Detalle.KMFinal = float.Parse(TxtKmFinal.Text);

            // Each count is multiplied by its face value. For example, 3 at 500 gives 1500 and 2
            // at 1000 gives 2000, which is 3500 together.
            decimal Valor05 = txt5.Value.GetValueOrDefault() * 5;
            decimal Valor10 = txt10.Value.GetValueOrDefault() * 10;
            decimal Valor25 = txt25.Value.GetValueOrDefault() * 25;
            decimal Valor50 = txt50.Value.GetValueOrDefault() * 50;
            decimal Valor100 = txt100.Value.GetValueOrDefault() * 100;
            decimal Valor500 = txt500.Value.GetValueOrDefault() * 500;
            decimal ValorM = txtMil.Value.GetValueOrDefault() * 1000;
            decimal Valor2M = txt2Mil.Value.GetValueOrDefault() * 2000;
            decimal Valor5M = txt5Mil.Value.GetValueOrDefault() * 5000;
            decimal Valor10M = txt10Mil.Value.GetValueOrDefault() * 10000;
            decimal Valor20M = txt20Mil.Value.GetValueOrDefault() * 20000;
            decimal Valor50M = txt50Mil.Value.GetValueOrDefault() * 50000;

           

            // The total adds the cheque amount on top of the cash, while MontoEfectivo below holds
            // cash only.
            Detalle.MontoTotal = Valor05 + Valor10 + Valor25 + Valor50 + Valor100 + Valor500 + ValorM + Valor2M + Valor5M + Valor10M + Valor20M + Valor50M + Detalle.MontoTotalCheque;
            Detalle.MontoEfectivo = Valor05 + Valor10 + Valor25 + Valor50 + Valor100 + Valor500 + ValorM + Valor2M + Valor5M + Valor10M + Valor20M + Valor50M;
            // The record is saved locally first, so it is kept even if the remote write fails.
            await App.Database.SaveBILLETESAsync(Detalle); //Guardado sqlite
            if (await DB_SQL.Escribe_DesgloseBilletes_SQL(mensaje) == false)
            //sql
            {
                // A failed remote write only shows a 10-second toast; the success alert and the
                // navigation still follow.
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
            }

            await DisplayAlert("Alert", "El registro se guardo correctamente", "OK");
            // Replacing MainPage with a new AppShell leaves this page.
            Application.Current.MainPage = new AppShell();
            return;
        }
	}
}
