/*
 * Tests ClarionDataSourceDesigner.GetFilesList over a project model built in memory. OpenProject
 * makes a Customer FILE with prefix CUS, a primary key on CUS:ID and a record holding ID and Name,
 * then registers it as the parse result of a compile item in a new current project. GetFilesList
 * takes a file name and a field selection and returns, for each file, its prefixed fields with
 * their types and checked flags, whether the file is checked, and its primary key fields. The
 * second test adds a second file with the same name before listing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Web.UI;
using DorbeVo.ClarionNet.Web;
using DorbeVo.ClarionNet.Web.Design;
using DorbeVo.Common.Parser.Ast;
using DorbeVo.Common.Parser.IDE.Ast;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Project;
using Xunit;

namespace DorbeVo.Clarion.Design.Tests
{
    // The web data source designer over the FILEs of the IDE's current project.
    public class DataSourceDesignerTests
    {
        //   Customer FILE,PRE(CUS)
        //   IdKey      KEY(CUS:ID),PRIMARY
        //   RECORD     RECORD
        //   ID           LONG
        //   Name         STRING(20)
        //   END END
        static void OpenProject()
        {
            // The file is named Customer with prefix CUS; the key's true flag marks it as primary,
            // on CUS:ID.
            ClaClass file = new ClaClass(ClarionType.File, "ASP", "Customer", "CUS");
            file.Fields.Add(new ClaKeyField("IdKey", true, "CUS:ID"));
            ClaClass record = new ClaClass(ClarionType.Record, "ASP", "RECORD", null);
            // The field types are given as type names; the assertions read System.Int32 back as
            // typeof(int).
            record.Fields.Add(new ClaField("ID", new ClaReturnType("System.Int32")));
            record.Fields.Add(new ClaField("Name", new ClaReturnType("Clarion.ClaString")));
            file.InnerClasses.Add(record);
            ClaCompilationUnit unit = new ClaCompilationUnit();
            unit.Classes.Add(file);

            // A new project replaces any current one, so items added by an earlier test are gone.
            Project project = new Project();
            project.Items.Add(new ProjectItem(ItemType.Compile, "customer.clw"));
            ProjectService.CurrentProject = project;
            // The parse result is registered under the same name as the project item, which is how
            // the designer reaches the FILE through the project.
            ParserService.RegisterParseInformation("customer.clw", unit);
        }

        // The designer itself needs the ASP.NET design-time host, which Mono does not implement;
        // its file list runs without it.
        [Fact]
        public void FilesOfTheProjectAndTheChosenFields()
        {
            OpenProject();
            // The selection "cus:name" is written in lower case yet checks CUS:Name, so matching
            // ignores letter case.
            var files = ClarionDataSourceDesigner.GetFilesList("Customer", "cus:name");
            ClarionDataSourceDesigner.FileStructureInfo customer = files["Customer"];
            // Field names come back as prefix, colon and field name, in the record's order.
            Assert.Equal(new[] { "CUS:ID", "CUS:Name" }, customer.Fields.Keys);
            Assert.Equal(typeof(int), customer.Fields["CUS:ID"].DataType);
            Assert.True(customer.Fields["CUS:Name"].Checked);
            // The file itself stays unchecked although one of its fields is checked.
            Assert.False(customer.Checked);
            Assert.Equal(new[] { "CUS:ID" }, customer.PrimaryKey);
        }

        [Fact]
        public void TwoAspFilesOfOneShortNameListTheFirst()
        {
            OpenProject();
            // A second file with the same name Customer, but prefix CU2 and a single Code field.
            ClaClass file = new ClaClass(ClarionType.File, "ASP", "Customer", "CU2");
            ClaClass record = new ClaClass(ClarionType.Record, "ASP", "RECORD", null);
            record.Fields.Add(new ClaField("Code", new ClaReturnType("Clarion.ClaString")));
            file.InnerClasses.Add(record);
            ClaCompilationUnit unit = new ClaCompilationUnit();
            unit.Classes.Add(file);
            ((Project)ProjectService.CurrentProject).Items.Add(new ProjectItem(ItemType.Compile, "customer2.clw"));
            ParserService.RegisterParseInformation("customer2.clw", unit);

            // With "*" the Customer entry still lists CUS:ID and CUS:Name, so the first registered
            // file wins the shared name.
            var files = ClarionDataSourceDesigner.GetFilesList("Customer", "*");
            Assert.Equal(new[] { "CUS:ID", "CUS:Name" }, files["Customer"].Fields.Keys);
        }
    }
}
