/*
 * Tests the report-writer classes. One test checks that the licence check refuses when no
 * licensing information is present. The other serializes an RWViewDescriptor to XML, hands it to
 * ViewUITypeEditor, edits the SchemaDlg it opens, and deserializes the returned XML to check which
 * values changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Clarion.Data;
using RWClasses;
using Xunit;

public class RWClassesTests
{
    [Fact]
    public void LicenceCheckRefusesWithoutLicensingInformation()
    {
        // Both calls are expected to fail here, whatever their flags.
        Assert.False(RWLic.IsValid(false));
        Assert.False(RWLic.IsValid(true, true));
    }

    [Fact]
    public void ViewEditorStoresTheDescriptorChosenInTheDialog()
    {
        var old = new RWViewDescriptor { File = "ORDERS", Order = "ORD:Date" };
        var sw = new StringWriter();
        new XmlSerializer(typeof(RWViewDescriptor)).Serialize(sw, old);

        // The dialog opens modally: a timer fills it in and presses OK.
        var timer = new Timer { Interval = 100 };
        bool seenOldFile = false;
        timer.Tick += delegate
        {
            // Each tick polls for the dialog, because EditValue blocks until the dialog closes.
            SchemaDlg dlg = Application.OpenForms.OfType<SchemaDlg>().FirstOrDefault();
            if (dlg == null)
                return;
            timer.Stop();
            TextBox[] boxes = dlg.Controls.OfType<TextBox>().ToArray();
            ComboBox file = dlg.Controls.OfType<ComboBox>().Single();
            // This records whether the dialog was filled from the descriptor passed in.
            seenOldFile = file.Text == "ORDERS";
            file.Text = "CUSTOMER";
            // The second text box receives the filter.
            boxes[1].Text = "CUS:City = 'Rome'";
            dlg.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
        };
        timer.Start();
        // The editor takes and returns the descriptor as an XML string, so it runs here with no
        // context or service provider.
        object result = new ViewUITypeEditor().EditValue(null, null, sw.ToString());

        Assert.True(seenOldFile);
        var view = (RWViewDescriptor)new XmlSerializer(typeof(RWViewDescriptor)).Deserialize(new StringReader((string)result));
        Assert.Equal("CUSTOMER", view.File);
        Assert.Equal("CUS:City = 'Rome'", view.Filter);
        // Order was not touched in the dialog, so its old value is carried through.
        Assert.Equal("ORD:Date", view.Order);
    }
}
