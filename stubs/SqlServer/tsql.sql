-- Stands in for SQL Server built-ins: the T-SQL functions, operators and implicit conversions the
-- programs' statements rely on, loaded by start.sh into each database before its schema file.
CREATE SCHEMA IF NOT EXISTS dbo;

-- GETDATE(): the server's local date and time.
CREATE FUNCTION public.getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT LOCALTIMESTAMP(3)';

-- datetime + n / datetime - n add or take whole (or fractional) days.
CREATE FUNCTION public.tsql_add_days(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE
    AS 'SELECT $1 + $2 * INTERVAL ''1 day''';
CREATE FUNCTION public.tsql_sub_days(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE
    AS 'SELECT $1 - $2 * INTERVAL ''1 day''';
CREATE OPERATOR public.+ (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = public.tsql_add_days);
CREATE OPERATOR public.- (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = public.tsql_sub_days);

-- 'a' + 'b' joins strings.
CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = pg_catalog.textcat);

-- A string stored into a number column is converted, as SQL Server does on assignment
-- (SET Id_Estado_Cbte = dbo.CF_xParam(...)).
CREATE CAST (varchar AS integer) WITH INOUT AS ASSIGNMENT;
CREATE CAST (text AS integer) WITH INOUT AS ASSIGNMENT;
