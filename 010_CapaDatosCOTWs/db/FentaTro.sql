-- Main database of FentaTro (009) and its layers (010-012), PostgreSQL dialect for the SQL Server
-- stand-in (stubs/SqlServer): parameters, delivery notes and their items, print orders, the
-- access-ticket table (written by the SelleRel service, 014) with its certificate configuration,
-- and the scalar functions the data layer calls.

-- Parameters read through dbo.CF_xParam.
CREATE TABLE dbo.xParametros (
    SetDatos integer, IdParametro varchar(50), Valor_Integer integer,
    Valor_Memo text, Valor_Date timestamp, Valor_Time timestamp);
INSERT INTO dbo.xParametros (SetDatos, IdParametro, Valor_Integer, Valor_Memo) VALUES
    (1, 'COT_Impr_Remito', 1, NULL),
    (1, 'COT_WS_ServidorPOST', NULL, 'http://127.0.0.1:8090/TransporteBienes/SeguridadCliente/presentarRemitos.do'),
    (1, 'COT_Tipo_Validacion', NULL, 'ARBA'),
    (1, 'COT_ARBA_User', NULL, '30712345671'),
    (1, 'COT_ARBA_Password', NULL, 'clave'),
    (1, 'COT_Estado_PendAprob', 20, NULL),
    (1, 'COT_Estado_EnProc', 21, NULL),
    (1, 'REMITO_UBICA_PDF', NULL, '/tmp/fentatro-run/remitos'),
    (1, 'COT_Nro_Planta', NULL, '001'),
    (1, 'COT_Nro_Puerta', NULL, '01');

CREATE FUNCTION dbo.CF_xParam(p_id varchar) RETURNS varchar LANGUAGE sql STABLE AS $$
    SELECT COALESCE(CAST(Valor_Integer AS varchar), Valor_Memo)
    FROM dbo.xParametros WHERE SetDatos = 1 AND IdParametro = p_id
$$;

CREATE TABLE dbo.Cbtes_Tipos (
    Id_Tipo_Cbte varchar(10) PRIMARY KEY, Descrip_Corta varchar(20), Letra char(1),
    Id_Tributario varchar(5), Id_Unid_Negocio integer, Compromete_Remitos integer);
INSERT INTO dbo.Cbtes_Tipos VALUES
    ('REM', 'REMITO', 'R', '91', 1, 1),
    ('FA', 'FACTURA', 'A', '1', 1, 0);

CREATE TABLE dbo.Cbtes_Estados (Id_Estado_Cbte integer PRIMARY KEY, Descripcion varchar(40));
INSERT INTO dbo.Cbtes_Estados VALUES
    (1, 'APROBADO'), (3, 'ANULADO'), (20, 'PENDIENTE APROB. COT'), (21, 'EN PROCESO COT');

CREATE TABLE dbo.Clientes (
    Id_Cliente integer PRIMARY KEY, Razon_Social varchar(60), Cuit bigint, Domicilio varchar(60));
INSERT INTO dbo.Clientes VALUES
    (1, 'DISTRIBUIDORA DEL SUR SA', 30500010912, 'AV. SIEMPRE VIVA 742'),
    (2, 'JUAN PEREZ', 20123456786, 'CALLE 12 NRO 345');

CREATE TABLE dbo.Centro_Costos (Id_Centro_Costo varchar(10) PRIMARY KEY, Descripcion varchar(40));
INSERT INTO dbo.Centro_Costos VALUES ('', 'SIN CENTRO DE COSTO'), ('VTA', 'VENTAS');

CREATE TABLE dbo.Empresas_Suc (Id_Sucursal integer PRIMARY KEY, Sucursal_Nro integer);
INSERT INTO dbo.Empresas_Suc VALUES (1, 1), (2, 5);

CREATE TABLE dbo.Cbtes (
    Id_Trans integer PRIMARY KEY, Fecha timestamp, Id_Tipo_Cbte varchar(10), Id_Sucursal integer,
    Comprobante_Nro integer, Id_Cliente integer, Dir_Entrega varchar(60), Persona_Recibe varchar(60),
    Id_Centro_Costo varchar(10), Nro_Auto_Trib varchar(30), Observacion text, Id_Estado_Cbte integer);
INSERT INTO dbo.Cbtes VALUES
    -- a note the service approves (two items)
    (101, LOCALTIMESTAMP(0), 'REM', 1, 12, 1, 'RUTA 8 KM 50, PILAR', 'MARIA GOMEZ', 'VTA', NULL, NULL, 20),
    -- a note the service rejects (its item has no quantity)
    (102, LOCALTIMESTAMP(0), 'REM', 2, 13, 2, 'CALLE 12 NRO 345', 'JUAN PEREZ', NULL, NULL, NULL, 20),
    -- an invoice in the same state: not a delivery note, never picked up
    (103, LOCALTIMESTAMP(0), 'FA', 1, 7, 1, NULL, NULL, NULL, NULL, NULL, 20);

CREATE TABLE dbo.Cbtes_Items (
    Id_Trans integer REFERENCES dbo.Cbtes (Id_Trans), Item integer, Id_Producto varchar(20),
    Descripcion_Producto varchar(60), Cantidad numeric(13,2), Unidad varchar(5),
    PRIMARY KEY (Id_Trans, Item));
INSERT INTO dbo.Cbtes_Items VALUES
    (101, 1, 'P-100', 'CAJA DE TORNILLOS 1/4', 10, 'UN'),
    (101, 2, 'P-200', 'ROLLO DE ALAMBRE 50M', 2.5, 'KG'),
    (102, 1, 'P-300', 'BOLSA DE CEMENTO', 0, 'UN');

CREATE TABLE dbo.Cbtes_Procesos (
    Id_Proceso serial PRIMARY KEY, Id_Trans integer NOT NULL REFERENCES dbo.Cbtes (Id_Trans),
    Fecha timestamp, Tipo char(1), Estado char(1));

-- The note's description: "<type> <letter> <branch 4>-<number 8>".
CREATE FUNCTION dbo.CF_Descrip_Cbte(p_id_trans integer) RETURNS varchar LANGUAGE sql STABLE AS $$
    SELECT t.Descrip_Corta || ' ' || t.Letra || ' '
        || lpad(COALESCE(s.Sucursal_Nro, 0)::text, 4, '0') || '-' || lpad(COALESCE(c.Comprobante_Nro, 0)::text, 8, '0')
    FROM dbo.Cbtes c JOIN dbo.Cbtes_Tipos t ON t.Id_Tipo_Cbte = c.Id_Tipo_Cbte
        LEFT JOIN dbo.Empresas_Suc s ON s.Id_Sucursal = c.Id_Sucursal
    WHERE c.Id_Trans = p_id_trans
$$;

-- A text field of the COT file: no separators or line breaks inside.
CREATE FUNCTION dbo.cot_campo(p text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT trim(translate(COALESCE(p, ''), E'|\r\n', '   '))
$$;

-- Record 02 of the COT file, the note's header:
-- 02|date yyyyMMdd|unique number (fiscal type, letter, branch 4, number 8)|issuer CUIT|issuer name
--   |issuer address|issuer post code|recipient CUIT|recipient name|delivery address|person receiving
CREATE FUNCTION dbo.CF_CotRemAut_TX(p_id_trans integer, p_cuit varchar, p_razon_social varchar,
        p_direccion varchar, p_cp varchar) RETURNS varchar LANGUAGE sql STABLE AS $$
    SELECT '02|' || to_char(c.Fecha, 'YYYYMMDD')
        || '|' || t.Id_Tributario || t.Letra || lpad(COALESCE(s.Sucursal_Nro, 0)::text, 4, '0') || lpad(COALESCE(c.Comprobante_Nro, 0)::text, 8, '0')
        || '|' || dbo.cot_campo(p_cuit) || '|' || dbo.cot_campo(p_razon_social)
        || '|' || dbo.cot_campo(p_direccion) || '|' || dbo.cot_campo(p_cp)
        || '|' || COALESCE(cl.Cuit::text, '') || '|' || dbo.cot_campo(cl.Razon_Social)
        || '|' || dbo.cot_campo(COALESCE(c.Dir_Entrega, cl.Domicilio)) || '|' || dbo.cot_campo(c.Persona_Recibe)
    FROM dbo.Cbtes c JOIN dbo.Cbtes_Tipos t ON t.Id_Tipo_Cbte = c.Id_Tipo_Cbte
        LEFT JOIN dbo.Empresas_Suc s ON s.Id_Sucursal = c.Id_Sucursal
        LEFT JOIN dbo.Clientes cl ON cl.Id_Cliente = c.Id_Cliente
    WHERE c.Id_Trans = p_id_trans
$$;

-- Record 03 of the COT file, one item: 03|item|product code|description|unit|quantity (2 decimals)
CREATE FUNCTION dbo.CF_CotRemAut_Prod_TX(p_id_trans integer, p_item integer) RETURNS varchar
        LANGUAGE sql STABLE AS $$
    SELECT '03|' || i.Item || '|' || dbo.cot_campo(i.Id_Producto) || '|' || dbo.cot_campo(i.Descripcion_Producto)
        || '|' || dbo.cot_campo(i.Unidad) || '|' || to_char(COALESCE(i.Cantidad, 0), 'FM9999999990.00')
    FROM dbo.Cbtes_Items i WHERE i.Id_Trans = p_id_trans AND i.Item = p_item
$$;

-- Access tickets to the AGIP web service, written by the SelleRel service (014); FentaTro reads
-- the active one (Id_Ticket_Respuesta <> 0) when COT_Tipo_Validacion is AGIP.
CREATE TABLE dbo.AR_AGIP_WS_Tickets_Acceso (
    Id_Ticket_Peticion bigint PRIMARY KEY, Id_Ticket_Respuesta bigint NOT NULL DEFAULT 0,
    Fecha_Generacion timestamp, Fecha_Expiracion timestamp, Sign text, Token text,
    TipoAprobacion char(1), Cuit bigint, PC_Peticion varchar(50), UsuWin_Peticion varchar(50));
