/*
 * Reads delivery notes from the Cbtes table and writes back their state changes: notes in the
 * pending state are loaded into entity objects, then each one is switched to the in-process state
 * before the list is returned. Other methods mark a note approved with its authorization number or
 * cancelled with a reason, and build the 02 header line through a database function. Every method
 * opens its own SqlConnection from Conexion.strConexion and closes it in finally. Every method
 * rethrows failures as a plain Exception whose message names the library, class and method.
 */
using CapaEntidades_COTWs;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System;

namespace CapaDatos_COTWs
{
    /// <summary>
    /// Data access for delivery notes: it fetches pending notes and moves each note through its
    /// states.
    /// </summary>
    public class Cbtes
    {
        /// <summary>
        /// Returns notes whose state equals the COT_Estado_PendAprob parameter and whose type
        /// commits delivery notes, ordered by Id_Trans. Each row returned is also switched to the
        /// in-process state.
        /// </summary>
        public List<CapaEntidades_COTWs.Cbtes> TraerTodosRemitosPendientesAprobacion()
        {
            List<CapaEntidades_COTWs.Cbtes> ListaCbtes = new List<CapaEntidades_COTWs.Cbtes>();
            xParametros parametros = new xParametros();
            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            // This runs before the try, so a failure reading the parameter reaches the caller
            // without the wrapped message. The value comes back as text and is sent as a string
            // parameter at the WHERE clause.
            string IdEstadoPendiente_AprobAFIP = parametros.CF_xParam("COT_Estado_PendAprob");

            string Cadena = "";
            Cadena += "SELECT ";
            Cadena += "CB.Id_Trans, ";
            // Converting to DATE drops the time of day, so Fecha is always read back at midnight.
            Cadena += "CONVERT(DATE, CB.Fecha) AS Fecha, ";
            Cadena += "CB.Id_Sucursal AS Id_Sucursal, ";
            Cadena += "ES.Sucursal_Nro AS Sucursal_Nro, ";
            Cadena += "dbo.CF_Descrip_Cbte(CB.Id_Trans) AS Cbte_Descrip, ";
            Cadena += "CT.Id_Unid_Negocio AS UN, ";
            Cadena += "CL.Id_Cliente AS Cliente, ";
            Cadena += "CL.Razon_Social AS Destinatario, ";
            Cadena += "CB.Dir_Entrega AS Direccion_Entrega, ";
            Cadena += "CE.Descripcion AS Estado, ";
            Cadena += "CB.Persona_Recibe AS Persona_que_Recibe, ";
            Cadena += "CB.Id_Centro_Costo AS Centro_Costo, ";
            Cadena += "CC.Descripcion AS Descripcion_Centro_Costo, ";
            Cadena += "CB.Id_Tipo_Cbte AS Tipo_Cbte, ";
            Cadena += "CB.Nro_Auto_Trib AS Nro_Auto_Trib, ";
            // Observacion is cut to 20 characters here, so the entity never holds the full text.
            Cadena += "CONVERT(VARCHAR(20), CB.Observacion) AS Observacion, ";
            // A null note number comes back as 0, which the file name later pads to 000000.
            Cadena += "ISNULL(CB.Comprobante_Nro, 0) AS Comprobante_Nro ";
            Cadena += "FROM ";
            Cadena += "Cbtes CB, ";
            Cadena += "Cbtes_Tipos CT, ";
            Cadena += "Cbtes_Estados CE, ";
            Cadena += "Clientes CL, ";
            Cadena += "Centro_Costos CC, ";
            Cadena += "Empresas_Suc ES ";
            // The ISNULL defaults turn these into inner joins that drop any note whose type,
            // state, client, cost centre or branch has no matching row, unless the default value
            // exists in the joined table.
            Cadena += "WHERE ISNULL(CB.Id_Tipo_Cbte, '') = CT.Id_Tipo_Cbte ";
            Cadena += "AND ISNULL(CB.Id_Estado_Cbte, 0) = CE.Id_Estado_Cbte ";
            Cadena += "AND ISNULL(CB.Id_Cliente, 0) = CL.Id_Cliente ";
            Cadena += "AND ISNULL(CB.Id_Centro_Costo, '') = CC.Id_Centro_Costo ";
            Cadena += "AND ISNULL(CB.Id_Sucursal, 0) = ES.Id_Sucursal ";
            // Only note types whose Compromete_Remitos is 1 are kept.
            Cadena += "AND CT.Compromete_Remitos IN (1) ";
            // The pending state comes from the parameter read in C#, not from a literal state
            // number.
            Cadena += "AND CB.Id_Estado_Cbte = @Id_Estado_Cbte ";
            Cadena += "ORDER BY CB.Id_Trans";
            
            try
            {
                MiConexion.Open();
                using (SqlCommand MiComando = new SqlCommand(Cadena, MiConexion))
                {
                    MiComando.Parameters.AddWithValue("@Id_Estado_Cbte", IdEstadoPendiente_AprobAFIP);
                    using (SqlDataReader MiLector = MiComando.ExecuteReader())
                    {
                        while (MiLector.Read())
                        {
                            CapaEntidades_COTWs.Cbtes objCbtes = new CapaEntidades_COTWs.Cbtes();
                            // Convert.ToInt32 throws on a DBNull value, for example a null
                            // Sucursal_Nro, and that ends up as the general exception. The
                            // ToString reads below turn DBNull into an empty string instead.
                            objCbtes.Id_Trans = Convert.ToInt32(MiLector["Id_Trans"]);
                            objCbtes.Fecha = Convert.ToDateTime(MiLector["Fecha"]);
                            objCbtes.Cbte_Descrip = MiLector["Cbte_Descrip"].ToString();
                            objCbtes.Id_Cliente = Convert.ToInt32(MiLector["Cliente"]);
                            objCbtes.Destinatario = MiLector["Destinatario"].ToString();
                            objCbtes.Direccion_Entrega = MiLector["Direccion_Entrega"].ToString();
                            objCbtes.Persona_Recibe = MiLector["Persona_que_Recibe"].ToString();
                            objCbtes.Nro_Auto_Trib = MiLector["Nro_Auto_Trib"].ToString();
                            objCbtes.Observacion = MiLector["Observacion"].ToString();
                            objCbtes.Id_Sucursal = Convert.ToInt32(MiLector["Id_Sucursal"]); 
                            objCbtes.Sucursal_Nro = Convert.ToInt32(MiLector["Sucursal_Nro"]); 
                            objCbtes.Comprobante_Nro = Convert.ToInt32(MiLector["Comprobante_Nro"]); 
                            //Añado el registro a la lista
                            ListaCbtes.Add(objCbtes);
                        }
                    }
                    //Actualizo cada registro que devolvió la consulta para pasarlo de Pendiente a En Proceso.
                    foreach (CapaEntidades_COTWs.Cbtes objCbtesLeido in ListaCbtes)
                    {
                        // These updates start only after the reader is disposed and every row is
                        // listed, and each opens a separate connection. If one update fails, the
                        // notes before it stay in process, the exception propagates and no list is
                        // returned.
                        ActualizarRemitoAEnProceso(objCbtesLeido);
                    }
                    
                }
            }
            catch (SqlException exSql)
            {
                // Only the message of the original exception is kept, so its type and stack trace
                // are lost. An exception thrown here is not caught by the general catch below, so
                // SQL errors are wrapped once.
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: TraerTodosRemitosPendientesAprobacion(). DETALLE:" + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: TraerTodosRemitosPendientesAprobacion(). DETALLE:" + ex.Message);
            }
            finally
            {
                // A connection whose Open failed is not open, so nothing is closed in that case.
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }
            // An empty list means no pending notes matched, and no update was run.
            return ListaCbtes;
        }

        /// <summary>
        /// Sets the note to the state named by the COT_Estado_EnProc parameter, which the database
        /// function resolves inside the statement itself.
        /// </summary>
        public void ActualizarRemitoAEnProceso(CapaEntidades_COTWs.Cbtes pObjEntidadesCbtes)
        {            
            string Cadena = "";
            Cadena += "UPDATE Cbtes ";
            Cadena += "SET ";
            // The in-process state is read from the parameter inside the UPDATE itself, so no
            // separate query is needed.
            Cadena += "Id_Estado_Cbte = dbo.CF_xParam('COT_Estado_EnProc') ";
            Cadena += "WHERE ";
            Cadena += "Id_Trans =  @Id_Trans";
            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(Cadena, MiConexion);
            // Id_Trans is sent as its decimal text, for example 1234 as "1234", not as an integer
            // parameter.
            MiComando.Parameters.AddWithValue("@Id_Trans", pObjEntidadesCbtes.Id_Trans.ToString());

            try
            {
                MiConexion.Open();
                // The affected-row count is not checked, so an Id_Trans with no matching note
                // changes nothing and raises no error.
                MiComando.ExecuteNonQuery();                
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: ActulizarRemitoAEnProceso(). DETALLE:" + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: ActulizarRemitoAEnProceso(). DETALLE:" + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }
        }

        /// <summary>
        /// Marks the note with state 1 and stores the authorization number received in
        /// Nro_Auto_Trib.
        /// </summary>
        public void ActualizarRemitoAprobado(CapaEntidades_COTWs.Cbtes pObjEntidadesCbtes)
        {
            string Cadena = "";
            Cadena += "UPDATE Cbtes ";
            Cadena += "SET ";
            // The approved state is the fixed value 1 here, not a value read from the parameters.
            Cadena += "Id_Estado_Cbte = 1, ";
            Cadena += "Nro_Auto_Trib = @COT ";
            Cadena += "WHERE ";
            Cadena += "Id_Trans =  @Id_Trans";
            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(Cadena, MiConexion);
            MiComando.Parameters.AddWithValue("@Id_Trans", pObjEntidadesCbtes.Id_Trans.ToString());
            // If Nro_Auto_Trib is null, this parameter gets no value and the UPDATE fails with a
            // SqlException, which the first catch rewraps.
            MiComando.Parameters.AddWithValue("@COT", pObjEntidadesCbtes.Nro_Auto_Trib);

            try
            {
                MiConexion.Open();
                // As with the in-process update, a missing Id_Trans updates zero rows without any
                // error.
                MiComando.ExecuteNonQuery();
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: ActulizarRemitoAprobado(). DETALLE:" + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: ActulizarRemitoAprobado(). DETALLE:" + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }
        }
        /// <summary>
        /// Marks the note with state 3 and overwrites Observacion with the cancellation reason.
        /// </summary>
        public void ActualizarRemitoAnulado(CapaEntidades_COTWs.Cbtes pObjEntidadesCbtes)
        {
            string Cadena = "";
            Cadena += "UPDATE Cbtes ";
            Cadena += "SET ";
            // The cancelled state is the fixed value 3.
            Cadena += "Id_Estado_Cbte = 3, ";
            // The full reason string is stored. Only the read query cuts Observacion to 20
            // characters, so a reason read back later appears shortened.
            Cadena += "Observacion = @MotivoAnulacion ";
            Cadena += "WHERE ";
            Cadena += "Id_Trans =  @Id_Trans";
            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(Cadena, MiConexion);
            MiComando.Parameters.AddWithValue("@Id_Trans", pObjEntidadesCbtes.Id_Trans.ToString());
            // A null Observacion leaves the parameter without a value, and the UPDATE fails the
            // same way as a null authorization number.
            MiComando.Parameters.AddWithValue("@MotivoAnulacion", pObjEntidadesCbtes.Observacion);

            try
            {
                MiConexion.Open();
                MiComando.ExecuteNonQuery();
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: ActulizarRemitoAnulado(). DETALLE:" + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: ActulizarRemitoAnulado(). DETALLE:" + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }
        }

        /// <summary>
        /// Asks the database function for the complete 02 header line. Null company fields are sent
        /// as empty strings, because AddWithValue with a null value leaves the parameter without a
        /// value and the command fails.
        /// </summary>
        public string GenerarEncabezadoRemitoElect(int pId_Trans, string pEmpresa_Cuit_Origen, string Empresa_Razon_Social_Origen, string Empresa_Direccion_Origen, string Empresa_Cp_Origen)
        {
            string encabezado = "";

            string sql = "";
            // The whole header is built by the database function and returned as one scalar
            // column.
            sql += "SELECT dbo.CF_CotRemAut_TX(@Id_Trans, @Cuit, @Razon_Social, @Direccion, @Cp) AS Encabezado";

            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(sql, MiConexion);
            // Unlike the UPDATE methods, Id_Trans is passed here as an int.
            MiComando.Parameters.AddWithValue("@Id_Trans", pId_Trans);
            MiComando.Parameters.AddWithValue("@Cuit", pEmpresa_Cuit_Origen ?? "");
            MiComando.Parameters.AddWithValue("@Razon_Social", Empresa_Razon_Social_Origen ?? "");
            MiComando.Parameters.AddWithValue("@Direccion", Empresa_Direccion_Origen ?? "");
            MiComando.Parameters.AddWithValue("@Cp", Empresa_Cp_Origen ?? "");

            try
            {
                MiConexion.Open();
                SqlDataReader dr = MiComando.ExecuteReader();
                // With no row, or with a null result, an empty string is returned and written as a
                // blank line in the file.
                dr.Read();
                if (dr.HasRows)
                {
                    // Whatever the function returns is passed on unchanged; no length or format
                    // check is made on this side.
                    encabezado = dr["Encabezado"].ToString();
                }
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: GenerarEncabezadoRemitoElect(). DETALLE:" + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes. METODO: GenerarEncabezadoRemitoElect(). DETALLE:" + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }
            return encabezado;
        }
    }
}
