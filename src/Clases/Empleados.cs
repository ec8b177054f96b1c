/*
 * Holds an employee's ID, name and salary as plain settable properties.
 */
using LordaTro;

namespace LordaTro.Clases
{
   public class Empleados
    {
       
            public int ID { get; set; }
            public string Nombre { get; set; }
            public decimal Salario { get; set; }
        
    }
}
