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

-- The certificate configuration the SelleRel service (014) signs its ticket requests with: CUIT,
-- web service ('C' delivery notes), approval type ('P' production, 'H' homologation) and the
-- certificate as PKCS#12 with its password. The certificate is the test one of
-- tests/Logica_CWA.Tests/data/CertificadoPrueba.pfx.base64 (base64 of the .pfx, made with openssl: self-signed RSA 2048,
-- subject serialNumber "CUIT 30712345671", valid ten years from 2026-12-13).
CREATE TABLE dbo.Configuracion_Certificado (
    Cuit bigint PRIMARY KEY, WebService char(1), TipoAprobacion char(1), Certificado bytea,
    Password_Certificado varchar(50));
INSERT INTO dbo.Configuracion_Certificado VALUES (30712345671, 'C', 'H', decode('
MIIKUAIBAzCCChYGCSqGSIb3DQEHAaCCCgcEggoDMIIJ/zCCBI8GCSqGSIb3DQEHBqCCBIAwggR8AgEAMIIEdQYJKoZIhvcN
AQcBMBwGCiqGSIb3DQEMAQMwDgQIa+W2R6NU884CAggAgIIESIX7N/HWHgQjb6ik5bN3aha461c4QmFgRqjYR73d0Dv1TyZB
6lNhH/XFGp/i7NCBjfeJ9CYrW7MhrY9q+TyCOsx3m1H4NfHLGnAvIAVNOJ2Og9K+3jO+RWUB0SAIPPkSkJ6Io9gLKiWkQkp6
a1at3hGOb66RdFJWIfeWQ54j7VnLLhwaBvvMNCVSDrTdp0FMbCrnpXqyW0RgkcbdLOTiny6PD9TIjjogYDXtaaJkoTXNNX2k
ODiXoGBBk/hx0AzlJKtwGbQj8gXpTDuYs89BnM6rA7zyVIZY1vsCM8P1KRQ63xvQmmPKID2GVOmTCOj7qiHDsgfLnAY7c/dN
8h86J4fkWEq8hHcHJL5fSZrgqT3Gg6WNizSRWT2/R0LJ9g7J3/z6jDjPfRwN4rbK15AL+dNgf6LeEPcVixKe94QoXBnBLNEC
oJXAFmX+w8K5zWCdDFF36uu8u74hjJoD7LCh/msSRCqGub7aTDkPj41DgSNwG6mCA1JQtEUHy1pzl1ilMI33Lxifcbm1YVGr
BrJJ3dlV3YdiVlon1UOUD/rnRniOfdq+9kE8WKmDgSTQXR8b6TzoMnjVLEQyo7KY797Knib+SwnNUYApe+l4OKXZBl2Oiq5x
vMxYiU+OxjuOl0rWyWbBcIDmj4z8zO6BsAM7MrDx1cronoYKJQ1sg6Ka57o8Jcrnr91YtDgTEADrwEqBZVr0Q8mTgBGbir8o
03Jkr0Bbi7CdobQ0vijdb21OZI0bJd1+6B87ror1PgAJjaV/Bw1VvtS5o3BsuDScmPEVsKwm0LehJer8OoBeaM6t91XprYda
s0DIjYN/buREWXO1y7vgOzHjfWyAe9FnL6rTpSMXl+1lrekHh/XtgSeA2ZLbhmNoaj0OsG1M/piB43PioLDBTTIknjBZfQ+Z
xzZSqBnfbheTjZprpYNU5DWFvf5Hmpbs2s/3pJOHkJG17ntsD1Trr7tGGZjQsSiYadvxiWoRrJ0xkuKjFoE2Rr2/5sxRDdh7
45yafgfhxxUyScolxNHoiCJ0E0b1YpxVaxlgyqT4EEmT7rRzO6yAZVQGdI11rnLMoFvUhB8ZFHTv692ufKfxtC7gDhjmqZ0h
eQ7uUFAuy2RvREzVn2WZLel4GTYAuFPy9d6U1xrwMg3vNG6jK1oPOQesvByv1SzRebAGI695bTL3mIBJGP2APbGc9Cxm51Fa
MbGoVbEIgr/5nvU8fwe1ikN9tdDruYMdCDRMpBCBZFUgfYSKIwxEwN/Goe5jUrs54Ia4Hw0zkLVkFgui9v37QMvd/oxHyVL8
2f+FxEEchw7y1JqhIP+pgdrKt8Lk3LY4RVq6QfnUeNp6Chi4nadYS5dZh+FLmcpsZlHU8JmjpkFs7azu6xV4GZ5zVjy7y6CX
CkkzKqMivnnZ197IGR618mb0pAfOSqeSMMLbhs3v5zOb2vFZp7ikuBjRDQikk03Gf9rwf+AwggVoBgkqhkiG9w0BBwGgggVZ
BIIFVTCCBVEwggVNBgsqhkiG9w0BDAoBAqCCBOYwggTiMBwGCiqGSIb3DQEMAQMwDgQISX/VEnLQoi0CAggABIIEwKvajKPj
twJmJrPNggQ5ft0l0ZU2uZlTq8xd/d5vjBxgUVpsUCHHaVoVdgOnZNxIyyeA/bXLwFCyb5MmgP0dSm94bGjTU8UTPOl6EFRp
kNRCJL1xHY+eug2xdU6Sb9WXp3y0ftMXadCacuLmkERwrWW438GQFnlZeJl1zeRlmx+Daoo6UHzNpuxh8OqfuSXA/0cBnJzY
pHnErWNQxNeXh/2zmpPncQULNNu5XFGhxHy7uvg2CcD7oxSQ6hryJkDRnR/S0iSIDPXCJXa3exFoIVrZ2skR03kAXliu8Ff7
proC5YDZvSWQoHhVY7B2JOSKdo9D/6qvZl9M+xDb5MsSurML4hqLAl1/wtw/kdMFtEai9FZ/EU6v+6tzps3ewTK26ePmagZQ
ek1OggVfAs5lFgFNOB3FxsviXXDuGQ5Q+IeOC9PgGi4qMGrOYvqN4/sRdFVYMUB0M1dMV4q2LnPVsahnb/4pxnVzPggwMVPB
FxvcZrNVhMjuTW8h6cewUTnJCAHv2HPskUM6RUV4wDULkTyNKm6yDb5O/QKsPxLMUJbSMH1McBm/jAUgI8LB5aLoBpW7hx8n
tjtBccBpmSzzsynpU5OWWMgD7gbjOh3t+bDZcayEcJrM3V6WFm2oSqh4CTmYPrEHmQIxhuEZHl5sL1WuvWAxfifM2z2V+AdS
GdIH7qDcPkU1cHBc35dmOOr/vyWJxVAWQYGGV3miSckMdNO0hkuoA6JoTLrdIFdCuT02jW353vOcomICCDCZVhwtP14XJCiE
KvRzwopXEH9WT0T/vqLWhFkwaoVbviPW4YMPI2Cv7AwSyG7CooCn7s9Ng410Fs+cyESCyreLARFkKkfDAWza8XAWLJB2BGgP
a24Hhlg/JM45pCj4VjVbFUXvU7/kgC52qayltyftD65E6yAZ3Up/yP26RYrSFZHo7hoej5mbUvij6eGw1HgK6jxWtfUM6c7t
HbImLCmhjQgQyMXQkaqoaZCrZCuBEmOOURH0TeNY76+FExQMobXeDxgUM2ZtQ9ELnQadrmOVB+oSSC1+Ruz/3ylRGjPWCbw2
07qYHtKt/cY7vX8fATWa25KmgBmN7oz4lufmbnmQ4UJ953I+IPTmqW92VyNgkw+U9LU3iqyViAZ8Fxd8O6u//jGaGp0ps69E
ERd2nlnQWNIwoMETUUPjRFE/phb62TtmRwMCkJv4ldYZ7s17ddQ7w6hvG+3NI+b4/J2Y8u4NSuS+vdWwGwiNXxhyZeFDlClT
PQPetQ66qb1KnVGhx2U64a0MmbhLiplbO/XiVMPUWg0KPDZIxwly/LOPTtzPYqoufK6aAadn9whUiDhuuDTMwDWmpqpq29um
RdcxVml3t/u4rpYaitjsPFGp2NzS6bfdPFHmvjn4gNTWIy5jTiUltKcrUHr9TQvZf2+qdoIbkjll4g4AYXVdeRTv4CWMMkfC
bqOGxffWPLdsgC0xtYoiksIAU2Si7wdUZI5+HRWaLmSCsss9AnVRk2P2e4Y8+hHqoccYgxacKOzO1a08ATbHhlzs0kz6GQES
7AlwS4GeS+fFEn9wvBq0pryt5UE0kvE5tG493GhYlT0z8fXJfUh2sDkJXba1sj3tCyvCKiLBzEhmqyYxVDAjBgkqhkiG9w0B
CRUxFgQU57b1+xBe24w7HBZ/ct7ld+UL/KowLQYJKoZIhvcNAQkUMSAeHgBTAGUAbABsAGUAUgBlAGwAIABwAHIAdQBlAGIA
YTAxMCEwCQYFKw4DAhoFAAQUHp9aPstR3vABPASHB2uMYjNo3KsECD8eya/zkILNAgIIAA==
', 'base64'), 'prueba');
