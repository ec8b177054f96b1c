/*
 * Carries one cylinder change entry: integrated user number, date, cylinder type, capacity, status
 * and count, as plain settable properties with an empty constructor.
 */
using System;

namespace LordaTro.Clases
{
   public class RegistroCambioDetalle
    {
        public int UsuarioIntGrado { get; set; }
        public DateTime Fecha { get; set; }
        public string TipoCilindro { get; set; }
        public string Capacidad { get; set; }
        public string StatusCilindro { get; set; }
        public int CantidadCilindros { get; set; }
        public RegistroCambioDetalle()
        {
        }
    }
}
