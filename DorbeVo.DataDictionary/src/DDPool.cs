/*
 * Describes a pool file in the data dictionary: a DDBaseFile whose children may carry a prefix,
 * whose order is its position among the parent dictionary's pools, and whose saved record has
 * Usage set to 2.
 */
using System;
using Clarion;

namespace DorbeVo.DataDictionary
{
    public class DDPool : DDBaseFile
    {
        public DDPool (DataDictionaryItem parent) : base(parent) {
        }

        public DDPool (DataDictionaryItem parent, Tables.Record record) : base(parent, record) {
        }

        public override bool ChildCanHavePrefix {
            get {
                return true;
            }
        }

        public override int Order {
            get {
                // Gives a 1-based position, so the first pool is 1; a pool not found in Pools gets
                // 0. The cast fails if the parent is not a DDDataDictionary.
                return ((DDDataDictionary)Parent).Pools.IndexOf (this) + 1;
            }
        }

        protected override Tables.Record ToRecord() {
            Tables.Record r = base.ToRecord();
            r.Usage = 2;
            return r;
        }
        public override string TypeName {
            get {
                return "Pool";
            }
        }
    }
}
