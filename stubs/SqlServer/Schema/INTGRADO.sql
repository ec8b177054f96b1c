-- Stand-in for Microsoft SQL Server: the INTGRADO catalog (the company's ERP; the app mostly reads it).
-- Declared with SQL Server's types: the stand-in answers each column with the type declared here.
-- INTEGER PRIMARY KEY AUTOINCREMENT stands for an int IDENTITY(1,1) column; text is COLLATE NOCASE like
-- SQL Server's default case-insensitive collation. Column order matters where the app reads by ordinal.
-- nvarchar(max) is loaded as nvarchar(-1): SQLite takes only numbers in a type's parentheses.
-- The four "CONSUL_/RESUMEN_/ADN_VALIDA_" objects are views on the real server; here they are tables.

CREATE TABLE SEG_USUARIOS (
    CODIGO       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    NOMBRE       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    PASSWORD     nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    CORREO       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    CEDULA       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ID_COMPANIA  int,
    ELIMINADO    bit NOT NULL DEFAULT 0,
    ID_ROL       int
);

CREATE TABLE PrivetixApp_USUARIOS_RUTAS (
    ID_COMPANIA         int,
    ID_USUARIO          nvarchar(100) COLLATE NOCASE,
    ID_VENDEDOR         nvarchar(100) COLLATE NOCASE,
    VAL_CAMPOS_USUARIO  nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_RUTAS_USUARIO (
    CODIGO            nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ID_PROCESO        int NOT NULL DEFAULT 0,
    VENDEDOR          nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    CODIGO_RUTA       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    NOMBRE_RUTA       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    TIPO_FA_LORDATRO  nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    EMPLEADO          nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    CODIGO_CEDI       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    NOMBRE_CEDI       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ID_USUARIO        nvarchar(100) COLLATE NOCASE,
    Procesado         bit NOT NULL DEFAULT 0
);

-- Only truncated by the app (S14).
CREATE TABLE LordaTro_RUTAS (
    CODIGO            nvarchar(100) COLLATE NOCASE,
    ID_PROCESO        int,
    VENDEDOR          nvarchar(100) COLLATE NOCASE,
    CODIGO_RUTA       nvarchar(100) COLLATE NOCASE,
    NOMBRE_RUTA       nvarchar(100) COLLATE NOCASE,
    ID_USUARIO        nvarchar(100) COLLATE NOCASE
);

CREATE TABLE CTG_EMPLEADOS (
    ID_COMPANIA  int,
    CODIGO       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    NOMBRE       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    Tel1         nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    FUNCION      nvarchar(100) COLLATE NOCASE,
    ACTIVO       bit NOT NULL DEFAULT 0,
    ELIMINADO    bit NOT NULL DEFAULT 0
);

CREATE TABLE PrivetixApp_RUTAS_AYUDANTES (
    ID_RUTA          nvarchar(100) COLLATE NOCASE,
    CODIGO_EMPLEADO  nvarchar(100) COLLATE NOCASE
);

-- ORDER: 0 ID_COMPANIA, 1 CODIGO, 2 NOMBRE (read by ordinal).
CREATE TABLE CTG_DIVISIONES (
    ID_COMPANIA  int NOT NULL DEFAULT 0,
    CODIGO       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    NOMBRE       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ELIMINADO    bit NOT NULL DEFAULT 0
);

-- No ID_RUTA column (S42's correlated subquery must reach the outer ID_RUTA).
CREATE TABLE CTG_VENDEDORES (
    ID_COMPANIA        int,
    CODIGO             nvarchar(100) COLLATE NOCASE,
    NOMBRE             nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ID_DIVISION        nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    TIPO_FA_LORDATRO   nvarchar(100) COLLATE NOCASE,
    TIPO_FA_TOMZAAPP   int NOT NULL DEFAULT 0,
    LORDATRO_COMPANIA  int
);

CREATE TABLE ADN_VALIDA_PRECIO_EJEMPLO (
    ID_ARTICULO  nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    MONTO        float NOT NULL DEFAULT 0,
    TIPO_PRECIO  nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT ''
);

-- ORDER: 0 ID, 1 FLOTA, 2 DETALLE, 3 REF_PLACA, 4 RESPONSABLE, 5 ELIMINADO.
CREATE TABLE ADN_FLOTAS (
    ID           int NOT NULL DEFAULT 0,
    FLOTA        nvarchar(100) COLLATE NOCASE,
    DETALLE      nvarchar(100) COLLATE NOCASE,
    REF_PLACA    int NOT NULL DEFAULT 0,
    RESPONSABLE  nvarchar(100) COLLATE NOCASE,
    ELIMINADO    bit NOT NULL DEFAULT 0
);

CREATE TABLE PR_AUX_DOCUMENTOS (
    ID_COMPANIA        int,
    ID_CONTACTO        nvarchar(100) COLLATE NOCASE,
    ID_TIPO_DOCUMENTO  int,
    NO_DOCUMENTO       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    SALDO_ACTUAL       float NOT NULL DEFAULT 0,
    FECHA_DOCUMENTO    datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    FECHA_VENCIMIENTO  datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    ClaveNumerica      nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT ''
);

-- ORDER: 0 ID.
CREATE TABLE comb_proveedores (
    ID           int NOT NULL DEFAULT 0,
    ID_COMPANIA  int,
    CODIGO       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    NOMBRE       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ALIAS        nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ELIMINADO    bit NOT NULL DEFAULT 0
);

-- ORDER: 0 ID.
CREATE TABLE comb_tipo_combustible (
    ID           int NOT NULL DEFAULT 0,
    ID_COMPANIA  int,
    CODIGO       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    NOMBRE       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ELIMINADO    bit NOT NULL DEFAULT 0
);

CREATE TABLE PR_FACTURACION (
    ID_COMPANIA            int,
    CODIGO                 nvarchar(100) COLLATE NOCASE,
    NO_DOCUMENTO           bigint,
    FECHA                  datetime,
    ID_VENDEDOR            nvarchar(100) COLLATE NOCASE,
    ID_CLIENTE             nvarchar(100) COLLATE NOCASE,
    ID_FORMAPAGO           nvarchar(100) COLLATE NOCASE,
    NOMBRE_CLIENTE         nvarchar(100) COLLATE NOCASE,
    ClaveNumerica          nvarchar(100) COLLATE NOCASE,
    NO_ORDEN_COMPRA        nvarchar(100) COLLATE NOCASE,
    TOTAL_GENERAL          float,
    TOTAL_DESCUENTOS       float,
    TOTAL_IMPUESTOS        float,
    TOTAL_IMPUESTO_VENTAS  float
);

CREATE TABLE PR_FACTURACION_DETALLE (
    ID_COMPANIA            int,
    ID_CODIGO_FACTURACION  nvarchar(100) COLLATE NOCASE,
    ID_ARTICULO_SERVICIO   nvarchar(100) COLLATE NOCASE,
    CANTIDAD               float,
    PRECIO_VENTA           float,
    TOTAL                  float,
    PRECIO_REAL            float
);

CREATE TABLE CTG_CLIENTES (
    ID_COMPANIA            int,
    CODIGO                 nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    NOMBRE                 nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    CONTACTO               nvarchar(100) COLLATE NOCASE,
    IDENTIFICACION         nvarchar(100) COLLATE NOCASE,
    ID_PRECIO              nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ID_GRUPO               nvarchar(100) COLLATE NOCASE,
    ID_VENDEDOR            nvarchar(100) COLLATE NOCASE,
    OBSERVACIONES          nvarchar(max) COLLATE NOCASE,
    PROVINCIA              nvarchar(100) COLLATE NOCASE,
    CANTON                 nvarchar(100) COLLATE NOCASE,
    DISTRITO               nvarchar(100) COLLATE NOCASE,
    ID_RUTA                nvarchar(100) COLLATE NOCASE,
    NOMBRE_COMERCIAL       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    Barrio                 nvarchar(100) COLLATE NOCASE,
    TipoIdentificacion     nvarchar(100) COLLATE NOCASE,
    email                  nvarchar(100) COLLATE NOCASE,
    Telefono               nvarchar(100) COLLATE NOCASE,
    OtrasSenas             nvarchar(100) COLLATE NOCASE,
    CoordenadasGPS         nvarchar(100) COLLATE NOCASE,
    NoOrdenCompraActual    nvarchar(100) COLLATE NOCASE,
    ID_FORMAPAGO           nvarchar(100) COLLATE NOCASE,
    DiasVisita             nvarchar(100) COLLATE NOCASE,
    COMENTARIOCXC          nvarchar(100) COLLATE NOCASE,
    Comodato               nvarchar(100) COLLATE NOCASE,
    LIMITE_CREDITO         float,
    DESCUENTO_FIJO         float NOT NULL DEFAULT 0,
    EXONERADO              bit NOT NULL DEFAULT 0,
    ACTIVO                 bit NOT NULL DEFAULT 0,
    REQUIERE_ORDEN_COMPRA  bit NOT NULL DEFAULT 0,
    TRAMITA_EN_CAJA        bit NOT NULL DEFAULT 0,
    OcEspecial             bit NOT NULL DEFAULT 0,
    Permite_Anterior       bit NOT NULL DEFAULT 0,
    ELIMINADO              bit NOT NULL DEFAULT 0,
    UCaraA                 float,
    UCaraB                 float,
    FConv                  float,
    FCorr                  float,
    TipoPiesCubicos        int
);

-- No ID_VENDEDOR column (S51 names ID_VENDEDOR unqualified).
CREATE TABLE CTG_FORMAS_PAGO (
    ID_COMPANIA  int,
    CODIGO       nvarchar(100) COLLATE NOCASE,
    NOMBRE       nvarchar(100) COLLATE NOCASE,
    DIAS         float
);

CREATE TABLE CTG_ARTICULOS_PRECIOS (
    ID_COMPANIA  int,
    ID_ARTICULO  nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ID_PRECIO    nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    MONTO        float,
    MontoViejo   float
);

CREATE TABLE CTG_PRECIOS (
    ID_COMPANIA  int,
    CODIGO       nvarchar(100) COLLATE NOCASE,
    NOMBRE       nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT ''
);

CREATE TABLE CTG_ARTICULOS (
    ID_COMPANIA           int,
    CODIGO                nvarchar(100) COLLATE NOCASE,
    NOMBRE                nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    CANTIDAD_EQUIVALENTE  float
);

CREATE TABLE PrivetixApp_VEHICULOS (
    ID_VEHICULOS   int NOT NULL DEFAULT 0,
    CODIGO         nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    DESCRIPCION    nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    RESPONSABLE    nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    ELIMINADO      int NOT NULL DEFAULT 0,
    TIPO_VEHICULO  int
);

CREATE TABLE CONSUL_DIAS_HABILES (
    ID_COMPANIA  int,
    DIA          int NOT NULL DEFAULT 0,
    MES          int,
    ANO          int
);

CREATE TABLE CONSUL_MENTAS_VENTAS_PRODUCTOS (
    ID_COMPANIA    int,
    ID_RUTA        nvarchar(100) COLLATE NOCASE,
    MES            int,
    CANTIDADKILOS  float NOT NULL DEFAULT 0
);

CREATE TABLE RESUMEN_VENTAS_PRODUCTOS_DIA (
    ID_COMPANIA    int,
    ID_RUTA        nvarchar(100) COLLATE NOCASE NOT NULL DEFAULT '',
    FECHA          datetime,
    CANTIDADKILOS  float
);

CREATE TABLE CTG_CONTACTOS_GRUPOS (
    ID_COMPANIA                int,
    CODIGO                     nvarchar(100) COLLATE NOCASE,
    ID_TIPO                    nvarchar(100) COLLATE NOCASE,
    NOMBRE                     nvarchar(100) COLLATE NOCASE,
    ClasificacionCartera       nvarchar(100) COLLATE NOCASE,
    ClasificacionContabilidad  nvarchar(100) COLLATE NOCASE
);

-- Used only by code that is never called: ORDER as written.
CREATE TABLE Empleados (
    ID       INTEGER PRIMARY KEY AUTOINCREMENT,
    Nombre   varchar(100) COLLATE NOCASE,
    Salario  decimal(18,2)
);

CREATE TABLE DetalleFactura (
    ID        INTEGER PRIMARY KEY AUTOINCREMENT,
    producto  varchar(100) COLLATE NOCASE,
    cantidad  int,
    precio    float
);

CREATE TABLE PRODUCTOS (
    ID  int
);
