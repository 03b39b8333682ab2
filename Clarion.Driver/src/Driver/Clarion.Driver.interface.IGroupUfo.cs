namespace Clarion.Driver {
    /// <summary>
    /// A group variable, described by its class descriptor and the variables of its record.
    /// </summary>
    public unsafe interface IGroupUfo : IStringUfo {
        ClassDesc* cd { get; set; }
        record_ufos* ru { get; set; }
    }
}
