/*
 * Holds four independent flags, Original, Copia, CopiaDos and Tramite; any combination, including
 * none, may be set.
 */
using System;

namespace LordaTro.Clases
{
    public class ClsCantidadImpresiones
    {
        public Boolean Original { get; set; }
        public Boolean Copia { get; set; }
        public Boolean CopiaDos { get; set; }
        public Boolean Tramite { get; set; }
    }
}
