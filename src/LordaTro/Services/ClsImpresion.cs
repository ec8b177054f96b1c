using System;
using System.Collections.Generic;
using LordaTro.DependencyServices;
using Xamarin.Forms;

namespace LordaTro.Services
{
    public static class ClsImpresion
    {
        static async void Imprime(string impresora, List<string> lineas, Entry err)
        {
            try
            {
                await DependencyService.Get<IBlueToothService>().PrintArreglo(impresora, lineas);
            }
            catch (Exception ex)
            {
                err.Text = ex.Message;
            }
        }

        public static void ImprimeEjemplo(string texto, Entry err, string impresora)
        {
            var lineas = new List<string>();
            lineas.Add("**Prueba de Impresion**");
            lineas.Add(" ");
            lineas.Add(texto ?? "");
            lineas.Add(" ");
            lineas.Add("Impreso: " + DateTime.Now.ToString());
            lineas.Add(" ");
            Imprime(impresora, lineas, err);
        }
    }
}
