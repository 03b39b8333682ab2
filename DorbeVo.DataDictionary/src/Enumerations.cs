using System;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary
{
    public enum ColumnToCompareType
    {
        /// <summary>
        /// Values are explicit, so a stored number keeps its meaning if members are reordered or
        /// added.
        /// </summary>
        Label           = 0,
        CreatedDate     = 1,
        ModifiedDate    = 2,
    }

    /// <summary>
    /// Type of item in the dictionary
    /// </summary>
    public enum DictionaryItemType
    {
        /// <summary>
        /// Unknown is zero, so a default-initialised field of this type reads as Unknown rather
        /// than as a real kind.
        /// </summary>
        /// <summary>Any kind, for searches over every kind of item.</summary>
        Any                     = -1,
        Unknown                 = 0,
        DictionaryVersion       = 1,
        Table                   = 2,
        Field                   = 3,
        Key                     = 4,
        KeyComponent            = 5,
        Alias                   = 6,
        Relation                = 7,
        Trigger                 = 8,
        Category                = 9,
        User                    = 10,
        Version                 = 11,
        Comment                 = 12,
        Option                  = 13,
        DataDictionary          = 14,
    }

    public enum TableUsageType
    {
        Table   = 0,
        Global  = 1,
        Pool    = 2,
    }

    public enum SelectType
    {
        File        = 0,
        Field       = 1,
        Key         = 2,
        Component   = 3

    }

    public enum SortDirectionType
    {
        /// <summary>
        /// Descending is zero, so a default-initialised value sorts descending, not ascending.
        /// </summary>
        Descending = 0,
        Ascending = 1,
    }

    public enum OptionType
    {
        /// <summary>
        /// Unknown is zero, so an option whose kind was never set is not mistaken for a String
        /// option.
        /// </summary>
        Unknown = 0,
        String = 1,
        Boolean = 2,
        Number = 3,
        List = 4,
        Tool = 5,
    }

    public enum FieldInitialValueType
    {
        /// <summary>
        /// Each client-side kind is followed by its ServerSide counterpart, pairing 1 with 2, 3
        /// with 4 and 5 with 6.
        /// </summary>
        InitialValue                = 0,
        IdentityColumn              = 1,
        ServerSideIdentityColumn    = 2,
        UniqueIdentifier            = 3,
        ServerSideUniqueIdentifier  = 4,
        ComputedValue               = 5,
        ServerSideComputedValue     = 6,
    }
}
