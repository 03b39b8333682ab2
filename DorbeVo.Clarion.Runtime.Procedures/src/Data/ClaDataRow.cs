/*
 * A DataRow that carries an extra POSITION string, empty until set, alongside the table's column
 * values.
 */
using System.Data;

namespace Clarion.Data
{
    public class ClaDataRow : DataRow
    {
        private string m_Position = "";

        public ClaDataRow(DataRowBuilder bld) : 
            base(bld)
        {
        }

        public string POSITION
        {
            get 
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }
    }
} 
