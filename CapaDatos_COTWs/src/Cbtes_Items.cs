/*
 * Reads the item lines of one transaction and turns a single item into a text record. TraerItems
 * returns Item, Id_Producto, Descripcion_Producto and Cantidad for an Id_Trans, sorted by Item.
 * GenerarItemRemitoElect calls the scalar function dbo.CF_CotRemAut_Prod_TX for one transaction
 * and item pair and returns its text. ArchivoCOT calls TraerItems once and then
 * GenerarItemRemitoElect once per item, and each call opens its own connection.
 */
using CapaEntidades_COTWs;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System;

namespace CapaDatos_COTWs
{
    public class Cbtes_Items
    {
        public List<CapaEntidades_COTWs.Cbtes_Items> TraerItems(int pId_Trans)
{
            List<CapaEntidades_COTWs.Cbtes_Items> ListaCbtes_Items = new List<CapaEntidades_COTWs.Cbtes_Items>();
            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            string Cadena = "";
            Cadena += "SELECT ";
            Cadena += "Item, ";
            Cadena += "Id_Producto, ";
            Cadena += "Descripcion_Producto, ";
            Cadena += "Cantidad ";
            Cadena += "FROM Cbtes_Items ";
            // pId_Trans is an int that is formatted straight into the SQL text, so only digits and
            // a minus sign can reach the query.
            Cadena += "WHERE Id_Trans = " + pId_Trans.ToString() + " ";
            
            // Sorting by Item sets the order of the 03 lines in the generated file.
            Cadena += "ORDER BY Item";

            try
            {
                MiConexion.Open();                    
                // The using blocks dispose the command and the reader, while the finally block
                // closes the connection.
                using (SqlCommand MiComando = new SqlCommand(Cadena, MiConexion))
                {
                    using (SqlDataReader MiLector = MiComando.ExecuteReader())
                    {
                        while (MiLector.Read())
                        {                            
                            CapaEntidades_COTWs.Cbtes_Items objCbtes_Item = new CapaEntidades_COTWs.Cbtes_Items();
                            // A NULL Item or Cantidad makes Convert throw InvalidCastException.
                            // That error reaches the caller wrapped as a general exception.
                            objCbtes_Item.Item = Convert.ToInt32(MiLector["Item"]);
                            // A NULL text column becomes an empty string through ToString.
                            objCbtes_Item.Id_Producto = MiLector["Id_Producto"].ToString();
                            objCbtes_Item.Descripcion_Producto = MiLector["Descripcion_Producto"].ToString();
                            objCbtes_Item.Cantidad = Convert.ToDecimal(MiLector["Cantidad"]);
                            //Añado el registro a la lista
                            ListaCbtes_Items.Add(objCbtes_Item);
                        }
                    }                    
                }
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes_Items. METODO: TraerItems(). DETALLE:" + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes_Items. METODO: TraerItems(). DETALLE:" + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }
            return ListaCbtes_Items;
        }

        public string GenerarItemRemitoElect(int pId_Trans, int pItem)
        {
            string itemRemito = "";

            string sql = "";
            // Selecting a scalar function always yields exactly one row. A NULL result becomes ""
            // when ToString is applied.
            sql += "SELECT dbo.CF_CotRemAut_Prod_TX(" + pId_Trans + ", " + pItem + ") AS Item";

            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(sql, MiConexion);

            try
            {
                MiConexion.Open();
                SqlDataReader dr = MiComando.ExecuteReader();
                dr.Read();
                if (dr.HasRows)
                {
                    itemRemito = dr["Item"].ToString();
                }
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes_Items. METODO: GenerarItemRemitoElect(). DETALLE:" + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes_Items. METODO: GenerarItemRemitoElect(). DETALLE:" + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }
            return itemRemito;
        }
        
    }
}
