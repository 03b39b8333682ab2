-- Database of the invoice approval program RenraVex (008), PostgreSQL dialect, for the SQL Server
-- stand-in (stubs/SqlServer): the tables the program reads and writes, the parameters it needs, and
-- a few invoices pending fiscal approval (state 16) dated today.
SET search_path TO dbo, public;

-- Company parameters. RECE_EXP_D starts in the past so the program asks CalveVanWSAA.exe for a
-- fresh access ticket when it starts.
CREATE TABLE xParametros (
    SetDatos      integer      NOT NULL,
    IdParametro   varchar(50)  NOT NULL,
    Valor_Integer integer,
    Valor_Memo    text,
    Valor_Date    timestamp,
    Valor_Time    timestamp,
    PRIMARY KEY (SetDatos, IdParametro)
);

INSERT INTO xParametros (SetDatos, IdParametro, Valor_Integer, Valor_Memo, Valor_Date, Valor_Time) VALUES
    (1, 'Estado_Proc_RECE',     17,   NULL, NULL, NULL),
    (1, 'RECE_Estado_Informa',  18,   NULL, NULL, NULL),
    (1, 'RECE_GENERAR_PDF',     0,    NULL, NULL, NULL),
    (1, 'RECE_CARP_PDF',        NULL, '',   NULL, NULL),
    (1, 'RECE_TipoImpresion',   0,    NULL, NULL, NULL),
    (1, 'Pausar_RECE_Error',    0,    NULL, NULL, NULL),
    (1, 'RECE_CBU_Emisor',      NULL, '0170099220000067797370', NULL, NULL),
    (1, 'RECE_Alias_Emisor',    NULL, 'EMPRESA.DEMO.COBROS', NULL, NULL),
    (1, 'RECE_TOKEN',           NULL, '',   NULL, NULL),
    (1, 'RECE_SIGN',            NULL, '',   NULL, NULL),
    (1, 'RECE_GEN_D',           NULL, NULL, '2015-01-01', NULL),
    (1, 'RECE_GEN_T',           NULL, NULL, NULL, '2015-01-01 01:00:00'),
    (1, 'RECE_EXP_D',           NULL, NULL, '2015-01-01', NULL),
    (1, 'RECE_EXP_T',           NULL, NULL, NULL, '2015-01-01 02:00:00');

-- dbo.CF_xParam(id): a parameter's value as text (the integer value, else the memo, else the date).
CREATE FUNCTION dbo.CF_xParam(p_id varchar) RETURNS varchar LANGUAGE sql STABLE AS $$
    SELECT COALESCE(CAST(Valor_Integer AS varchar), Valor_Memo, to_char(Valor_Date, 'YYYYMMDD'))
    FROM dbo.xParametros WHERE SetDatos = 1 AND IdParametro = p_id
$$;

CREATE TABLE Cbtes_Estados (
    Id_Estado_Cbte integer PRIMARY KEY,
    Descripcion    varchar(50) NOT NULL
);
INSERT INTO Cbtes_Estados VALUES
    (1, 'APROBADO'), (2, 'APROBADO - CONTADO'), (3, 'ANULADO'),
    (16, 'PEND. APROBACION FISCAL'), (17, 'EN PROCESO DE APROBACION FISCAL'), (18, 'INFORMADO A AFIP');

CREATE TABLE Empresas_Suc (
    Id_Sucursal  integer PRIMARY KEY,
    Sucursal_Nro integer NOT NULL
);
INSERT INTO Empresas_Suc VALUES (2, 2);

CREATE TABLE Cbtes_Tipos (
    Id_Tipo_Cbte       varchar(10) PRIMARY KEY,
    Descrip_Corta      varchar(20),
    Letra              char(1),
    Flag_Cbte_Elect    integer,
    Id_Tributario      varchar(5),
    Compromete_Factura integer,
    Compromete_Remitos integer,
    Id_Sucursal        integer,
    Se_imprime         integer,
    Prox_Nro           integer,
    Id_Unid_Negocio    integer
);
INSERT INTO Cbtes_Tipos VALUES
    ('FA',   'FACTURA',  'A', 1, '1',   1,  0, 2, 1, 1, 1),
    ('NCA',  'N.CRED.',  'A', 1, '3',   -1, 0, 2, 1, 1, 1),
    ('FB',   'FACTURA',  'B', 1, '6',   1,  0, 2, 0, 1, 1),
    ('FCEA', 'FCE MIPYME', 'A', 1, '201', 1, 0, 2, 1, 1, 1),
    ('REM',  'REMITO',   'R', 0, '91',  0,  1, 2, 1, 1, 1);

-- Id_Tributario of a VAT condition is the buyer document type sent to the service.
CREATE TABLE Iva (
    Id_Iva        varchar(5) PRIMARY KEY,
    Descripcion   varchar(50),
    Id_Tributario varchar(5)
);
INSERT INTO Iva VALUES ('RI', 'RESPONSABLE INSCRIPTO', '80'), ('CF', 'CONSUMIDOR FINAL', '99'), ('MT', 'MONOTRIBUTO', '80');

CREATE TABLE Valores_Monedas (
    Id_Moneda     varchar(5) PRIMARY KEY,
    Descripcion   varchar(30),
    Id_Tributario varchar(5)
);
INSERT INTO Valores_Monedas VALUES ('$', 'PESOS', 'PES'), ('U$S', 'DOLARES', 'DOL');

CREATE TABLE Centro_Costos (
    Id_Centro_Costo integer PRIMARY KEY,
    Descripcion     varchar(50)
);
INSERT INTO Centro_Costos VALUES (1, 'ADMINISTRACION');

CREATE TABLE Clientes (
    Id_Cliente   integer PRIMARY KEY,
    Razon_Social varchar(100),
    Id_Iva       varchar(5),
    Cuit         bigint,
    Doc_Nro      bigint
);
INSERT INTO Clientes VALUES
    (1, 'CONSUMIDOR FINAL', 'CF', 0, 0),
    (2, 'CLIENTE RESPONSABLE S.A.', 'RI', 30500010912, 0),
    (3, 'COMERCIO DEL CENTRO S.R.L.', 'RI', 30714256544, 0);

CREATE TABLE Cbtes (
    Id_Trans           integer PRIMARY KEY,
    Fecha              timestamp,
    Id_Tipo_Cbte       varchar(10),
    Id_Sucursal        integer,
    Comprobante_Nro    integer,
    Id_Cliente         integer,
    Destinatario       varchar(100),
    Cuit               bigint,
    Nro_Auto_Trib      varchar(20),
    cai_vence          timestamp,
    Observacion        text,
    Id_Estado_Cbte     integer,
    Id_Moneda          varchar(5),
    Cotizacion         numeric(13,4),
    Imp_Neto           numeric(13,2),
    Imp_Gravado        numeric(13,2),
    Imp_Gravado2       numeric(13,2),
    Imp_Gravado3       numeric(13,2),
    Porc_iva           numeric(5,2),
    Porc_iva2          numeric(5,2),
    Porc_iva3          numeric(5,2),
    Imp_IVA            numeric(13,2),
    Imp_IVA2           numeric(13,2),
    Imp_IVA3           numeric(13,2),
    Imp_NoGravado      numeric(13,2),
    Imp_Exento         numeric(13,2),
    Imp_Percep         numeric(13,2),
    Imp_Percepcion_IB  numeric(13,2),
    Imp_Percepcion_Iva numeric(13,2),
    Imp_DescEspecial   numeric(13,2),
    Imp_DescFin        numeric(13,2),
    Imp_Bonificacion   numeric(13,2),
    Imp_Total          numeric(13,2),
    Saldo              numeric(13,2),
    Cantidad           numeric(13,2),
    Fecha_Venc         timestamp,
    id_cond_pago       integer,
    Flag_Lote          integer,
    Id_Trans_Origen    integer,
    Nro_Djai           varchar(20),
    Dir_Entrega        varchar(100),
    Persona_Recibe     varchar(100),
    Id_Centro_Costo    integer
);

CREATE TABLE Cbtes_Items (
    Id_Trans             integer NOT NULL,
    Item                 integer NOT NULL,
    Id_Producto          varchar(20),
    Descripcion_Producto varchar(100),
    Cantidad             numeric(13,2),
    Id_Estado_Cbte       integer,
    Imp_Final            numeric(13,2),
    Imp_Iva              numeric(13,2),
    PRIMARY KEY (Id_Trans, Item)
);

CREATE TABLE Cbtes_Reten_Tipos (
    Id_Tipo_Reten integer PRIMARY KEY,
    Id_Tributario varchar(5),
    Descripcion   varchar(50),
    Origen        char(1),
    Tipo_Imp      char(1)
);
INSERT INTO Cbtes_Reten_Tipos VALUES
    (1, '2', 'PERCEPCION IIBB BS.AS.', 'P', ''),
    (2, '1', 'PERCEPCION IVA', 'N', '');

CREATE TABLE Cbtes_Reten (
    Id_Trans           integer NOT NULL,
    Id_Tipo_Reten      integer NOT NULL,
    Imp_Base_Imponible numeric(13,2),
    Porc               numeric(5,2),
    Importe            numeric(13,2)
);

CREATE TABLE Clientes_CtaCte (
    Id_Trans       integer PRIMARY KEY,
    Id_Cliente     integer,
    Fecha          timestamp,
    Id_Estado_Cbte integer,
    Descripcion    varchar(100),
    Importe        numeric(13,2),
    Saldo          numeric(13,2)
);

CREATE TABLE Cajas_Mov (
    Id_Trans           integer PRIMARY KEY,
    Fecha              timestamp,
    Id_estado_Mov_Caja integer,
    Importe            numeric(13,2)
);

-- Print orders (Tipo 'I', Estado 'P' = pending) picked up by the printing process.
CREATE TABLE Cbtes_Procesos (
    Id_Proceso serial PRIMARY KEY,
    Id_Trans   integer NOT NULL,
    Fecha      timestamp,
    Tipo       char(1),
    Estado     char(1)
);

-- Pending invoices, dated today:
--  1001 class A on account, 1000.00 at 21% VAT plus a 3% provincial perception (approved);
--  1002 class A cash sale whose total does not add up (the service rejects it, it is voided);
--  1003 class B cash sale to a final consumer, 500.00 at 10.5% (approved).
INSERT INTO Cbtes (Id_Trans, Fecha, Id_Tipo_Cbte, Id_Sucursal, Comprobante_Nro, Id_Cliente, Destinatario, Cuit,
    Id_Estado_Cbte, Id_Moneda, Cotizacion, Imp_Neto, Imp_Gravado, Imp_Gravado2, Imp_Gravado3, Porc_iva, Porc_iva2, Porc_iva3,
    Imp_IVA, Imp_IVA2, Imp_IVA3, Imp_NoGravado, Imp_Exento, Imp_Percep, Imp_Percepcion_IB, Imp_Percepcion_Iva,
    Imp_DescEspecial, Imp_DescFin, Imp_Bonificacion, Imp_Total, Saldo, Cantidad, Fecha_Venc, id_cond_pago, Flag_Lote,
    Id_Trans_Origen, Nro_Djai, Id_Centro_Costo) VALUES
    (1001, CURRENT_DATE, 'FA', 2, 0, 2, 'CLIENTE RESPONSABLE S.A.', 30500010912,
     16, '$', 1, 1000, 1000, 0, 0, 21, 0, 0, 210, 0, 0, 0, 0, 30, 30, 0, 0, 0, 0, 1240, 1240, 2, CURRENT_DATE + 30, 2, 0, 0, '', 1),
    (1002, CURRENT_DATE, 'FA', 2, 0, 3, 'COMERCIO DEL CENTRO S.R.L.', 30714256544,
     16, '$', 1, 500, 500, 0, 0, 21, 0, 0, 105, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 600, 0, 1, NULL, 1, 0, 0, '', 1),
    (1003, CURRENT_DATE, 'FB', 2, 0, 1, 'CONSUMIDOR FINAL', 0,
     16, '$', 1, 500, 500, 0, 0, 10.5, 0, 0, 52.5, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 552.5, 0, 1, NULL, 1, 0, 0, '', 1);

INSERT INTO Cbtes_Items VALUES
    (1001, 1, 'P001', 'SERVICIO DE MANTENIMIENTO', 2, 16, 1210, 210),
    (1002, 1, 'P002', 'INSUMOS VARIOS', 1, 16, 605, 105),
    (1003, 1, 'P003', 'LIBRO TECNICO', 1, 16, 552.5, 52.5);

INSERT INTO Cbtes_Reten VALUES (1001, 1, 1000, 3, 30);

INSERT INTO Clientes_CtaCte VALUES (1001, 2, CURRENT_DATE, 16, 'FACTURA A PEND.', 1240, 1240);

INSERT INTO Cajas_Mov VALUES
    (1002, CURRENT_DATE, 16, 600),
    (1003, CURRENT_DATE, 16, 552.5);
