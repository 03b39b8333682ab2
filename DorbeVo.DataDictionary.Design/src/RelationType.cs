/*
 * Two relation directions, each labelled through a Description attribute.
 */
using System.ComponentModel;


namespace DorbeVo.DataDictionary.Design
{
    public enum RelationType
    {
        [Description("1:MANY")]
        OneToMany,
        [Description("MANY:1")]
        ManyToOne,
    }
}
