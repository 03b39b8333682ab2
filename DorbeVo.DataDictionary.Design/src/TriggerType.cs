/*
 * Lists eleven trigger kinds numbered 0 to 10: GlobalData, then before-and-after pairs for insert,
 * update, delete, fetch and create. Each of the ten paired members carries a Description string.
 * GlobalData has none, so reading its DescriptionAttribute yields nothing.
 */
using System.ComponentModel;


namespace DorbeVo.DataDictionary.Design
{
    public enum TriggerType
    {
        /// <summary>
        /// This value is 0, so default(TriggerType) is GlobalData.
        /// </summary>
        GlobalData,
        [Description("DorbeVo.DataDictionary.Trigger.BeforeInsert")]
        BeforeInsert,
        [Description("DorbeVo.DataDictionary.Trigger.AfterInsert")]
        AfterInsert,
        [Description("DorbeVo.DataDictionary.Trigger.BeforeUpdate")]
        BeforeUpdate,
        [Description("DorbeVo.DataDictionary.Trigger.AfterUpdate")]
        AfterUpdate,
        [Description("DorbeVo.DataDictionary.Trigger.BeforeDelete")]
        BeforeDelete,
        [Description("DorbeVo.DataDictionary.Trigger.AfterDelete")]
        AfterDelete,
        [Description("DorbeVo.DataDictionary.Trigger.BeforeFetch")]
        BeforeFetch,
        [Description("DorbeVo.DataDictionary.Trigger.AfterFetch")]
        AfterFetch,
        [Description("DorbeVo.DataDictionary.Trigger.BeforeCreate")]
        BeforeCreate,
        [Description("DorbeVo.DataDictionary.Trigger.AfterCreate")]
        AfterCreate
    }
}
