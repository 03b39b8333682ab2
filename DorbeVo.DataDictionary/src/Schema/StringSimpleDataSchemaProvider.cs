/*
 * Provides a labelled set of simple data entries built from plain strings.
 */
using System.Collections.Generic;

namespace DorbeVo.DataDictionary.Schema
{
    public class StringSimpleDataSchemaProvider : ISimpleDataSchemaProvider
    {
        string _Label;
        List<ISimpleDataSchema> dataLabels;

        public StringSimpleDataSchemaProvider(string label, string[] dataLabels)
        {
            this._Label = label;
            this.dataLabels = new List<ISimpleDataSchema>();
            // Each string serves as both label and value, and a null array yields an empty set.
            if (dataLabels!=null) foreach (string n in dataLabels) { this.dataLabels.Add(new SimpleDataSchema(n, n)); }
        }

        public string Label
        {
            get { return this._Label; }
        }


        public IEnumerable<ISimpleDataSchema> SimpleDataSchemas
        {
            get 
            {
                // Yields the entries in array order, duplicates included.
                if (this.dataLabels!=null)
                {
                    foreach (SimpleDataSchema sds in this.dataLabels)
                    {
                        yield return sds;
                    }
                }
            }
        }
    }
}
