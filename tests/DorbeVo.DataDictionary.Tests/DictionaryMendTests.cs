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

namespace DorbeVo.DataDictionary.Tests
{
    // Loading, driver changes and searches on a dictionary made new for each case.
    public class DictionaryMendTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "dctmend-" + Guid.NewGuid().ToString("N"));
        readonly string name;

        public DictionaryMendTests()
        {
            Directory.CreateDirectory(dir);
            name = Path.Combine(dir, "shop.dct");
            new DataDictionaryFile(name);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // Runs the load as UpgradeV6 does, with the dictionary marked as being upgraded.
        static void Upgrading(DDDataDictionary dd, Action load)
        {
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
            Assert.DoesNotContain("Sesame4711", Encoding.ASCII.GetString(File.ReadAllBytes(name)));

            user = OpenAs("Sesame4711");
            dd = (DDDataDictionary)user.DataDictionary;
            admin = dd.Users.Cast<DDUser>().Single();
            Assert.True(admin.VerifyPassword("Sesame4711"));
            Assert.False(admin.VerifyPassword("sesame4711"));
            // a password as an earlier build wrote it
            DataDictionaryFile file = (DataDictionaryFile)typeof(DDDataDictionary)
                .GetProperty("PhysicalFile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dd, null);
            Users.Record[] records = null;
            file.Users.FetchByName(ref records);
            records[0]._password.AssignString("secret");
            file.Users.Update(records[0]);
            dd.IsDirty = true;
            dd.Save();
            user.Close();

            user = OpenAs("secret");
            admin = ((DDDataDictionary)user.DataDictionary).Users.Cast<DDUser>().Single();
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

            Aliases.Record record = new Aliases.Record();
            record._idAlias.AssignBytes(alias.Id.ToByteArray());
            record._idTable.AssignBytes(customer.Id.ToByteArray());
            record._name.AssignString("1Cust");
            record._prefix.AssignString("CUS2");
            Upgrading(dd, () => Assert.Equal("Alias_1Cust", new DDAlias(customer, record).Label));
            dd.IsDirty = true;
            dd.Save();
            user.Close();

            user = new DataDictionaryUser(name, false);
            dd = (DDDataDictionary)user.DataDictionary;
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
        public void WindowsShortDatePictureIsLoadedWhenTheCultureEndsWithTheYear()
        {
            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 } });
            customer.Insert(1);
            Fields.Record record = new Fields.Record();
            record._idField.AssignBytes(Guid.NewGuid().ToByteArray());
            record._columnName.AssignString("Born");
            record.DataType = (byte)FieldType.DATE;
            record._rowPicture.AssignString("@D17");

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Assert.Equal("M/d/yyyy", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                DDField field = null;
                Upgrading(dd, () => field = new DDField(customer, record));
                Assert.Equal("@D02", field.RowPicture);
                // a short date that starts with a four-digit year keeps all four digits
                Thread.CurrentThread.CurrentCulture = new CultureInfo("sv-SE");
                Assert.Equal("yyyy-MM-dd", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                record._idField.AssignBytes(Guid.NewGuid().ToByteArray());
                Upgrading(dd, () => field = new DDField(customer, record));
                Assert.Equal("@D010-", field.RowPicture);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            user.Close();
        }

        [Fact]
        public void StaticIndexTurnedIntoAKeyKeepsWhatTheNewDriverAllowsKeys()
        {
            IASLFileDriver topSpeed = FileDriverRegistry.GetFileDriver("TOPSPEED");
            IASLFileDriver keysOnly = (IASLFileDriver)Activator.CreateInstance(topSpeed.GetType(), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { "KEYSONLY", "", "", topSpeed.GetSupportedDataTypes(), new[] { KeyType.Key, KeyType.DynamicIndex },
                    topSpeed.GetSupportedAttributes(KeyType.Key), topSpeed.GetSupportedAttributes(), topSpeed.MaxKeys, topSpeed.MaxMemos,
                    topSpeed.MaxRecordLength, topSpeed.MaxDims }, null);
            FileDriver newDriver = (FileDriver)Activator.CreateInstance(typeof(FileDriver), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { keysOnly }, null);

            DataDictionaryUser user = new DataDictionaryUser(name, false);
            DDDataDictionary dd = (DDDataDictionary)user.DataDictionary;
            DDFile customer = dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Code", 8 }, { "Name", 20 } });
            customer.Insert(1);
            DDKey key = new DDKey(customer);
            key.Label = "ByName";
            key.KeyType = KeyType.Index;
            customer.AddKey(key);
            foreach (DDField field in customer.Fields)
            {
                DDKeyComponent component = new DDKeyComponent(key);
                component.Field = field;
                component.Ascending = field.Label == "Code";
                key.KeyComponents.Add(component);
            }
            key.Insert(1);

            Assert.Equal(1, customer.DriverChangeList(newDriver).Values.Sum(changes => changes.Count));
            customer.FileDriver = newDriver;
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
            IPropertyConditionEvaluator code = customer.Fields[0];
            SearchCancelEventArgs e = new SearchCancelEventArgs();

            Assert.False(code.Evaluate("Characters", ">=", "7", e));
            Assert.True(code.Evaluate("Characters", "<=", "7", e));
            Assert.True(code.Evaluate("Characters", ">=", "3", e));
            Assert.False(code.Evaluate("Characters", "<=", "3", e));
            Assert.True(code.Evaluate("Characters", ">=", "5", e) && code.Evaluate("Characters", "<=", "5", e));
            user.Close();
        }
    }
}
