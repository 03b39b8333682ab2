using System;
using System.ComponentModel;

namespace LINQToFileProvider.QueryExtensions
{
    using Clarion;
    using Clarion.RTL;

    /// <summary>
    /// Validation type descriptor
    /// </summary>
    public class CGroupTypeDescriptorValidator : CGroupTypeDescriptor, IDataErrorInfo
    {
        /// <summary>
        /// Validates a sample group instance and exposes the latest result as IDataErrorInfo.
        /// </summary>
        private Validation.IValidationManager valManager;
        private CGroup inst;
        /// <summary>
        /// Creates instance of validation type descriptor
        /// </summary>
        /// <param name="grpTp">Type of the group</param>
        /// <param name="inst">Instance of group</param>
        /// <param name="valManager">Validation manager</param>
        public CGroupTypeDescriptorValidator(Type grpTp, CGroup inst, Validation.IValidationManager valManager) : base(grpTp, inst)
        {
            this.valManager = valManager;
            this.inst = inst;
            this.inst.PropertyChanged += new PropertyChangedEventHandler(inst_PropertyChanged);
        }

        /// <summary>
        /// Revalidates the whole instance on any property change, replacing the previous result.
        /// </summary>
        void inst_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _DataErrorInfo = valManager.Validate(inst);
        }

        /// <summary>
        /// Holds the latest validation result; it is assigned only after the first property change
        /// of the instance.
        /// </summary>
        IDataErrorInfo _DataErrorInfo;

        /// <summary>
        /// Error messages
        /// </summary>
        public string Error
        {
            get { return _DataErrorInfo == null ? string.Empty : _DataErrorInfo.Error; }
        }

        /// <summary>
        /// Error message for specified column
        /// </summary>
        /// <param name="columnName">Column name</param>
        /// <returns>Error message</returns>
        public string this[string columnName]
        {
            // Returns the message for one column, taken from the most recent validation result.
            get { return _DataErrorInfo == null ? string.Empty : _DataErrorInfo[columnName]; }
        }
    }
}
