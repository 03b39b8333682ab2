/*
 * Wraps a procedure as a named tree node whose label is always Local Data, keeping the procedure
 * for lookups below it.
 */
namespace DorbeVo.DataDictionary.Design
{
    public class LocalDataString : INamedEntity
    {
        private IProcedureDataProvider _Procedure;

        public LocalDataString(IProcedureDataProvider Procedure)
        {
            _Procedure = Procedure;
        }

        public IProcedureDataProvider Procedure
        {
            get { return _Procedure; }
        }

        public string Name
        {
            get { return "Local Data"; }
        }
    }
}
