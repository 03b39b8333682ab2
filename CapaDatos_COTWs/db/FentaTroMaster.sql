-- Master database of FentaTro (009), PostgreSQL dialect for the SQL Server stand-in
-- (stubs/SqlServer): the companies, of which FentaTro reads the one its first argument names.
CREATE TABLE dbo.Empresas (
    Id_Empresa integer PRIMARY KEY, Cuit varchar(11), Razon_Social varchar(60),
    Direccion varchar(60), Cp varchar(10));
INSERT INTO dbo.Empresas VALUES
    (1, '30712345671', 'FERRETERIA INDUSTRIAL DEMO SA', 'AV. RIVADAVIA 1234', '1406');
