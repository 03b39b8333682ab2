/*
 * Exercises the dictionary object model against a real .DCT file in a temporary folder created for
 * each test. Each test opens the file through DataDictionaryUser, builds or changes tables, keys,
 * relations, options, users or fields, and usually saves, closes and reopens to check what was
 * written. The constructor creates an empty dictionary and Dispose deletes the folder, so no test
 * sees another's data. AddKey and Describe are shared helpers. Upgrading and OpenAs reach into
 * private state and the login form, so upgrade-time constructors and password-protected opens run
 * without user input. Most tests set IsDirty before Save, as the editor would.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Clarion.ASL;
using DorbeVo.DataDictionary.Design;
using Xunit;

// Mono on this machine can crash when test classes load assemblies on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorbeVo.DataDictionary.Tests
{
    // A dictionary (.DCT) made new and opened through the service as the IDE's editors open it:
    // its tables live as name\!table inside the one disk file.
    public class DictionaryFileTests : IDisposable
    {
        /// <summary>
        /// A new GUID in the folder name keeps each test instance's file apart from every other
        /// run. Dispose removes the folder recursively.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "dctfile-" + Guid.NewGuid().ToString("N"));
        readonly string name;

        public DictionaryFileTests()
        {
            Directory.CreateDirectory(dir);
            name = Path.Combine(dir, "shop.dct");
            // Constructing DataDictionaryFile with the path creates the empty dictionary on disk;
            // the object itself is not kept. The first test checks that this leaves exactly one
            // file in the folder.
            new DataDictionaryFile(name);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Builds a key with one component on the given field and registers it. AddKey adds it to
        /// the table, the component is attached, and only then is Insert called with the table's
        /// key count as the position. Insert comes last because inserting a key without components
        /// is refused, as KeyWithoutComponentsIsRefused shows.
        /// </summary>
        static DDKey AddKey(DDFile table, string label, DDField field)
        {
            DDKey key = new DDKey(table);
            key.Label = label;
            table.AddKey(key);
            DDKeyComponent component = new DDKeyComponent(key);
            component.Field = field;
            key.KeyComponents.Add(component);
            key.Insert(table.Keys.Count);
            return key;
        }

        static string Describe(DDFile t)
        {
            // Flattens a table to a form such as Customer(Code:8,Name:20;CodeKey:Code), so one
            // string comparison checks field order, sizes, key labels and each key's first field.
            // Every key must have at least one component, or KeyComponents[0] fails.
            return t.Label + "(" + string.Join(",", t.Fields.Select(f => f.Label + ":" + f.Characters))
                + ";" + string.Join(",", t.Keys.Select(k => k.Label + ":" + k.KeyComponents[0].Field.Label)) + ")";
        }

        [Fact]
        public void NewDictionaryOpensSharedThroughTheService()
        {
            // The constructor left exactly the .dct file and nothing beside it.
            Assert.Equal(new[] { name }, Directory.GetFiles(dir));

            // The second argument is false, so the dictionary is opened for writing; the ReadOnly
            // assert below relies on this.
            DataDictionaryUser first = new DataDictionaryUser(name, false);
            DataDictionaryUser second = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)first.DataDictionary;
            Assert.True(dd.IsOpen);
            Assert.False(dd.ReadOnly);
            Assert.Empty(dd.Tables);
            // Two users of the same path share one dictionary object. It stays open until the last
            // user closes, which the two Close calls below check.
            Assert.Same(dd, second.DataDictionary);

            first.Close();
            Assert.True(dd.IsOpen);
            second.Close();
            Assert.False(dd.IsOpen);
            // Opening and closing writes no extra files next to the dictionary.
            Assert.Equal(new[] { name }, Directory.GetFiles(dir));
        }

        [Fact]
        public void TablesKeysAndRelationsAreSavedAndReadBack()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            // The map gives each field's label and size. The reopened table is expected to list
            // its fields in the order the map gives them, with Characters equal to the sizes.
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 }, { "Name", 20 } });
            // Insert takes a 1-based position. Customer goes first and Orders second, which is the
            // order dd.Tables is read back in.
            customer.Insert(1);
            DDFile orders = dd.AddTable("Orders", "TOPSPEED", "", new Dictionary<string, uint> { { "Number", 8 }, { "CustCode", 8 } });
            orders.Insert(2);
            DDKey codeKey = AddKey(customer, "CodeKey", customer.Fields[0]);
            DDKey custKey = AddKey(orders, "CustKey", orders.Fields[1]);
            DDRelation relation = new DDRelation(dd);
            relation.ParentFile = customer;
            relation.ChildFile = orders;
            relation.ParentKey = codeKey;
            relation.ChildKey = custKey;
            // ParentMappings gets the child's field and ChildMappings the parent's. The read-back
            // asserts ParentMappings[0] is CustCode, so this is the pairing the test stores and
            // expects.
            relation.ParentMappings[0].Field = orders.Fields[1];
            relation.ChildMappings[0].Field = customer.Fields[0];
            dd.AddRelation(relation);
            relation.Insert(1);
            dd.IsDirty = true;      // the editor marks the dictionary changed
            dd.Save();
            user.Close();

            // The second argument is true this time, so the read-back opens the file read-only.
            user = new DataDictionaryUser(name, true);
            dd = (DDDataDictionary)user.DataDictionary;
            Assert.Equal(new[] { "Customer(Code:8,Name:20;CodeKey:Code)", "Orders(Number:8,CustCode:8;CustKey:CustCode)" },
                dd.Tables.Cast<DDFile>().Select(Describe).ToArray());
            // The relation is reached through the parent table, and its ChildFile must be the very
            // object listed second in Tables, not a separate copy.
            DDRelation back = ((DDFile)dd.Tables[0]).Relations.Single();
            Assert.Same(dd.Tables[1], back.ChildFile);
            Assert.Equal("CustKey", back.ChildKey.Label);
            Assert.Equal("CustCode", back.ParentMappings[0].Field.Label);
            user.Close();
        }

        [Fact]
        public void AFieldPutFirstInARelatedKeyKeepsTheRelationsMappings()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 }, { "Name", 20 } });
            customer.Insert(1);
            DDFile orders = dd.AddTable("Orders", "TOPSPEED", "", new Dictionary<string, uint> { { "CustCode", 8 } });
            orders.Insert(2);
            DDKey codeKey = AddKey(customer, "CodeKey", customer.Fields[0]);
            DDRelation relation = new DDRelation(dd);
            relation.ParentFile = customer;
            relation.ChildFile = orders;
            relation.ParentKey = codeKey;
            relation.ChildKey = AddKey(orders, "CustKey", orders.Fields[0]);
            relation.ParentMappings[0].Field = orders.Fields[0];
            relation.ChildMappings[0].Field = customer.Fields[0];
            dd.AddRelation(relation);
            relation.Insert(1);
            // A second component on Name is inserted into CodeKey, which is the parent key of the
            // relation.
            DDKeyComponent first = new DDKeyComponent(codeKey);
            first.Field = customer.Fields[1];

            // Inserting at 1 puts Name ahead of Code, as the next assert expects. The relation on
            // this key then has two parent mappings instead of losing or replacing its first one.
            codeKey.KeyComponents.Insert(1, first);
            Assert.Equal(new[] { "Name", "Code" }, codeKey.KeyComponents.Select(c => c.Field.Label).ToArray());
            Assert.Equal(2, relation.ParentMappings.Count);
            user.Close();
        }

        [Fact]
        public void DriverChangeDropsTheKeysItAnnouncesAndIsSaved()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile orders = dd.AddTable("Orders", "TOPSPEED", "", new Dictionary<string, uint> { { "Number", 8 }, { "CustCode", 8 } });
            orders.Insert(1);
            AddKey(orders, "NumKey", orders.Fields[0]);
            AddKey(orders, "CustKey", orders.Fields[1]);
            // DriverChangeList is expected to announce both keys for the ASCII driver. After the
            // driver is set and saved, the reopened table has the ASCII driver name and no keys.
            FileDriver ascii = FileDriver.Instance("ASCII", true);
            Assert.Equal(2, orders.DriverChangeList(ascii).Keys.OfType<DDKey>().Count());

            orders.FileDriver = ascii;
            dd.IsDirty = true;
            dd.Save();
            user.Close();

            user = new DataDictionaryUser(name, true);
            DDFile back = (DDFile)((DDDataDictionary)user.DataDictionary).Tables[0];
            Assert.Equal("ASCII", back.FileDriverName);
            Assert.Empty(back.Keys);
            user.Close();
        }

        [Fact]
        public void ANumberOptionWithoutAValueIsReadBack()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } });
            customer.Insert(1);
            // A Number option is given a property but no value before it is stored.
            DDOption width = new DDOption(customer);
            width.Property = "Width";
            width.EIPType = OptionType.Number;
            customer.Options.Add(width);
            width.Insert(1);
            dd.IsDirty = true;
            dd.Save();
            user.Close();

            user = new DataDictionaryUser(name, false);
            DDOption back = ((DDFile)((DDDataDictionary)user.DataDictionary).Tables[0]).Options.Single();
            Assert.Equal("Width", back.Property);
            // The option with no value is read back with Value as an empty string, not null.
            Assert.Equal("", back.Value);
            user.Close();
        }

        [Fact]
        public void SaveAsOfADictionaryOpenedReadOnlyKeepsTheOriginal()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } }).Insert(1);
            dd.IsDirty = true;
            dd.Save();
            user.Close();
            string copy = Path.Combine(dir, "copy.dct");

            user = new DataDictionaryUser(name, true);
            // SaveAs is accepted on a read-only open and returns true. The loop then opens the
            // original and the copy in turn to show both still hold the Customer table.
            Assert.True(((DDDataDictionary)user.DataDictionary).SaveAs(copy));
            user.Close();

            foreach (string file in new[] { name, copy })
            {
                user = new DataDictionaryUser(file, true);
                Assert.Equal("Customer", ((DDFile)((DDDataDictionary)user.DataDictionary).Tables.Single()).Label);
                user.Close();
            }
        }

        [Fact]
        public void ReplaceChangesTheFoundTextAndIsSaved()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } });
            customer.Description = "customer name";
            customer.Insert(1);
            SearchFilter filter = new SearchFilter("Tables");
            // The fourth argument is the word that joins this condition to the next one; the last
            // or only condition passes an empty string.
            filter.AddCondition("Description", "Contains", "customer", "");

            // ToList enumerates the whole result before Save, and exactly one table must be
            // reported. This test calls Save without setting IsDirty and still expects the
            // replacement on disk.
            Assert.Single(dd.SearchAndReplace(filter, "Description", "customer", "client", new SearchCancelEventArgs()).ToList());
            dd.Save();
            user.Close();

            user = new DataDictionaryUser(name, true);
            Assert.Equal("client name", ((DDFile)((DDDataDictionary)user.DataDictionary).Tables[0]).Description);
            user.Close();
        }

        [Fact]
        public void SearchJoinsConditionsByAndAndFindsARelationOnce()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } });
            customer.Insert(1);
            DDFile orders = dd.AddTable("Orders", "TOPSPEED", "", new Dictionary<string, uint> { { "CustCode", 8 } });
            orders.Insert(2);
            DDRelation relation = new DDRelation(dd);
            relation.ParentFile = customer;
            relation.ChildFile = orders;
            relation.ParentKey = AddKey(customer, "CodeKey", customer.Fields[0]);
            relation.ChildKey = AddKey(orders, "CustKey", orders.Fields[0]);
            relation.ParentMappings[0].Field = orders.Fields[0];
            relation.ChildMappings[0].Field = customer.Fields[0];
            dd.AddRelation(relation);
            relation.Insert(1);
            SearchFilter both = new SearchFilter("Tables");
            // Both conditions are on Label and joined by And, so no table can satisfy both, and
            // the search must return nothing.
            both.AddCondition("Label", "=", "Customer", "And");
            both.AddCondition("Label", "=", "Orders", "");
            SearchFilter relations = new SearchFilter("Relations");
            // Relations are searched by the label of the table owning the primary key.
            relations.AddCondition("PrimaryKeyTableLabel", "=", "Customer", "");

            Assert.Empty(dd.Search(both, new SearchCancelEventArgs()));
            // The relation belongs to both Customer and Orders but must be yielded only once.
            Assert.Same(relation, Assert.Single(dd.Search(relations, new SearchCancelEventArgs())));
            user.Close();
        }

        [Fact]
        public void ReplaceOfTheDriverOrDerivedFromAndOfAWholeValueIsSaved()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 }, { "Name", 20 } });
            customer.Description = "customer name";
            customer.Insert(1);
            dd.IsDirty = true;
            dd.Save();
            user.Close();
            SearchFilter tables = new SearchFilter("Tables");
            // Is Not Empty matches the one table, since its Description was set.
            tables.AddCondition("Description", "Is Not Empty", "", "");
            SearchFilter nameColumn = new SearchFilter("Columns");
            nameColumn.AddCondition("Label", "=", "Name", "");

            // each replace alone in a session, so no other change writes or saves it
            foreach (var r in new[] { Tuple.Create(nameColumn, "DerivedFromField", "", "Cus:Code"),
                Tuple.Create(tables, "FileDriver", "TOPSPEED", "ASCII"), Tuple.Create(tables, "Description", "", "client list") })
            {
                user = new DataDictionaryUser(name, false);
                dd = (DDDataDictionary)user.DataDictionary;
                // Item1 is the filter, Item2 the property, Item3 the text to find and Item4 the
                // replacement. For DerivedFromField and Description the find text is empty and the
                // whole value is replaced. Each replace runs in its own open and close, so each
                // save stands alone.
                Assert.Single(dd.SearchAndReplace(r.Item1, r.Item2, r.Item3, r.Item4, new SearchCancelEventArgs()).ToList());
                dd.Save();
                user.Close();
            }

            user = new DataDictionaryUser(name, true);
            DDFile back = (DDFile)((DDDataDictionary)user.DataDictionary).Tables[0];
            // Fields[1] is Name. The replacement Cus:Code is expected back as a link to the Code
            // field.
            Assert.Equal("Code", back.Fields[1].DerivedFromField.Label);
            Assert.Equal("ASCII", back.FileDriverName);
            Assert.Equal("client list", back.Description);
            user.Close();
        }

        [Fact]
        public void DerivedFromTakesAnotherBaseAndRefusesALoop()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 }, { "OldCode", 8 } });
            customer.Insert(1);
            DDFile orders = dd.AddTable("Orders", "TOPSPEED", "", new Dictionary<string, uint> { { "CustCode", 8 } });
            orders.Insert(2);
            DDField code = customer.Fields[0], custCode = orders.Fields[0];
            // CustCode in Orders derives from Code in Customer, which sets up the loop tried
            // below.
            custCode.DerivedFromField = code;

            // Code itself may take another base, OldCode, as long as no loop forms.
            code.DerivedFromField = customer.Fields[1];
            Assert.Same(customer.Fields[1], code.DerivedFromField);
            // Making Code derive from CustCode would form the loop Code, CustCode, Code. The
            // setter throws, and the next assert shows the earlier base is kept.
            Assert.Throws<InvalidOperationException>(() => code.DerivedFromField = custCode);
            Assert.Same(customer.Fields[1], code.DerivedFromField);
            user.Close();
        }

        [Fact]
        public void UsersAreReadAfterReopenOnceTheAdministratorHasAPassword()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDUser admin = dd.Users.Cast<DDUser>().Single();
            // Update stores the new password on the user before the dictionary is marked changed
            // and saved; the next open then has to pass the login form.
            admin.Password = "secret";
            admin.Update();
            dd.IsDirty = true;
            dd.Save();
            user.Close();

            // the login form is answered as the user would
            EventHandler login = delegate
            {
                Form form = Application.OpenForms.OfType<LoginForm>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                form.Controls["userNameTextBox"].Text = "Administrator";
                form.Controls["passwordTextBox"].Text = "secret";
                form.DialogResult = DialogResult.OK;
            };
            Application.Idle += login;
            try { user = new DataDictionaryUser(name, false); }
            finally { Application.Idle -= login; }
            dd = (DDDataDictionary)user.DataDictionary;
            // After the password-protected reopen, the user list is read and Administrator is both
            // the only user and the current user.
            Assert.Equal("Administrator", dd.Users.Cast<DDUser>().Single().Name);
            Assert.Equal("Administrator", dd.CurrentUser.Name);
            // A table is still added after login, so an open that asks for a password is not
            // read-only.
            dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } }).Insert(1);
            user.Close();
        }

        [Fact]
        public void UserIsDeletedFromADictionaryWithATable()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } }).Insert(1);
            DDUser clerk = new DDUser(dd);
            clerk.Label = "Clerk";
            dd.Users.Add(clerk);
            // Clerk is stored second, after the Administrator user the new dictionary already
            // holds.
            clerk.Insert(2);
            bool canDelete;

            // RemoveSideEffects reports through canDelete whether the user may go. With a table
            // present it must report true, and Delete then leaves only Administrator.
            clerk.RemoveSideEffects(out canDelete);
            Assert.True(canDelete);
            clerk.Delete();
            Assert.Equal(new[] { "Administrator" }, dd.Users.Cast<DDUser>().Select(u => u.Name).ToArray());
            user.Close();
        }

        [Fact]
        public void KeyWithoutComponentsIsRefused()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } });
            customer.Insert(1);
            DDKey key = new DDKey(customer);
            key.Label = "NoFields";
            customer.AddKey(key);

            // Insert refuses a key with no components by throwing InvalidItemException, which
            // carries the key itself and the fixed message.
            InvalidItemException e = Assert.Throws<InvalidItemException>(() => key.Insert(1));
            Assert.Same(key, e.Item);
            Assert.Equal("A key must have at least one field.", e.Message);
            // The refused insert leaves the dictionary's key count at zero.
            Assert.Equal(0, dd.CountOfKeys);
            user.Close();
        }

        // Runs the load as UpgradeV6 does, with the dictionary marked as being upgraded.
        static void Upgrading(DDDataDictionary dd, Action load)
        {
            // The private inConvert field is set through reflection and reset in finally, so a
            // failing load cannot leave the dictionary flagged for the rest of the test.
            FieldInfo inConvert = typeof(DDDataDictionary).GetField("inConvert", BindingFlags.NonPublic | BindingFlags.Instance);
            inConvert.SetValue(dd, true);
            try { load(); }
            finally { inConvert.SetValue(dd, false); }
        }

        // Opens the dictionary with the login form answered as the user would.
        DataDictionaryUser OpenAs(string password)
        {
            EventHandler login = delegate
            {
                Form form = Application.OpenForms.OfType<LoginForm>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                form.Controls["userNameTextBox"].Text = "Administrator";
                form.Controls["passwordTextBox"].Text = password;
                form.DialogResult = DialogResult.OK;
            };
            Application.Idle += login;
            // The Idle handler is removed in finally whether the open succeeds or throws.
            try { return new DataDictionaryUser(name, false); }
            finally { Application.Idle -= login; }
        }

        [Fact]
        public void PasswordIsNotWrittenAsItIsAndOnesWrittenSoStillLogIn()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDUser admin = dd.Users.Cast<DDUser>().Single();
            admin.Password = "Sesame4711";
            admin.Update();
            dd.IsDirty = true;
            dd.Save();
            user.Close();
            // The raw file bytes, read as ASCII, must not contain the password text.
            Assert.DoesNotContain("Sesame4711", Encoding.ASCII.GetString(File.ReadAllBytes(name)));

            user = OpenAs("Sesame4711");
            dd = (DDDataDictionary)user.DataDictionary;
            admin = dd.Users.Cast<DDUser>().Single();
            Assert.True(admin.VerifyPassword("Sesame4711"));
            // VerifyPassword must reject the same password written with a lower-case first letter.
            Assert.False(admin.VerifyPassword("sesame4711"));
            // a password as an earlier build wrote it
            DataDictionaryFile file = (DataDictionaryFile)typeof(DDDataDictionary)
                .GetProperty("PhysicalFile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dd, null);
            Users.Record[] records = null;
            file.Users.FetchByName(ref records);
            // The password field of the stored record is overwritten with plain text. The next
            // open must still log in with that text, and ChangePassword must accept it as the old
            // password.
            records[0]._password.AssignString("secret");
            file.Users.Update(records[0]);
            dd.IsDirty = true;
            dd.Save();
            user.Close();

            user = OpenAs("secret");
            admin = ((DDDataDictionary)user.DataDictionary).Users.Cast<DDUser>().Single();
            // ChangePassword takes the old password, then the new one, returns true on success,
            // and the new one then verifies.
            Assert.True(admin.ChangePassword("secret", "Sesame4711"));
            Assert.True(admin.VerifyPassword("Sesame4711"));
            user.Close();
        }

        [Fact]
        public void AliasRelabelledByAnUpgradeIsWrittenBack()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } });
            customer.Insert(1);
            DDAlias alias = new DDAlias(customer);
            alias.Label = "Cust";
            alias.Insert(1);

            // A raw alias record that reuses the alias's own id is built by hand, with a name that
            // starts with a digit.
            Aliases.Record record = new Aliases.Record();
            record._idAlias.AssignBytes(alias.Id.ToByteArray());
            record._idTable.AssignBytes(customer.Id.ToByteArray());
            record._name.AssignString("1Cust");
            record._prefix.AssignString("CUS2");
            // Read through the upgrade-time constructor, this record gets the label Alias_
            // followed by the stored name.
            Upgrading(dd, () => Assert.Equal("Alias_1Cust", new DDAlias(customer, record).Label));
            dd.IsDirty = true;
            dd.Save();
            user.Close();

            user = new DataDictionaryUser(name, false);
            dd = (DDDataDictionary)user.DataDictionary;
            // The reopened table lists one alias under the new label, so the relabelled alias
            // replaced the original rather than being added beside it.
            Assert.Equal(new[] { "Alias_1Cust" }, dd.Tables.Cast<DDFile>().Single().Aliases.Select(a => a.Label).ToArray());
            user.Close();
        }

        [Fact]
        public void GlobalRelabelledByAnUpgradeIsWrittenBack()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDGlobal global = new DDGlobal(dd);
            global.Label = "Glob";
            global.Insert(1);

            // The same upgrade path is applied to a global, through a table record that reuses the
            // global's id and again has a name starting with a digit.
            Tables.Record record = new Tables.Record();
            record._idTable.AssignBytes(global.Id.ToByteArray());
            record.Usage = 1;
            record._name.AssignString("1Glob");
            record._prefix.AssignString("GLO");
            Upgrading(dd, () => Assert.Equal("Global_1Glob", new DDGlobal(dd, record).Label));
            dd.IsDirty = true;
            dd.Save();
            user.Close();

            user = new DataDictionaryUser(name, false);
            dd = (DDDataDictionary)user.DataDictionary;
            Assert.Equal(new[] { "Global_1Glob" }, dd.Globals.Select(g => g.Label).ToArray());
            user.Close();
        }

        [Fact]
        public void KeyRelabelledByAnUpgradeKeepsItsNameAndIsWrittenBack()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } });
            customer.Insert(1);
            DDKey key = AddKey(customer, "ByCode", customer.Fields[0]);

            Keys.Record record = new Keys.Record();
            record._idKey.AssignBytes(key.Id.ToByteArray());
            record._idTable.AssignBytes(customer.Id.ToByteArray());
            record._name.AssignString("1Code");
            // The lambda assigns the key built from the record to the outer key variable, so the
            // asserts below check the upgraded key.
            Upgrading(dd, () => key = new DDKey(customer, record));
            // The label gains the Key_ prefix, while ExternalName keeps the stored name as it was,
            // and the key's component on Code is kept.
            Assert.Equal("Key_1Code", key.Label);
            Assert.Equal("1Code", key.ExternalName);
            Assert.Equal("Code", key.KeyComponents.Single().Field.Label);
            dd.IsDirty = true;
            dd.Save();
            user.Close();

            user = new DataDictionaryUser(name, false);
            dd = (DDDataDictionary)user.DataDictionary;
            key = dd.Tables.Cast<DDFile>().Single().Keys.Single();
            // One combined string checks the label, the external name and the component field
            // after the reopen.
            Assert.Equal("Key_1Code:1Code:Code", key.Label + ":" + key.ExternalName + ":" + key.KeyComponents.Single().Field.Label);
            user.Close();
        }

        [Fact]
        public void KeyCopiedToATableWithoutOneOfItsFieldsFindsTheOtherByColumnId()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Name", 20 }, { "Code", 8 } });
            customer.Insert(1);
            DDFile order = dd.AddTable("Orders", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } });
            order.Insert(2);
            DDKey key = AddKey(customer, "ByNameCode", customer.Fields[0]);
            DDKeyComponent code = new DDKeyComponent(key);
            code.Field = customer.Fields[1];
            key.KeyComponents.Add(code);

            // Copying to Orders with true leaves the first component, on Name, without a field
            // because Orders has no such field.
            IKey copy = (DDKey)key.Copy(order, true);
            Assert.Null(((DDKey)copy).KeyComponents[0].Field);
            // IndexOf looks up by field id. The Orders Code field is found at index 1, the copy's
            // second component, while the Customer Name id is not found at all.
            Assert.Equal(1, copy.IndexOf(order.Fields[0].Id));
            Assert.Equal(-1, copy.IndexOf(customer.Fields[0].Id));
            user.Close();
        }

        [Fact]
        public void WindowsShortDatePictureIsLoadedWhenTheCultureEndsWithTheYear()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } });
            customer.Insert(1);
            // A hand-built DATE field record with the picture @D17, loaded three times below under
            // different cultures.
            Fields.Record record = new Fields.Record();
            record._idField.AssignBytes(Guid.NewGuid().ToByteArray());
            record._columnName.AssignString("Born");
            record.DataType = (byte)FieldType.DATE;
            record._rowPicture.AssignString("@D17");

            // The thread culture is saved and restored in finally, so later tests on this thread
            // keep the original culture.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // Each step first asserts the culture's ShortDatePattern, so the expected picture
                // depends on a known pattern and not on the machine's settings.
                Assert.Equal("M/d/yyyy", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                DDField field = null;
                Upgrading(dd, () => field = new DDField(customer, record));
                // Under en-US, with pattern M/d/yyyy, the loaded field's picture is expected to be
                // @D02.
                Assert.Equal("@D02", field.RowPicture);
                // a short date that starts with a four-digit year keeps all four digits
                Thread.CurrentThread.CurrentCulture = new CultureInfo("sv-SE");
                Assert.Equal("yyyy-MM-dd", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                // A new id before each load, so the three loads do not build fields with the same
                // id.
                record._idField.AssignBytes(Guid.NewGuid().ToByteArray());
                Upgrading(dd, () => field = new DDField(customer, record));
                // Under sv-SE, with pattern yyyy-MM-dd, the expected picture is @D010-.
                Assert.Equal("@D010-", field.RowPicture);
                // a day-first short date is read with its month run (.NET writes the month as M)
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                Assert.Equal("dd/MM/yyyy", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                record._idField.AssignBytes(Guid.NewGuid().ToByteArray());
                Upgrading(dd, () => field = new DDField(customer, record));
                // Under en-GB, with pattern dd/MM/yyyy, the expected picture is @D06.
                Assert.Equal("@D06", field.RowPicture);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            user.Close();
        }

        [Fact]
        public void InListFieldWhoseValuesAreClearedGetsARadioForEachChoice()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Paid", 1 } });
            DDField field = customer.Fields[0];
            field.ValidityChecks = FieldValidationType.InList;
            field.ValidationChoices = "Yes|No";
            field.ValidationValues = "Y|N";
            // Clearing the values after setting them leaves the choices Yes|No with no values.
            field.ValidationValues = "";

            // DefaultWindowControls still holds a RADIO for each choice; the second is No with the
            // use equate ?Cus:Paid:Radio2.
            Assert.Contains(" RADIO('No'),AT(,),USE(?Cus:Paid:Radio2)" + Environment.NewLine, field.DefaultWindowControls);
            user.Close();
        }

        [Fact]
        public void LogicalFieldGetsACheckWithItsPromptQuoted()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Paid", 1 } });
            DDField field = customer.Fields[0];
            field.PromptText = "&Paid:";
            field.ValidityChecks = FieldValidationType.Boolean;

            // The prompt &Paid: becomes CHECK('&Paid'), with the ampersand kept and the trailing
            // colon dropped, in both window and report controls.
            Assert.StartsWith(" CHECK('&Paid'),USE(Cus:Paid)", field.DefaultWindowControls);
            Assert.StartsWith(" CHECK('&Paid'),USE(Cus:Paid)", field.DefaultReportControls);
            user.Close();
        }

        [Fact]
        public void StaticIndexTurnedIntoAKeyKeepsWhatTheNewDriverAllowsKeys()
        {
            IASLFileDriver topSpeed = FileDriverRegistry.GetFileDriver("TOPSPEED");
            // Builds, through TOPSPEED's non-public constructor, a driver named KEYSONLY. It
            // copies TOPSPEED's data types, attributes and limits but supports only the Key and
            // DynamicIndex key types.
            IASLFileDriver keysOnly = (IASLFileDriver)Activator.CreateInstance(topSpeed.GetType(), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { "KEYSONLY", "", "", topSpeed.GetSupportedDataTypes(), new[] { KeyType.Key, KeyType.DynamicIndex },
                    topSpeed.GetSupportedAttributes(KeyType.Key), topSpeed.GetSupportedAttributes(), topSpeed.MaxKeys, topSpeed.MaxMemos,
                    topSpeed.MaxRecordLength, topSpeed.MaxDims }, null);
            // Wraps that driver in a FileDriver through its non-public constructor, so the table
            // can be switched to it.
            FileDriver newDriver = (FileDriver)Activator.CreateInstance(typeof(FileDriver), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { keysOnly }, null);

            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 }, { "Name", 20 } });
            customer.Insert(1);
            DDKey key = new DDKey(customer);
            key.Label = "ByName";
            // The key starts as an Index, a type the new driver does not offer.
            key.KeyType = KeyType.Index;
            customer.AddKey(key);
            foreach (DDField field in customer.Fields)
            {
                DDKeyComponent component = new DDKeyComponent(key);
                component.Field = field;
                // Code is ascending and Name descending, so the assert below can show that each
                // component's direction survives the switch.
                component.Ascending = field.Label == "Code";
                key.KeyComponents.Add(component);
            }
            key.Insert(1);

            // Across every entry of the change list, exactly one change is announced.
            Assert.Equal(1, customer.DriverChangeList(newDriver).Values.Sum(changes => changes.Count));
            customer.FileDriver = newDriver;
            // After the switch, the Index has become a Key, is neither unique nor case-flagged,
            // and its components keep the directions true, false.
            Assert.Equal(KeyType.Key, key.KeyType);
            Assert.False(key.AttributeUnique);
            Assert.False(key.AttributeCase);
            Assert.Equal(new[] { true, false }, key.KeyComponents.Select(c => c.Ascending).ToArray());
            user.Close();
        }

        [Fact]
        public void GreaterOrEqualAndLessOrEqualCompareThePropertyWithTheValue()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 5 } });
            customer.Insert(1);
            // The Code field has 5 characters, and it is used through its
            // IPropertyConditionEvaluator interface.
            IPropertyConditionEvaluator code = customer.Fields[0];
            SearchCancelEventArgs e = new SearchCancelEventArgs();

            // Evaluate compares the field's Characters with the value. With 5 against 7, 5 >= 7 is
            // false and 5 <= 7 is true.
            Assert.False(code.Evaluate("Characters", ">=", "7", e));
            Assert.True(code.Evaluate("Characters", "<=", "7", e));
            // With 5 against 3 the results reverse: 5 >= 3 is true and 5 <= 3 is false.
            Assert.True(code.Evaluate("Characters", ">=", "3", e));
            Assert.False(code.Evaluate("Characters", "<=", "3", e));
            // Equal values satisfy both >= and <=, so the comparisons are not strict.
            Assert.True(code.Evaluate("Characters", ">=", "5", e) && code.Evaluate("Characters", "<=", "5", e));
            user.Close();
        }
    }
}
