/*
 * Immutable label and value pair forming one simple data entry.
 */
namespace DorbeVo.DataDictionary.Schema
{
    public class SimpleDataSchema : ISimpleDataSchema
    {
        string _Label;
        string _Value;

        public SimpleDataSchema(string label, string value)
        {
            this._Label = label;
            this._Value = value;
        }


        public string Label
        {
            get { return this._Label; }
        }

        public string Value
        {
            get { return _Value; }
        }

        /// <summary>
        /// Returning the label means anything that shows the object through ToString displays its
        /// label.
        /// </summary>
        public override string ToString()
        {
            return this.Label;
        }
    }
}
