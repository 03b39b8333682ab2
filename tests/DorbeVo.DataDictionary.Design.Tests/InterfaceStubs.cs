// Generated: explicit members of the design interfaces that throw, so a test fake
// derives from the stub, re-lists the interface and writes only the members a test uses.
using System;
using System.Collections.Generic;
namespace DorbeVo.DataDictionary.Design.Tests
{
    /// <summary>
    /// Every IDataDictionary member, including those of the interfaces it inherits, is implemented
    /// explicitly and throws NotImplementedException. Explicit members are reachable only through
    /// an interface reference, so they never clash with the public members a fake declares.
    /// FakeDictionary re-lists IDataDictionary, so the interface mapping uses its public Tables,
    /// Table(String), Table(Guid) and Equals; any member it does not write falls back to the
    /// throwing one here. Without the re-listing, the stub's members would stay mapped even where
    /// the fake declares a public member of the same name.
    /// </summary>
    public abstract class DataDictionaryStub : IDataDictionary
    {
        String IDataDictionary.FileName { get { throw new NotImplementedException(); } }
        Boolean IDataDictionary.HasTables { get { throw new NotImplementedException(); } }
        /// <summary>
        /// FakeDictionary.Tables takes over this member. A public member must match the name,
        /// parameters and return type exactly, or the mapping falls back to this throwing one.
        /// </summary>
        IEnumerable<ITable> IDataDictionary.Tables { get { throw new NotImplementedException(); } }
        /// <summary>
        /// FakeDictionary has no indexer, so dictionary[name] through the interface throws;
        /// Table(String) is the lookup the fake provides.
        /// </summary>
        ITable IDataDictionary.this[String tableName] { get { throw new NotImplementedException(); } }
        Boolean IDataDictionary.HasGlobalData { get { throw new NotImplementedException(); } }
        /// <summary>
        /// HasGlobalData and GlobalData throw on FakeDictionary, so the fake dictionary exposes no
        /// global variables; FakeApplication has its own GlobalData list.
        /// </summary>
        IEnumerable<IVariable> IDataDictionary.GlobalData { get { throw new NotImplementedException(); } }
        Boolean IDataDictionary.Contains(Guid tableId) { throw new NotImplementedException(); }
        Boolean IDataDictionary.Contains(String tableName) { throw new NotImplementedException(); }
        /// <summary>
        /// FakeDictionary writes neither TablesFromString nor the TablesToString overloads, so any
        /// call to them through IDataDictionary on the fake throws NotImplementedException.
        /// </summary>
        IEnumerable<ITable> IDataDictionary.TablesFromString(String tablesStream) { throw new NotImplementedException(); }
        String IDataDictionary.TablesToString(IEnumerable<ITable> tablesCollection) { throw new NotImplementedException(); }
        String IDataDictionary.TablesToString() { throw new NotImplementedException(); }
        String IDataDictionary.ColumnsToString(IEnumerable<IColumn> columnsCollection) { throw new NotImplementedException(); }
        /// <summary>
        /// Dictionary-wide column parsing, ColumnsToString and Column(String) also throw on
        /// FakeDictionary, so column names are resolved only through a FakeTable.
        /// </summary>
        IEnumerable<IColumn> IDataDictionary.ColumnsFromString(String columnsStream) { throw new NotImplementedException(); }
        IColumn IDataDictionary.Column(String columnName) { throw new NotImplementedException(); }
        String IDataDictionary.KeysToString(IEnumerable<IKey> keysCollection) { throw new NotImplementedException(); }
        ITable IDataDictionary.Table(String tableName) { throw new NotImplementedException(); }
        ITable IDataDictionary.Table(Guid tableId) { throw new NotImplementedException(); }
        /// <summary>
        /// FindKey and FindColumn are not written either, so searches across all tables throw on
        /// the fake; keys and columns must be reached through their table.
        /// </summary>
        IKey IDataDictionary.FindKey(String keyName) { throw new NotImplementedException(); }
        IKey IDataDictionary.FindKey(Guid keyId) { throw new NotImplementedException(); }
        IColumn IDataDictionary.FindColumn(String columnName) { throw new NotImplementedException(); }
        IColumn IDataDictionary.FindColumn(Guid columnId) { throw new NotImplementedException(); }
        IVariable IDataDictionary.GlobalDataField(String fieldName) { throw new NotImplementedException(); }
        IDataDictionaryEntity IDataDictionary.GetEntity(Guid entityId) { throw new NotImplementedException(); }
        /// <summary>
        /// FakeDictionary declares no Id or Description, so reading either one through the
        /// dictionary throws, unlike the table, column, key and relation fakes, which declare an
        /// Id.
        /// </summary>
        Guid IIdEntity.Id { get { throw new NotImplementedException(); } }
        String IIdEntity.Description { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Each entity fake writes Equals as reference identity, which replaces this throwing one.
        /// </summary>
        Boolean IEquatable<IDataDictionaryEntity>.Equals(IDataDictionaryEntity other) { throw new NotImplementedException(); }
        /// <summary>
        /// The members from IIdEntity onward must appear here because the stub lists only
        /// IDataDictionary, so those interfaces are inherited by it and still have to be
        /// implemented.
        /// </summary>
        DateTime IDataDictionaryAudit.DateCreated { get { throw new NotImplementedException(); } }
        DateTime IDataDictionaryAudit.DateChanged { get { throw new NotImplementedException(); } }
        /// <summary>
        /// User options, comments and statistics throw for every fake built on these stubs, since
        /// none of the fakes writes them.
        /// </summary>
        IEnumerable<KeyValuePair<String, String>> IDataDictionaryEntity.UserOptions { get { throw new NotImplementedException(); } }
        IEnumerable<IDataDictionaryComment> IDataDictionaryEntity.Comments { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.Statistics { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.UserOption(String optionName) { throw new NotImplementedException(); }
        Boolean IDataDictionaryEntity.UserOptionExist(String optionName) { throw new NotImplementedException(); }
    }
    /// <summary>
    /// Throwing explicit members for ITable and the interfaces it inherits. FakeTable re-lists
    /// ITable and writes Id, Name, Prefix, IsAlias, Columns, Keys, Relations, the Column and Key
    /// lookups, PrimaryOrUniqueKey, Relation(ITable), ColumnsFromString and Equals. Every other
    /// member here stays mapped and throws.
    /// </summary>
    public abstract class TableStub : ITable
    {
        /// <summary>
        /// Replaced by FakeTable's settable Prefix, which ColumnsFromString compares with the part
        /// before a colon.
        /// </summary>
        String ITable.Prefix { get { throw new NotImplementedException(); } }
        String ITable.FullPathName { get { throw new NotImplementedException(); } }
        String ITable.DefaultFileName { get { throw new NotImplementedException(); } }
        /// <summary>
        /// The file, driver, encryption and ownership settings have no fake member, so none of the
        /// fake tables describes any storage.
        /// </summary>
        IFileDriver ITable.FileDriver { get { throw new NotImplementedException(); } }
        String ITable.FileDriverParameter { get { throw new NotImplementedException(); } }
        Boolean ITable.Create { get { throw new NotImplementedException(); } }
        Boolean ITable.Encrypt { get { throw new NotImplementedException(); } }
        Boolean ITable.Oem { get { throw new NotImplementedException(); } }
        String ITable.Owner { get { throw new NotImplementedException(); } }
        /// <summary>
        /// FakeTable answers false here, while AliasedTable stays unwritten and throws.
        /// </summary>
        Boolean ITable.IsAlias { get { throw new NotImplementedException(); } }
        ITable ITable.AliasedTable { get { throw new NotImplementedException(); } }
        String ITable.FileStruct { get { throw new NotImplementedException(); } }
        String ITable.FileStatement { get { throw new NotImplementedException(); } }
        /// <summary>
        /// FakeTable has no indexer, so table[name] through ITable throws; Column(String) is the
        /// lookup to use.
        /// </summary>
        IColumn ITable.this[String columnName] { get { throw new NotImplementedException(); } }
        IEnumerable<IColumn> ITable.Columns { get { throw new NotImplementedException(); } }
        IEnumerable<IColumn> ITable.ColumnsNotOver { get { throw new NotImplementedException(); } }
        IEnumerable<IKey> ITable.Keys { get { throw new NotImplementedException(); } }
        /// <summary>
        /// PrimaryKey, PrimaryKeyId and HasPrimaryKey stay unwritten; of the key shortcuts, only
        /// PrimaryOrUniqueKey is replaced.
        /// </summary>
        IKey ITable.PrimaryKey { get { throw new NotImplementedException(); } }
        Guid ITable.PrimaryKeyId { get { throw new NotImplementedException(); } }
        Boolean ITable.HasPrimaryKey { get { throw new NotImplementedException(); } }
        IKey ITable.PrimaryOrUniqueKey { get { throw new NotImplementedException(); } }
        /// <summary>
        /// PrimaryOrUniqueKeyId and HasPrimaryOrUniqueKey throw, even though PrimaryOrUniqueKey
        /// itself works on the fake.
        /// </summary>
        Guid ITable.PrimaryOrUniqueKeyId { get { throw new NotImplementedException(); } }
        Boolean ITable.HasPrimaryOrUniqueKey { get { throw new NotImplementedException(); } }
        IEnumerable<IRelation> ITable.Relations { get { throw new NotImplementedException(); } }
        Boolean ITable.HasGlobalTriggerData { get { throw new NotImplementedException(); } }
        /// <summary>
        /// The trigger and trigger data members have no fake member and throw.
        /// </summary>
        IEnumerable<IDataField> ITable.GlobalTriggerData { get { throw new NotImplementedException(); } }
        Boolean ITable.HasTriggers { get { throw new NotImplementedException(); } }
        IEnumerable<ITrigger> ITable.Triggers { get { throw new NotImplementedException(); } }
        String ITable.FormatedFileStruct(DictionaryItemClipboardFormat format) { throw new NotImplementedException(); }
        String ITable.FormatedStruct(String label, Int32 indent, DictionaryItemClipboardFormat format) { throw new NotImplementedException(); }
        /// <summary>
        /// FakeTable writes none of the three Contains overloads or the IndexOf overloads, so each
        /// of them throws.
        /// </summary>
        Boolean ITable.Contains(String columnName) { throw new NotImplementedException(); }
        Boolean ITable.Contains(Guid columnId) { throw new NotImplementedException(); }
        Boolean ITable.Contains(IColumn column) { throw new NotImplementedException(); }
        IColumn ITable.Column(String columnName) { throw new NotImplementedException(); }
        IColumn ITable.Column(Guid columnId) { throw new NotImplementedException(); }
        Int32 ITable.IndexOf(Guid columnId) { throw new NotImplementedException(); }
        Int32 ITable.IndexOf(String columnName) { throw new NotImplementedException(); }
        Int32 ITable.IndexOf(IColumn column) { throw new NotImplementedException(); }
        /// <summary>
        /// Replaced by FakeTable.ColumnsFromString. ColumnsToString below is not replaced, so
        /// turning columns back into text through a table throws.
        /// </summary>
        IEnumerable<IColumn> ITable.ColumnsFromString(String columnsStream) { throw new NotImplementedException(); }
        String ITable.ColumnsToString(IEnumerable<IColumn> columnsCollection) { throw new NotImplementedException(); }
        String ITable.ColumnsToString() { throw new NotImplementedException(); }
        IKey ITable.Key(String keyName) { throw new NotImplementedException(); }
        IKey ITable.Key(Guid keyId) { throw new NotImplementedException(); }
        /// <summary>
        /// KeysFromString and both KeysToString overloads keep throwing on the fake.
        /// </summary>
        IEnumerable<IKey> ITable.KeysFromString(String keysStream) { throw new NotImplementedException(); }
        String ITable.KeysToString(IEnumerable<IKey> keysCollection) { throw new NotImplementedException(); }
        String ITable.KeysToString() { throw new NotImplementedException(); }
        /// <summary>
        /// Of the Relation overloads, only the ITable one is written; the lookups by Guid or by
        /// name, and Related(String), throw.
        /// </summary>
        IRelation ITable.Relation(Guid relatedTableId) { throw new NotImplementedException(); }
        IRelation ITable.Relation(ITable relatedTable) { throw new NotImplementedException(); }
        IRelation ITable.Relation(String relatedTableName) { throw new NotImplementedException(); }
        ITable ITable.Related(String relatedTableName) { throw new NotImplementedException(); }
        Guid IIdEntity.Id { get { throw new NotImplementedException(); } }
        String IIdEntity.Description { get { throw new NotImplementedException(); } }
        Boolean IEquatable<IDataDictionaryEntity>.Equals(IDataDictionaryEntity other) { throw new NotImplementedException(); }
        /// <summary>
        /// Name is declared on INamedEntity, which ITable inherits, and FakeTable's settable Name
        /// takes it over.
        /// </summary>
        String INamedEntity.Name { get { throw new NotImplementedException(); } }
        DateTime IDataDictionaryAudit.DateCreated { get { throw new NotImplementedException(); } }
        DateTime IDataDictionaryAudit.DateChanged { get { throw new NotImplementedException(); } }
        IEnumerable<KeyValuePair<String, String>> IDataDictionaryEntity.UserOptions { get { throw new NotImplementedException(); } }
        IEnumerable<IDataDictionaryComment> IDataDictionaryEntity.Comments { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.Statistics { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.UserOption(String optionName) { throw new NotImplementedException(); }
        Boolean IDataDictionaryEntity.UserOptionExist(String optionName) { throw new NotImplementedException(); }
    }
    /// <summary>
    /// Throwing explicit members for IColumn together with IField, INamedEntity and the entity
    /// interfaces. FakeColumn writes Id, Name, Label, Table, IsContainer, ContainedColumns and
    /// Equals. The layout, picture, validation and form members here stay unwritten and throw.
    /// </summary>
    public abstract class ColumnStub : IColumn
    {
        /// <summary>
        /// FakeTable.AddColumn sets the replacement, so each column reports the table that created
        /// it.
        /// </summary>
        ITable IColumn.Table { get { throw new NotImplementedException(); } }
        String IColumn.ExternalName { get { throw new NotImplementedException(); } }
        /// <summary>
        /// OverColumn has no fake member, and FakeTable does not write ColumnsNotOver either.
        /// </summary>
        IColumn IColumn.OverColumn { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Replaced by an empty array, which matches IsContainer being false on the fake.
        /// </summary>
        IEnumerable<IColumn> IColumn.ContainedColumns { get { throw new NotImplementedException(); } }
        Boolean IColumn.IsBLOBorMEMO { get { throw new NotImplementedException(); } }
        Boolean IColumn.Binary { get { throw new NotImplementedException(); } }
        Boolean IColumn.DoNotAutoPopulate { get { throw new NotImplementedException(); } }
        String IColumn.FormTab { get { throw new NotImplementedException(); } }
        Boolean IColumn.AddVerticalSpace { get { throw new NotImplementedException(); } }
        PopulationOrderType IColumn.PopulationOrder { get { throw new NotImplementedException(); } }
        String IColumn.HelpID { get { throw new NotImplementedException(); } }
        String IColumn.Message { get { throw new NotImplementedException(); } }
        String IColumn.ToolTip { get { throw new NotImplementedException(); } }
        ITable IColumn.LookupTable { get { throw new NotImplementedException(); } }
        String IColumn.ColumnHeading { get { throw new NotImplementedException(); } }
        Boolean IColumn.IsAutoNumber { get { throw new NotImplementedException(); } }
        Boolean IColumn.Reference { get { throw new NotImplementedException(); } }
        Boolean IColumn.IsTimeStamp { get { throw new NotImplementedException(); } }
        Guid IIdEntity.Id { get { throw new NotImplementedException(); } }
        String IIdEntity.Description { get { throw new NotImplementedException(); } }
        Boolean IEquatable<IDataDictionaryEntity>.Equals(IDataDictionaryEntity other) { throw new NotImplementedException(); }
        /// <summary>
        /// Label belongs to IField, and FakeColumn maps it to Name.
        /// </summary>
        String IField.Label { get { throw new NotImplementedException(); } }
        /// <summary>
        /// DataType and the size members that follow throw, so no fake column can describe how its
        /// value is stored.
        /// </summary>
        FieldType IField.DataType { get { throw new NotImplementedException(); } }
        String IField.BaseType { get { throw new NotImplementedException(); } }
        String IField.InitialValue { get { throw new NotImplementedException(); } }
        UInt32 IField.Dimensions { get { throw new NotImplementedException(); } }
        UInt32 IField.Characters { get { throw new NotImplementedException(); } }
        UInt16 IField.Places { get { throw new NotImplementedException(); } }
        String IField.RowPicture { get { throw new NotImplementedException(); } }
        UInt64 IField.FieldSize { get { throw new NotImplementedException(); } }
        Boolean IField.IsContainer { get { throw new NotImplementedException(); } }
        String IField.PromptText { get { throw new NotImplementedException(); } }
        String IField.ScreenPicture { get { throw new NotImplementedException(); } }
        FieldJustificationType IField.Justification { get { throw new NotImplementedException(); } }
        Int16 IField.Offset { get { throw new NotImplementedException(); } }
        FieldCaseType IField.CaseAttribute { get { throw new NotImplementedException(); } }
        FieldTypingModeType IField.TypingMode { get { throw new NotImplementedException(); } }
        Boolean IField.Immediate { get { throw new NotImplementedException(); } }
        Boolean IField.Password { get { throw new NotImplementedException(); } }
        Boolean IField.ReadOnly { get { throw new NotImplementedException(); } }
        String IField.ValidationChoices { get { throw new NotImplementedException(); } }
        String IField.ValidationValues { get { throw new NotImplementedException(); } }
        Boolean IField.HasHighValue { get { throw new NotImplementedException(); } }
        Boolean IField.HasLowValue { get { throw new NotImplementedException(); } }
        Double IField.HighestValue { get { throw new NotImplementedException(); } }
        Double IField.LowestValue { get { throw new NotImplementedException(); } }
        String IField.TrueValue { get { throw new NotImplementedException(); } }
        String IField.FalseValue { get { throw new NotImplementedException(); } }
        /// <summary>
        /// The validity checks and the other validation settings throw as well.
        /// </summary>
        FieldValidationType IField.ValidityChecks { get { throw new NotImplementedException(); } }
        Boolean IField.IsNumeric { get { throw new NotImplementedException(); } }
        Boolean IField.IsString { get { throw new NotImplementedException(); } }
        String IField.WindowControls { get { throw new NotImplementedException(); } }
        String IField.ReportControls { get { throw new NotImplementedException(); } }
        String IField.FieldStruct { get { throw new NotImplementedException(); } }
        String IField.FieldStatement { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Dimension takes an index n; like every method of this stub, it throws without using its
        /// argument.
        /// </summary>
        UInt16 IField.Dimension(UInt16 n) { throw new NotImplementedException(); }
        String IField.FormatedFieldStruct(DictionaryItemClipboardFormat format) { throw new NotImplementedException(); }
        String IField.FormatedStruct(String label, Int32 indent, DictionaryItemClipboardFormat format) { throw new NotImplementedException(); }
        String INamedEntity.Name { get { throw new NotImplementedException(); } }
        DateTime IDataDictionaryAudit.DateCreated { get { throw new NotImplementedException(); } }
        DateTime IDataDictionaryAudit.DateChanged { get { throw new NotImplementedException(); } }
        IEnumerable<KeyValuePair<String, String>> IDataDictionaryEntity.UserOptions { get { throw new NotImplementedException(); } }
        IEnumerable<IDataDictionaryComment> IDataDictionaryEntity.Comments { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.Statistics { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.UserOption(String optionName) { throw new NotImplementedException(); }
        Boolean IDataDictionaryEntity.UserOptionExist(String optionName) { throw new NotImplementedException(); }
    }
    /// <summary>
    /// Throwing explicit members for IKey. FakeKey writes Id, Name, Label, Table, Primary, Unique,
    /// ComponentsColumn and Equals; the component objects, counts, auto-number and statement
    /// members stay here and throw.
    /// </summary>
    public abstract class KeyStub : IKey
    {
        /// <summary>
        /// FakeTable.AddKey sets the replacement to the owning table.
        /// </summary>
        ITable IKey.Table { get { throw new NotImplementedException(); } }
        String IKey.Label { get { throw new NotImplementedException(); } }
        String IKey.ExternalName { get { throw new NotImplementedException(); } }
        Boolean IKey.DoNotAutoPopulate { get { throw new NotImplementedException(); } }
        KeyType IKey.KeyType { get { throw new NotImplementedException(); } }
        Boolean IKey.AutoNumber { get { throw new NotImplementedException(); } }
        Boolean IKey.IsCaseSensitive { get { throw new NotImplementedException(); } }
        Boolean IKey.ExcludesNulls { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Primary is settable on the fake, while Unique is fixed to false.
        /// </summary>
        Boolean IKey.Primary { get { throw new NotImplementedException(); } }
        Boolean IKey.Unique { get { throw new NotImplementedException(); } }
        IKeyComponent IKey.AutoNumberComponent { get { throw new NotImplementedException(); } }
        Int32 IKey.AutoNumberComponentIndex { get { throw new NotImplementedException(); } }
        Int32 IKey.ComponentsCount { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Components, ComponentsCount and the Component lookups throw; only ComponentsColumn, the
        /// plain column list passed to AddKey, is written.
        /// </summary>
        IEnumerable<IKeyComponent> IKey.Components { get { throw new NotImplementedException(); } }
        IEnumerable<IColumn> IKey.ComponentsColumn { get { throw new NotImplementedException(); } }
        String IKey.KeyStruct { get { throw new NotImplementedException(); } }
        String IKey.KeyStatement { get { throw new NotImplementedException(); } }
        String IKey.KeyStructNoPrefix { get { throw new NotImplementedException(); } }
        String IKey.KeyStatementNoPrefix { get { throw new NotImplementedException(); } }
        Boolean IKey.Contains(String columnName) { throw new NotImplementedException(); }
        Boolean IKey.Contains(IColumn column) { throw new NotImplementedException(); }
        Boolean IKey.Contains(Guid columnId) { throw new NotImplementedException(); }
        IKeyComponent IKey.Component(String columnName) { throw new NotImplementedException(); }
        IKeyComponent IKey.Component(Guid componentId) { throw new NotImplementedException(); }
        IKeyComponent IKey.Component(Int32 componentIndex) { throw new NotImplementedException(); }
        /// <summary>
        /// ComponentsFromString and both ComponentsToString overloads throw, so keys cannot be
        /// parsed from or written as text through the fake.
        /// </summary>
        IEnumerable<IKeyComponent> IKey.ComponentsFromString(String componentsStream) { throw new NotImplementedException(); }
        Int32 IKey.IndexOf(Guid columnId) { throw new NotImplementedException(); }
        Int32 IKey.IndexOf(String columnName) { throw new NotImplementedException(); }
        Int32 IKey.IndexOf(IKeyComponent keyComponent) { throw new NotImplementedException(); }
        String IKey.ComponentsToString(IEnumerable<IKeyComponent> componentsCollection) { throw new NotImplementedException(); }
        String IKey.ComponentsToString() { throw new NotImplementedException(); }
        /// <summary>
        /// IsInRelation throws even for keys that take part in CustomerOrders; the relation has to
        /// be read from the table.
        /// </summary>
        Boolean IKey.IsInRelation() { throw new NotImplementedException(); }
        Guid IIdEntity.Id { get { throw new NotImplementedException(); } }
        String IIdEntity.Description { get { throw new NotImplementedException(); } }
        Boolean IEquatable<IDataDictionaryEntity>.Equals(IDataDictionaryEntity other) { throw new NotImplementedException(); }
        String INamedEntity.Name { get { throw new NotImplementedException(); } }
        DateTime IDataDictionaryAudit.DateCreated { get { throw new NotImplementedException(); } }
        DateTime IDataDictionaryAudit.DateChanged { get { throw new NotImplementedException(); } }
        IEnumerable<KeyValuePair<String, String>> IDataDictionaryEntity.UserOptions { get { throw new NotImplementedException(); } }
        IEnumerable<IDataDictionaryComment> IDataDictionaryEntity.Comments { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.Statistics { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.UserOption(String optionName) { throw new NotImplementedException(); }
        Boolean IDataDictionaryEntity.UserOptionExist(String optionName) { throw new NotImplementedException(); }
    }
    /// <summary>
    /// Throwing explicit members for IRelation. FakeRelation writes Id, both tables, both keys,
    /// both link lists, IsOneToMany and Equals; the mapping lists, referential constraints and
    /// single-column link lookups stay here and throw.
    /// </summary>
    public abstract class RelationStub : IRelation
    {
        ITable IRelation.Table { get { throw new NotImplementedException(); } }
        IKey IRelation.TableKey { get { throw new NotImplementedException(); } }
        IEnumerable<IColumn> IRelation.TableKeyColumnLinks { get { throw new NotImplementedException(); } }
        /// <summary>
        /// TableMappings and RelationMappings throw, so on the fakes only the link column lists
        /// describe how the two keys pair up.
        /// </summary>
        IEnumerable<IRelationMapping> IRelation.TableMappings { get { throw new NotImplementedException(); } }
        ITable IRelation.Relation { get { throw new NotImplementedException(); } }
        IKey IRelation.RelationKey { get { throw new NotImplementedException(); } }
        IEnumerable<IColumn> IRelation.RelationKeyColumnLinks { get { throw new NotImplementedException(); } }
        IEnumerable<IRelationMapping> IRelation.RelationMappings { get { throw new NotImplementedException(); } }
        /// <summary>
        /// The delete and update constraints have no fake member.
        /// </summary>
        RelationRIActionType IRelation.DeleteConstraint { get { throw new NotImplementedException(); } }
        RelationRIActionType IRelation.UpdateConstraint { get { throw new NotImplementedException(); } }
        Boolean IRelation.IsOneToMany(ITable requestingTable) { throw new NotImplementedException(); }
        /// <summary>
        /// The per-column link lookups throw; the fake exposes only the whole link lists.
        /// </summary>
        IColumn IRelation.TableKeyColumnLink(IColumn tableKeyColumn) { throw new NotImplementedException(); }
        IColumn IRelation.RelationKeyColumnLink(IColumn relationKeyColumn) { throw new NotImplementedException(); }
        Guid IIdEntity.Id { get { throw new NotImplementedException(); } }
        String IIdEntity.Description { get { throw new NotImplementedException(); } }
        Boolean IEquatable<IDataDictionaryEntity>.Equals(IDataDictionaryEntity other) { throw new NotImplementedException(); }
        DateTime IDataDictionaryAudit.DateCreated { get { throw new NotImplementedException(); } }
        DateTime IDataDictionaryAudit.DateChanged { get { throw new NotImplementedException(); } }
        IEnumerable<KeyValuePair<String, String>> IDataDictionaryEntity.UserOptions { get { throw new NotImplementedException(); } }
        IEnumerable<IDataDictionaryComment> IDataDictionaryEntity.Comments { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.Statistics { get { throw new NotImplementedException(); } }
        String IDataDictionaryEntity.UserOption(String optionName) { throw new NotImplementedException(); }
        Boolean IDataDictionaryEntity.UserOptionExist(String optionName) { throw new NotImplementedException(); }
    }
    /// <summary>
    /// Throwing explicit members for IApplicationDataProvider. It also implements members of
    /// IDataDictionaryProvider and IFieldProvider, which is only possible because
    /// IApplicationDataProvider inherits those interfaces. FakeApplication writes DataDictionary
    /// and GlobalData, while the field members throw.
    /// </summary>
    public abstract class ApplicationDataProviderStub : IApplicationDataProvider
    {
        IDataFieldList IApplicationDataProvider.GlobalData { get { throw new NotImplementedException(); } }
        IDataDictionary IDataDictionaryProvider.DataDictionary { get { throw new NotImplementedException(); } }
        IEnumerable<IField> IFieldProvider.FieldsFromString(String fieldsStream) { throw new NotImplementedException(); }
        String IFieldProvider.FieldsToString(IEnumerable<IField> fieldsCollection) { throw new NotImplementedException(); }
        /// <summary>
        /// Field reports through an out parameter; throwing before assigning it is allowed, so the
        /// stub needs no value for it.
        /// </summary>
        Boolean IFieldProvider.Field(String fieldName, out IField field) { throw new NotImplementedException(); }
    }
    /// <summary>
    /// Throwing explicit members for IDataFieldList. FakeDataFieldList writes List, Count and
    /// Field(String). Every change to the list, and the other lookups, throw, so tests add fields
    /// to its public Fields list directly.
    /// </summary>
    public abstract class DataFieldListStub : IDataFieldList
    {
        IEnumerable<IDataField> IDataFieldList.List { get { throw new NotImplementedException(); } }
        Int32 IDataFieldList.Count { get { throw new NotImplementedException(); } }
        IDataField IDataFieldList.Add(IDataField data) { throw new NotImplementedException(); }
        Boolean IDataFieldList.Remove(Guid dataId) { throw new NotImplementedException(); }
        IDataField IDataFieldList.Insert(Int32 index, IDataField data) { throw new NotImplementedException(); }
        /// <summary>
        /// Field by Guid throws; only the lookup by name is written.
        /// </summary>
        IDataField IDataFieldList.Field(Guid dataId) { throw new NotImplementedException(); }
        IDataField IDataFieldList.Field(String name) { throw new NotImplementedException(); }
        Boolean IDataFieldList.Move(Int32 from, Int32 to) { throw new NotImplementedException(); }
        /// <summary>
        /// TryGetField and Exists throw even though Field(String) works, so probing for a field by
        /// either of those routes fails on the fake.
        /// </summary>
        Boolean IDataFieldList.TryGetField(String name, out IDataField dataField) { throw new NotImplementedException(); }
        Boolean IDataFieldList.Exists(String name) { throw new NotImplementedException(); }
    }
    /// <summary>
    /// Throwing explicit members for IDataField with IField, IIdEntity and INamedEntity. Unlike the
    /// dictionary entity stubs, it has no Equals, audit or user option members, so IDataField
    /// cannot include them. FakeDataField writes Name, Label, IsContainer and ContainedDataFields.
    /// </summary>
    public abstract class DataFieldStub : IDataField
    {
        /// <summary>
        /// Scope, Location and the storage flags have no fake member and throw.
        /// </summary>
        FieldScopeType IDataField.Scope { get { throw new NotImplementedException(); } }
        IEnumerable<IDataField> IDataField.ContainedDataFields { get { throw new NotImplementedException(); } }
        DataStorageLocation IDataField.Location { get { throw new NotImplementedException(); } }
        Boolean IDataField.Static { get { throw new NotImplementedException(); } }
        Boolean IDataField.IsInApp { get { throw new NotImplementedException(); } }
        Boolean IDataField.IsTriggerData { get { throw new NotImplementedException(); } }
        /// <summary>
        /// FakeDataField declares no Id, so reading a FakeDataField's Id through the interface
        /// throws.
        /// </summary>
        Guid IIdEntity.Id { get { throw new NotImplementedException(); } }
        String IIdEntity.Description { get { throw new NotImplementedException(); } }
        String IField.Label { get { throw new NotImplementedException(); } }
        FieldType IField.DataType { get { throw new NotImplementedException(); } }
        String IField.BaseType { get { throw new NotImplementedException(); } }
        String IField.InitialValue { get { throw new NotImplementedException(); } }
        UInt32 IField.Dimensions { get { throw new NotImplementedException(); } }
        UInt32 IField.Characters { get { throw new NotImplementedException(); } }
        UInt16 IField.Places { get { throw new NotImplementedException(); } }
        String IField.RowPicture { get { throw new NotImplementedException(); } }
        UInt64 IField.FieldSize { get { throw new NotImplementedException(); } }
        /// <summary>
        /// IsContainer is false on the fake, and ContainedDataFields is an empty array to match.
        /// </summary>
        Boolean IField.IsContainer { get { throw new NotImplementedException(); } }
        String IField.PromptText { get { throw new NotImplementedException(); } }
        String IField.ScreenPicture { get { throw new NotImplementedException(); } }
        FieldJustificationType IField.Justification { get { throw new NotImplementedException(); } }
        Int16 IField.Offset { get { throw new NotImplementedException(); } }
        FieldCaseType IField.CaseAttribute { get { throw new NotImplementedException(); } }
        FieldTypingModeType IField.TypingMode { get { throw new NotImplementedException(); } }
        Boolean IField.Immediate { get { throw new NotImplementedException(); } }
        Boolean IField.Password { get { throw new NotImplementedException(); } }
        Boolean IField.ReadOnly { get { throw new NotImplementedException(); } }
        String IField.ValidationChoices { get { throw new NotImplementedException(); } }
        String IField.ValidationValues { get { throw new NotImplementedException(); } }
        Boolean IField.HasHighValue { get { throw new NotImplementedException(); } }
        Boolean IField.HasLowValue { get { throw new NotImplementedException(); } }
        Double IField.HighestValue { get { throw new NotImplementedException(); } }
        Double IField.LowestValue { get { throw new NotImplementedException(); } }
        String IField.TrueValue { get { throw new NotImplementedException(); } }
        String IField.FalseValue { get { throw new NotImplementedException(); } }
        FieldValidationType IField.ValidityChecks { get { throw new NotImplementedException(); } }
        Boolean IField.IsNumeric { get { throw new NotImplementedException(); } }
        Boolean IField.IsString { get { throw new NotImplementedException(); } }
        String IField.WindowControls { get { throw new NotImplementedException(); } }
        String IField.ReportControls { get { throw new NotImplementedException(); } }
        String IField.FieldStruct { get { throw new NotImplementedException(); } }
        String IField.FieldStatement { get { throw new NotImplementedException(); } }
        UInt16 IField.Dimension(UInt16 n) { throw new NotImplementedException(); }
        String IField.FormatedFieldStruct(DictionaryItemClipboardFormat format) { throw new NotImplementedException(); }
        String IField.FormatedStruct(String label, Int32 indent, DictionaryItemClipboardFormat format) { throw new NotImplementedException(); }
        /// <summary>
        /// FakeDataFieldList.Field(String) reads this name, which FakeDataField's settable Name
        /// replaces.
        /// </summary>
        String INamedEntity.Name { get { throw new NotImplementedException(); } }
    }
}
