-- Stand-in for Microsoft SQL Server: the LORDATRO catalog (the app's own tables; the phones write them).
-- Declared with SQL Server's types: the stand-in answers each column with the type declared here.
-- INTEGER PRIMARY KEY AUTOINCREMENT stands for an int IDENTITY(1,1) column (what SCOPE_IDENTITY() returns);
-- the app never lists it in its INSERTs. Text is COLLATE NOCASE like SQL Server's default collation.
-- nvarchar(max) is loaded as nvarchar(-1): SQLite takes only numbers in a type's parentheses.

CREATE TABLE LordaTro_Validar_Dispositivo (
    ID             INTEGER PRIMARY KEY AUTOINCREMENT,
    Dispositivo    varchar(100) COLLATE NOCASE,
    CedulaUsuario  varchar(100) COLLATE NOCASE,
    Marca          varchar(100) COLLATE NOCASE,
    Valido         bit NOT NULL DEFAULT 0
);

CREATE TABLE LordaTro_Parametros (
    PARAMETRO  nvarchar(100) COLLATE NOCASE,
    VALOR      nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_Info_Inicial_Cilindros_Granel (
    IdNube           INTEGER PRIMARY KEY AUTOINCREMENT,
    ID               int,
    Nplaca           nvarchar(100) COLLATE NOCASE,
    KMInicial        decimal(18,2),
    AYUDANTE         nvarchar(100) COLLATE NOCASE,
    AYUDANTE2        nvarchar(100) COLLATE NOCASE,
    Lect_Inicial     decimal(18,2),
    P_Inicial        decimal(18,2),
    TIPO             nvarchar(100) COLLATE NOCASE,
    Ruta             nvarchar(100) COLLATE NOCASE,
    UsuarioIntGrado  nvarchar(100) COLLATE NOCASE,
    Date             datetime,
    Version          nvarchar(100) COLLATE NOCASE,
    CodigoFlota      int,
    ID_Ayudante      nvarchar(100) COLLATE NOCASE,
    ID_Ayudante2     nvarchar(100) COLLATE NOCASE,
    Dispositivo      nvarchar(100) COLLATE NOCASE
);

-- InicalB is spelt so on the server (the app's INSERT names it so).
CREATE TABLE LordaTro_Encabezado_Factura (
    IdNube              INTEGER PRIMARY KEY AUTOINCREMENT,
    ID                  int,
    PROCESADO           bit NOT NULL DEFAULT 0,
    FECHA               datetime,
    ORDENCOMPRA         nvarchar(100) COLLATE NOCASE,
    PERSONAORDENO       nvarchar(100) COLLATE NOCASE,
    IDCLIENTEINTEGRADO  nvarchar(100) COLLATE NOCASE,
    IDRUTAINTEGRADO     nvarchar(100) COLLATE NOCASE,
    CLIENTE             nvarchar(100) COLLATE NOCASE,
    CedulaCliente       nvarchar(100) COLLATE NOCASE,
    FORMAPAGO           nvarchar(100) COLLATE NOCASE,
    DIAS                float,
    TOM                 nvarchar(100) COLLATE NOCASE,
    observaciones       nvarchar(max) COLLATE NOCASE,
    TOTAL               float,
    IMPUESTO            float,
    DESCUENTO           float,
    IDUSUARIOINTEGRADO  nvarchar(100) COLLATE NOCASE,
    IDDISPOSITIVO       nvarchar(100) COLLATE NOCASE,
    Compania            nvarchar(100) COLLATE NOCASE,
    MIGO                nvarchar(100) COLLATE NOCASE,
    GPS                 nvarchar(max) COLLATE NOCASE,
    InicialA            float,
    FinalA              float,
    InicalB             float,
    FinalB              float,
    Eliminado           bit NOT NULL DEFAULT 0,
    bitacora            nvarchar(max) COLLATE NOCASE,
    PorcentajeInicial   int,
    PorcentajeFinal     int,
    TipoFactura         int,
    LORDATRO_COMPANIA   int,
    OcEspecial          nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_Detalle_Factura (
    IdNube              INTEGER PRIMARY KEY AUTOINCREMENT,
    ID                  int,
    IDFACTURA           int,
    PROCESADO           bit NOT NULL DEFAULT 0,
    CODIGOPRODUCTO      nvarchar(100) COLLATE NOCASE,
    NOMBREPRODUCTO      nvarchar(100) COLLATE NOCASE,
    CANTIDAD            decimal(18,2),
    PRECIOVENTA         float,
    TOTAL               float,
    EQUIVALENCIA        nvarchar(100) COLLATE NOCASE,
    CANTIDADREFERENCIA  int,
    DESCUENTONOMINAL    float,
    ContadorInicialA    int,
    ContadorFinalA      int,
    ContadorInicialB    int,
    ContadorFinalB      int,
    PORCENTAJEIVA       float,
    IdNubeFactura       int,
    Eliminado           bit NOT NULL DEFAULT 0
);

CREATE TABLE LordaTro_FORMA_PAGO (
    IdNube                   INTEGER PRIMARY KEY AUTOINCREMENT,
    ID                       int,
    PROCESADO                bit NOT NULL DEFAULT 0,
    IDFACTURA                int,
    EFECTIVO                 decimal(18,2),
    CHEQUEFECHA              datetime,
    CHEQUEMONEDA             nvarchar(100) COLLATE NOCASE,
    CHEQUEBANCO              nvarchar(100) COLLATE NOCASE,
    CHEQUEMONTO              decimal(18,2),
    CHEQUEREFERENCIA         nvarchar(100) COLLATE NOCASE,
    TRANSFERENCIAFECHA       datetime,
    TRANSFERENCIAMONEDA      nvarchar(100) COLLATE NOCASE,
    TRANSFERENCIABANCO       nvarchar(100) COLLATE NOCASE,
    TRANSFERENCIAMONTO       decimal(18,2),
    TRANSFERENCIAREFERENCIA  nvarchar(100) COLLATE NOCASE,
    IdNubeFactura            int,
    Eliminado                bit NOT NULL DEFAULT 0
);

-- Compania holds numeric text.
CREATE TABLE LordaTro_GASTOSDEPOSITOS (
    IdNube              INTEGER PRIMARY KEY AUTOINCREMENT,
    idGasto             int,
    NombreGasto         nvarchar(100) COLLATE NOCASE,
    Referencia          nvarchar(100) COLLATE NOCASE,
    Monto               decimal(18,2),
    Fecha               datetime,
    Detalle             nvarchar(100) COLLATE NOCASE,
    IDRUTAINTEGRADO     nvarchar(100) COLLATE NOCASE,
    IDUSUARIOINTEGRADO  nvarchar(100) COLLATE NOCASE,
    Compania            nvarchar(100) COLLATE NOCASE,
    Banco               nvarchar(100) COLLATE NOCASE,
    Eliminado           bit NOT NULL DEFAULT 0
);

CREATE TABLE LordaTro_Registro_cambios (
    ID                  INTEGER PRIMARY KEY AUTOINCREMENT,
    UsuarioIntGrado     nvarchar(100) COLLATE NOCASE,
    GPS                 nvarchar(max) COLLATE NOCASE,
    Fecha               datetime,
    IdDispositivo       nvarchar(100) COLLATE NOCASE,
    idClienteInteGrado  nvarchar(100) COLLATE NOCASE,
    Cliente             nvarchar(100) COLLATE NOCASE,
    IdRutaIntegrado     nvarchar(100) COLLATE NOCASE,
    Observaciones       nvarchar(max) COLLATE NOCASE,
    Eliminado           bit NOT NULL DEFAULT 0,
    Tipo                nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_Registro_cambios_Detalles (
    ID                 INTEGER PRIMARY KEY AUTOINCREMENT,
    IdNubeEncabezado   int,
    TipoCilindro       nvarchar(100) COLLATE NOCASE,
    Capacidad          nvarchar(100) COLLATE NOCASE,
    StatusCilindro     nvarchar(100) COLLATE NOCASE,
    CantidadCilindros  int
);

CREATE TABLE LordaTro_Descarga_Directa (
    IdNube              INTEGER PRIMARY KEY AUTOINCREMENT,
    ID                  int,
    PROCESADO           bit NOT NULL DEFAULT 0,
    FECHA               datetime,
    idClienteInteGrado  nvarchar(100) COLLATE NOCASE,
    IdRutaIntegrado     nvarchar(100) COLLATE NOCASE,
    Cliente             nvarchar(100) COLLATE NOCASE,
    NombreComercial     nvarchar(100) COLLATE NOCASE,
    CedulaCliente       nvarchar(100) COLLATE NOCASE,
    TOM                 nvarchar(100) COLLATE NOCASE,
    idUsuarioInteGrado  nvarchar(100) COLLATE NOCASE,
    IdDispositivo       nvarchar(100) COLLATE NOCASE,
    Compania            nvarchar(100) COLLATE NOCASE,
    GPS                 nvarchar(max) COLLATE NOCASE,
    InicialA            decimal(18,2),
    FinalA              decimal(18,2),
    PorcentajeInicial   decimal(18,2),
    PorcentajeFinal     decimal(18,2),
    Motivo              nvarchar(100) COLLATE NOCASE,
    SerieTanque         nvarchar(100) COLLATE NOCASE,
    Eliminado           bit NOT NULL DEFAULT 0
);

CREATE TABLE LordaTro_DetalleDescargaDirecta (
    IdNube              INTEGER PRIMARY KEY AUTOINCREMENT,
    id                  int,
    idFactura           int,
    procesado           bit NOT NULL DEFAULT 0,
    CodigoProducto      nvarchar(100) COLLATE NOCASE,
    NombreProducto      nvarchar(100) COLLATE NOCASE,
    Cantidad            decimal(18,2),
    PRECIOVENTA         float,
    TOTAL               float,
    EQUIVALENCIA        nvarchar(100) COLLATE NOCASE,
    CANTIDADREFERENCIA  int,
    DESCUENTONOMINAL    float,
    PORCENTAJEIVA       int,
    IdNubeFactura       int,
    Eliminado           bit NOT NULL DEFAULT 0
);

-- UsuarioIntgrado arrives as an unquoted number.
CREATE TABLE LordaTro_BilletesMonedas (
    IdNube           INTEGER PRIMARY KEY AUTOINCREMENT,
    UsuarioIntgrado  nvarchar(100) COLLATE NOCASE,
    Fecha            datetime,
    Eliminado        bit NOT NULL DEFAULT 0,
    Compania         nvarchar(100) COLLATE NOCASE,
    V5               decimal(18,2),
    V10              decimal(18,2),
    V25              decimal(18,2),
    V50              decimal(18,2),
    V100             decimal(18,2),
    V500             decimal(18,2),
    VMIL             decimal(18,2),
    V2MIL            decimal(18,2),
    V5MIL            decimal(18,2),
    V10MIL           decimal(18,2),
    V20MIL           decimal(18,2),
    V50MIL           decimal(18,2),
    MontoEfectivo    decimal(18,2),
    MontoTotal       decimal(18,2),
    KMFinal          float
);

CREATE TABLE LordaTro_VisitasClientes (
    ID                 INTEGER PRIMARY KEY AUTOINCREMENT,
    idCliente          nvarchar(100) COLLATE NOCASE,
    Cliente            nvarchar(100) COLLATE NOCASE,
    Fecha              datetime,
    GPS                nvarchar(max) COLLATE NOCASE,
    MotivoNoCompra     nvarchar(100) COLLATE NOCASE,
    Observaciones      nvarchar(max) COLLATE NOCASE,
    IdRutaIntegrado    nvarchar(100) COLLATE NOCASE,
    idUsuarioIntgrado  nvarchar(100) COLLATE NOCASE,
    IdDispositivo      nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_CLIENTES (
    ID                   INTEGER PRIMARY KEY AUTOINCREMENT,
    TELEFONO             nvarchar(100) COLLATE NOCASE,
    NOMBRE               nvarchar(100) COLLATE NOCASE,
    IDENTIFICACION       nvarchar(100) COLLATE NOCASE,
    TIPO_IDENTIFICACION  nvarchar(100) COLLATE NOCASE,
    NOMBRE_COMERCIAL     nvarchar(100) COLLATE NOCASE,
    DIRECCION            nvarchar(100) COLLATE NOCASE,
    EMAIL                nvarchar(100) COLLATE NOCASE,
    DIAS_CREDITO         int,
    LIMITE_CREDITO       int,
    GPS                  nvarchar(max) COLLATE NOCASE,
    RUTA                 nvarchar(100) COLLATE NOCASE,
    PROVINCIA            nvarchar(100) COLLATE NOCASE,
    Observaciones        nvarchar(max) COLLATE NOCASE
);

CREATE TABLE LordaTro_Suministro_Combustible_Unidades (
    ID               INTEGER PRIMARY KEY AUTOINCREMENT,
    UsuarioIntGrado  nvarchar(100) COLLATE NOCASE,
    Proveedor        nvarchar(100) COLLATE NOCASE,
    FechaHora        datetime,
    CantidadLitros   float,
    TipoCombustible  nvarchar(100) COLLATE NOCASE,
    Observaciones    nvarchar(max) COLLATE NOCASE,
    Nplaca           nvarchar(100) COLLATE NOCASE,
    CodigoPlaca      int,
    GPS              nvarchar(max) COLLATE NOCASE,
    Kilometraje      float,
    Maria            float,
    Dispensador      nvarchar(100) COLLATE NOCASE,
    Chofer           nvarchar(100) COLLATE NOCASE,
    Ruta             nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_Verificacion_Instalacion_Vehicular (
    ID                    INTEGER PRIMARY KEY AUTOINCREMENT,
    UsuarioIntGrado       nvarchar(100) COLLATE NOCASE,
    Flota                 int,
    Fecha                 datetime,
    ID_Tipo_verificacion  nvarchar(100) COLLATE NOCASE,
    Placa                 nvarchar(100) COLLATE NOCASE,
    Observaciones         nvarchar(max) COLLATE NOCASE
);

-- ORDER: the app inserts with no column list: exactly these 6 columns after the identity.
CREATE TABLE LordaTro_imagenes (
    ID               INTEGER PRIMARY KEY AUTOINCREMENT,
    ArchivoFoto      nvarchar(max) COLLATE NOCASE,
    FechaGeneracion  datetime,
    Descripcion      nvarchar(100) COLLATE NOCASE,
    Referencia       nvarchar(100) COLLATE NOCASE,
    Tipo             nvarchar(100) COLLATE NOCASE,
    Usuario          nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_Bitacora_Sincronizacion (
    ID               INTEGER PRIMARY KEY AUTOINCREMENT,
    UsuarioIntGrado  nvarchar(100) COLLATE NOCASE,
    IdRutaIntegrado  nvarchar(100) COLLATE NOCASE,
    IdDispositivo    nvarchar(100) COLLATE NOCASE,
    Fecha            datetime,
    Tipo             nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_Archivos_Adjuntos (
    ID             INTEGER PRIMARY KEY AUTOINCREMENT,
    NombreArchivo  nvarchar(100) COLLATE NOCASE,
    Tipo           nvarchar(100) COLLATE NOCASE,
    Imagen         image,
    CodigoNube     int
);

-- LordaTro_FLOTA is a view of INTGRADO's ADN_FLOTAS, made on each connection (SqlEngine.FleetView).

CREATE TABLE LordaTro_CilindrosEquivalencias (
    ID                  int NOT NULL DEFAULT 0,
    CODIGO              nvarchar(100) COLLATE NOCASE,
    EquivalenciaLitros  float
);

CREATE TABLE LordaTro_Caracteristicas (
    TIPO    nvarchar(100) COLLATE NOCASE,
    CODIGO  int NOT NULL DEFAULT 0,
    NOMBRE  nvarchar(100) COLLATE NOCASE
);

CREATE TABLE Lordatro_ReasonCode (
    ID      int NOT NULL DEFAULT 0,
    CODIGO  nvarchar(100) COLLATE NOCASE,
    Nombre  nvarchar(100) COLLATE NOCASE,
    Tipo    nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_TIPOS_GASTOS (
    CODIGO     int NOT NULL DEFAULT 0,
    NOMBRE     nvarchar(100) COLLATE NOCASE,
    Auditoria  nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_Bancos (
    CODIGO     int NOT NULL DEFAULT 0,
    NOMBRE     nvarchar(100) COLLATE NOCASE,
    Auditoria  nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_MOTIVOS_NOCOMPRA (
    CODIGO     int NOT NULL DEFAULT 0,
    NOMBRE     nvarchar(100) COLLATE NOCASE,
    Auditoria  nvarchar(100) COLLATE NOCASE
);

CREATE TABLE LordaTro_Tanques (
    idNube           INTEGER PRIMARY KEY AUTOINCREMENT,
    IdCliente        nvarchar(100) COLLATE NOCASE,
    NombreCliente    nvarchar(100) COLLATE NOCASE,
    NumeroContrato   nvarchar(100) COLLATE NOCASE,
    MarcaTanque      nvarchar(100) COLLATE NOCASE,
    Posicion         nvarchar(100) COLLATE NOCASE,
    SerieTanque      nvarchar(100) COLLATE NOCASE,
    Fabricante       nvarchar(100) COLLATE NOCASE,
    ContratoActivo   nvarchar(100) COLLATE NOCASE,
    EstadoTanque     nvarchar(100) COLLATE NOCASE,
    Provincia        nvarchar(100) COLLATE NOCASE,
    GPS              nvarchar(max) COLLATE NOCASE,
    Ruta             nvarchar(100) COLLATE NOCASE,
    IdIntgrado       nvarchar(100) COLLATE NOCASE,
    IdDispositivo    nvarchar(100) COLLATE NOCASE,
    NombreNegocio    nvarchar(100) COLLATE NOCASE,
    CapacidadLitros  decimal(18,2) NOT NULL DEFAULT 0,
    FechaClave       datetime,
    idUbicacion      int
);
