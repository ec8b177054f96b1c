/*
 * Holds user, route and device identifiers, a Fecha and a Tipo text, with no SQLite attributes.
 */
using System;

namespace LordaTro.Clases
{
    public class Cls_Bitacora_Sincronizacion
    {
        public string UsuarioIntGrado { get; set; }
        public string IdRutaIntegrado { get; set; }
        public DateTime Fecha { get; set; }
        public string IdDispositivo { get; set; }
        public string Tipo { get; set; }
    }
}
