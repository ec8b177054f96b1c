/*
 * Builds document numbers by concatenating fixed-width pieces: the adjusted current date, the
 * user's route, the integrated user id, one company digit and a daily sequence. The sequence is
 * the count of local records that DevuelveUltimoEncabezado or DevuelveUltimaDescargaDierecta
 * returns for the adjusted date and company, plus one, so each number depends on what is already
 * stored locally when it is called. PadLeft only widens, so a longer route, user id or count makes
 * the result longer rather than being cut.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LordaTro.Clases
{
    class FN_GLO
    {
        //***** Prueba 
        public async static Task<string> DevuelveTom()
        {
            
            string fecha8 = (App.Database.GetAdjustedDateTime().ToString("yyyyMMdd"));
            // Keeps the yyMMdd part of yyyyMMdd by dropping the two century digits.
            fecha8 = fecha8.Substring(2, 6);
            
            string Ruta4 = App.UsuarioActualApp.RUTA;
            Ruta4 = Ruta4.PadLeft(4, '0');
            string Vendedor4 = App.UsuarioActualApp.IDUSUARIOINTEGRADO;
            Vendedor4 = Vendedor4.PadLeft(3, '0');
            string Compania2 = App.UsuarioActualApp.Compania;
            // Takes the second character of the company code, e.g. "03" gives "3"; a code shorter
            // than two characters throws ArgumentOutOfRangeException.
            Compania2 = Compania2.Substring(1, 1);
            Compania2 = Compania2.PadLeft(1, '0');
            string TOM1 = "01";
            DateTime fecha = App.Database.GetAdjustedDateTime();
            List<Cls_ENCABEZADO_FACTURA> EncabezadosDelDia = await App.Database.DevuelveUltimoEncabezado(fecha, App.UsuarioActualApp.Compania);
            
                // With 4 headers already stored this gives "05"; from 99 stored headers on it
                // grows to three digits.
                TOM1 = (EncabezadosDelDia.Count+1).ToString();
                TOM1 = TOM1.PadLeft(2, '0');
            



            // E.g. route "12", user "7", company "03" and 4 headers give yyMMdd + "0012" + "007" +
            // "3" + "05", 16 characters.
            return fecha8 + Ruta4 + Vendedor4 + Compania2 + TOM1;
        }
        //***** Prueba orden especial
        public async static Task<string> DevuelveOcEspecial()
        {

            string fecha6 = (App.Database.GetAdjustedDateTime().ToString("yyyyMMdd"));
            fecha6 = fecha6.Substring(2, 6);
            
            string Vendedor3 = App.UsuarioActualApp.IDUSUARIOINTEGRADO;
            Vendedor3 = Vendedor3.PadLeft(3, '0');
            string Compania1 = App.UsuarioActualApp.Compania;
            Compania1 = Compania1.Substring(1, 1);
            Compania1 = Compania1.PadLeft(1, '0');
            string TOM1 = "01";
            DateTime fecha = App.Database.GetAdjustedDateTime();
            List<Cls_ENCABEZADO_FACTURA> EncabezadosDelDia = await App.Database.DevuelveUltimoEncabezado(fecha, App.UsuarioActualApp.Compania);

            TOM1 = (EncabezadosDelDia.Count + 1).ToString();
            TOM1 = TOM1.PadLeft(2, '0');




            // Same as DevuelveTom without the route: 6 + 3 + 1 + 2 = 12 characters.
            return fecha6 + Vendedor3 + Compania1 + TOM1;
        }
        public async static Task<string> DevuelveTomOld()
        {
            string fecha8 = (App.Database.GetAdjustedDateTime().ToString("yyyyMMdd"));
            string Ruta4 = App.UsuarioActualApp.RUTA;
            Ruta4 = Ruta4.PadLeft(4, '0');
            string Vendedor4 = App.UsuarioActualApp.IDUSUARIOINTEGRADO;
            Vendedor4 = Vendedor4.PadLeft(4, '0');
            string Compania2 = App.UsuarioActualApp.Compania;
            Compania2 = Compania2.PadLeft(2, '0');
            string TOM1 = "0001";
            DateTime fecha = App.Database.GetAdjustedDateTime();
            List<Cls_ENCABEZADO_FACTURA> EncabezadosDelDia = await App.Database.DevuelveUltimoEncabezado(fecha, App.UsuarioActualApp.Compania);

            TOM1 = (EncabezadosDelDia.Count + 1).ToString();
            TOM1 = TOM1.PadLeft(4, '0');



            // Wider layout: full yyyyMMdd, 4-digit route and user, 2-digit company and 4-digit
            // sequence, 22 characters in total.
            return fecha8 + Ruta4 + Vendedor4 + Compania2 + TOM1;
        }
        //***** Prueba TomDescargaDirecta
        public async static Task<string> DevuelveTomDescargaDirecta()
        {

            string fecha8 = (App.Database.GetAdjustedDateTime().ToString("yyyyMMdd"));
            fecha8 = fecha8.Substring(2, 6);

            string Ruta4 = App.UsuarioActualApp.RUTA;
            Ruta4 = Ruta4.PadLeft(4, '0');
            string Vendedor4 = App.UsuarioActualApp.IDUSUARIOINTEGRADO;
            Vendedor4 = Vendedor4.PadLeft(3, '0');
            string Compania2 = App.UsuarioActualApp.Compania;
            Compania2 = Compania2.Substring(1, 1);
            Compania2 = Compania2.PadLeft(1, '0');

            string TOM1 = "01";
            DateTime fecha = App.Database.GetAdjustedDateTime();
            // Same layout as DevuelveTom, but the sequence counts the day's direct discharge
            // records instead of invoice headers.
            List<Cls_Descarga_Directa> DescargasDelDia = await App.Database.DevuelveUltimaDescargaDierecta(fecha, App.UsuarioActualApp.Compania);

            TOM1 = (DescargasDelDia.Count + 1).ToString();
            TOM1 = TOM1.PadLeft(2, '0');



            return fecha8 + Ruta4 + Vendedor4 + Compania2 + TOM1;
        }

    }
}
