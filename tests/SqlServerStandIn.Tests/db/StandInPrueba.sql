-- Test data of the SQL Server stand-in's tests (PostgreSQL dialect): the few tables, rows and the
-- parameter function that the programs' data classes touch in tests/SqlServerStandIn.Tests.
CREATE TABLE dbo.xParametros (
    SetDatos integer, IdParametro varchar(50), Valor_Integer integer,
    Valor_Memo text, Valor_Date timestamp, Valor_Time timestamp);
INSERT INTO dbo.xParametros VALUES
    (1, 'Estado_Proc_RECE', 17, NULL, NULL, NULL),
    (1, 'RECE_GENERAR_PDF', NULL, NULL, NULL, NULL),
    (1, 'RECE_CARP_PDF', NULL, NULL, NULL, NULL),
    (1, 'RECE_EXP_D', NULL, NULL, '2099-01-02', NULL),
    (1, 'RECE_TOKEN', NULL, 'TOKEN-1', NULL, NULL),
    (1, 'RECE_SIGN', NULL, 'SIGN-1', NULL, NULL),
    (1, 'RECE_Estado_Informa', 18, NULL, NULL, NULL);

CREATE FUNCTION dbo.CF_xParam(p_id varchar) RETURNS varchar LANGUAGE sql STABLE AS $$
    SELECT COALESCE(CAST(Valor_Integer AS varchar), Valor_Memo)
    FROM dbo.xParametros WHERE SetDatos = 1 AND IdParametro = p_id
$$;

CREATE TABLE dbo.Cbtes_Tipos (
    Id_Tipo_Cbte varchar(10) PRIMARY KEY, Descrip_Corta varchar(20), Letra char(1),
    Flag_Cbte_Elect integer, Id_Tributario varchar(5));
INSERT INTO dbo.Cbtes_Tipos VALUES ('FA', 'FACTURA', 'A', 1, '1'), ('REM', 'REMITO', 'R', 0, '91');

CREATE TABLE dbo.Cbtes (
    Id_Trans integer PRIMARY KEY, Fecha timestamp, Id_Tipo_Cbte varchar(10), Id_Sucursal integer,
    Comprobante_Nro integer, Destinatario varchar(60), Cuit bigint, Nro_Auto_Trib varchar(20),
    Observacion text, Id_Estado_Cbte integer);
INSERT INTO dbo.Cbtes VALUES
    (1,  LOCALTIMESTAMP - INTERVAL '2 days',  'FA',  1, 7,   'ANULADO RECIENTE', 30500010912, NULL, 'RECHAZADO', 3),
    (2,  LOCALTIMESTAMP - INTERVAL '30 days', 'FA',  1, 8,   'ANULADO VIEJO',    30500010912, NULL, 'RECHAZADO', 3),
    (3,  LOCALTIMESTAMP - INTERVAL '1 day',   'FA',  1, 9,   'APROBADO',         30500010912, '123', NULL, 1),
    (4,  LOCALTIMESTAMP - INTERVAL '1 day',   'REM', 1, 10,  'REMITO ANULADO',   30500010912, NULL, NULL, 3),
    (10, NULL, 'FA', NULL, NULL, NULL, NULL, NULL, NULL, NULL),
    (30, LOCALTIMESTAMP, 'FA',  1, 12,  'INFORMAR', NULL, NULL, NULL, 16),
    (40, LOCALTIMESTAMP, 'FA',  3, 123, 'CTA CTE', NULL, NULL, NULL, 1),
    (41, LOCALTIMESTAMP, 'FA',  3, 124, 'CTA CTE', NULL, NULL, NULL, 1);

CREATE TABLE dbo.Clientes_CtaCte (Id_Trans integer, Descripcion varchar(60), Importe numeric(13,2));
INSERT INTO dbo.Clientes_CtaCte VALUES (40, 'PENDIENTE', 100), (41, 'PENDIENTE', 200);

CREATE TABLE dbo.Cbtes_Procesos (
    Id_Proceso serial PRIMARY KEY, Id_Trans integer NOT NULL REFERENCES dbo.Cbtes (Id_Trans),
    Fecha timestamp, Tipo char(1), Estado char(1));
