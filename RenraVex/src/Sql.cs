/*
 * Runs all database work through one shared static SQL Server connection and one reusable command,
 * showing any error in a message box instead of throwing it. Conectar must run first. Query opens
 * a reader that Next then walks row by row, copying each row into the shared buffer that Col
 * reads. Exec and the Leer helpers run a whole statement or single-value read in one call. Because
 * the connection and command are shared, a Query reader should be read until Next returns 1 before
 * another call is made.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
namespace RenraVex
{
    public class Sql
    {
        public static string StrConexion;
        public static SqlDataReader myReader;
        /// <summary>
        /// Built from this field during static setup, but Conectar replaces its connection string
        /// with Program.StrConexion before opening.
        /// </summary>
        static SqlConnection conn = new SqlConnection(Sql.StrConexion);
        static SqlCommand Comando = new SqlCommand("", conn);
        /// <summary>
        /// Coneccion a Base de Datos
        /// </summary>
        /// <returns>true/false</returns>
        public static bool Conectar()
        {
            // On failure the method shows the error, asks the application to exit, and returns
            // false.
            bool Retorno = true;
            conn.ConnectionString = Program.StrConexion;
            try
            {
                conn.Open();
            }
            catch (Exception ex)
            {
                Retorno = false;
                MessageBox.Show("Error al intentar conectarse a la base de datos.\n\n" + System.Convert.ToString(ex), "Error de Conexión");
                Application.Exit();
            }
            return Retorno;
        }

        /// <summary>
        /// Holds the current row's columns as strings, so a row can have at most 50 columns.
        /// </summary>
        public static string[] buffer = new string[50];

        public static void Query(string query)
        {
            try
            {
                Comando.CommandText = query;
                buffer[0] = "";
                System.Array.Clear(buffer, 0, buffer.Length);
                // SequentialAccess requires the columns to be read in order, which the loop in
                // Next does.
                Sql.myReader = Comando.ExecuteReader(CommandBehavior.SequentialAccess);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al ejecutar '" + query + "' e: " + System.Convert.ToString(ex));
            }
        }
        /// <summary>
        /// Returns 0 when a row was copied into buffer and 1 when rows are exhausted, in which case
        /// the reader is closed. An error inside the loop, such as a row wider than 50 columns, is
        /// shown and also returns 1.
        /// </summary>
        public static int Next()
        {
            int result = 1;
            try
            {
                if (myReader.Read())
                {
                    int Cols = myReader.VisibleFieldCount - 1;
                    for (int Cursor = 0; Cursor <= Cols; Cursor++)
                    {
                        buffer[Cursor] = myReader.GetValue(Cursor).ToString();
                    }
                    result = 0;
                }
                else
                {
                    result = 1;
                    myReader.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al ejecutar Sql.Next  e: " + System.Convert.ToString(ex));
            }
            return result;
        }
        /// <summary>
        /// Columns are numbered from 1, and any value below 1 reads column 1, so Col(3) returns
        /// buffer[2].
        /// </summary>
        public static string Col(int col)
        {
            if (col < 1)
                col = 1;
            return buffer[col - 1];
        }
        public static void Exec(string query)
        {
            try
            {
                Comando.CommandText = query;
                Comando.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al ejecutar '" + query + "' e: " + System.Convert.ToString(ex));
            }
        }
        /// <summary>
        /// Returns the first column of the first row, or 0 when there is no row or the value is
        /// NULL. A value that is not a boxed int fails the cast, is shown, and also gives 0.
        /// </summary>
        public static int LeerInt(string query)
        {
            int result = 0;
            try
            {
                Comando.CommandText = query;
                myReader = Comando.ExecuteReader(CommandBehavior.SequentialAccess);
                if (myReader.Read())
                {
                    if (!myReader.IsDBNull(0))
                    {
                        result = (int)myReader.GetValue(0);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al ejecutar '" + query + "' e: " + System.Convert.ToString(ex));
            }
            myReader.Close();
            return result;
        }
        public static string LeerString(string command)
        {
            string result = "";
            try
            {
                Comando.CommandText = command;
                myReader = Comando.ExecuteReader(CommandBehavior.SequentialAccess);
                if (myReader.Read())
                {
                    if (!myReader.IsDBNull(0))
                    {
                        result = (string)myReader.GetValue(0);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al leer: " + System.Convert.ToString(ex) + " | " + command);

            }
            myReader.Close();
            return result;
        }
        public static System.DateTime LeerDate(string command)
        {
            // This date is returned when there is no row, the value is NULL, or the read fails.
            DateTime result = new DateTime(1950, 1, 1, 0, 0, 0);
            try
            {
                Comando.CommandText = command;
                myReader = Comando.ExecuteReader(CommandBehavior.SequentialAccess);
                if (myReader.Read())
                {
                    if (!myReader.IsDBNull(0))
                    {
                        result = (System.DateTime)myReader.GetValue(0);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al leer: " + System.Convert.ToString(ex));
            }
            myReader.Close();

            return result;
        }
        public static void Cerrar()
        {
            conn.Close();
        }

    }
}
