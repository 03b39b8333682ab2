/*
 * Holds the designer-editable settings of an external function (path, entry point, name and
 * description) and leaves each subclass to turn them into a CodeDom type member. Only the name is
 * checked: its setter validates the new value and raises NameChanged after storing it.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.CodeDom;
using DevExpress.XtraReports.Design;

namespace DevExpress.XtraReports.UI {
    public abstract class ClaExternalFunctionBase {
        /// <summary>
        /// Subclasses build the member from the properties below.
        /// </summary>
        public abstract System.CodeDom.CodeTypeMember GenerateCodeMember();

        [
        Editor(typeof(DevExpress.XtraReports.Design.ClaExternalFunctionPathCollectionEditor), typeof(UITypeEditor))
        ]
        public string Path {
            get { return path; }
            set { path = value; }
        }
        [DisplayName("Entry point")]
        public string EntryPoint {
            get { return entryPoint; }
            set { entryPoint = value; }
        }

        public string Name {
            get { return name; }
            set {
                // Assigning the current value does nothing, with no validation and no event. Null
                // differs from the empty default, so assigning null reaches ValidateName and
                // throws.
                if(name != value) {
                    if(ValidateName(value)) {
                        name = value;
                        // Raised after the field is updated, so handlers see the new name.
                        OnNameChanged(EventArgs.Empty);
                    } else
                        throw new InvalidOperationException("Invalid Name");
                }
            }
        }
        [
        Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)),
        DisplayName("Description")]
        public string Description {
            get { return userDescription; }
            set { userDescription = value; }
        }
        /// <summary>
        /// Every field starts empty, so a new instance holds a Name that ValidateName would reject
        /// if it were assigned.
        /// </summary>
        private string path = string.Empty;
        private string entryPoint = string.Empty;
        private string name = string.Empty;
        private string userDescription = string.Empty;

        public event EventHandler NameChanged;
        protected virtual void OnNameChanged(EventArgs e) {
            if(NameChanged != null)
                NameChanged(this, e);
        }
        /// <summary>
        /// Requires a letter first, then only letters or digits. "Sum2" passes, "2Sum" fails on its
        /// first digit, and "my_func" fails on the underscore.
        /// </summary>
        private static bool ValidateName(string name) {
            if(string.IsNullOrEmpty(name))
                return false;
            if(!char.IsLetter(name, 0))
                return false;
            for(int i = 1; i < name.Length; i++)
                if(!char.IsLetterOrDigit(name, i))
                    return false;
            return true;
        }
    }
}
