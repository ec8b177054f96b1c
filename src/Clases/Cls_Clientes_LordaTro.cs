/*
 * Customer record mapped by sqlite-net to a table row. It holds contact details, identification,
 * credit terms, GPS, route, province, notes and a processed flag.
 */
using System;

using SQLite;

public class Cls_Clientes_LordaTro {

    /// <summary>
    /// SQLite assigns ID through auto-increment when a row is inserted.
    /// </summary>
    [PrimaryKey, AutoIncrement]

    public int ID { get; set; }
    public string NOMBRE { get; set; }

    public String TELEFONO { get; set; }
    public string IDENTIFICACION { get; set; }
    public string TIPO_IDENTIFICACION { get; set; }
    public string NOMBRE_COMERCIAL { get; set; }
    public string DIRECCION { get; set; }

    public String EMAIL { get; set; }

    public int DIAS_CREDITO { get; set; }

    public int LIMITE_CREDITO { get; set; }


    public bool PROCESADO { get; set; }

    public string GPS { get; set; }


    public string RUTA { get; set; }
    public string Provincia { get; set; }

    public string Observaciones { get; set; }

    public Cls_Clientes_LordaTro() {

    }
}
