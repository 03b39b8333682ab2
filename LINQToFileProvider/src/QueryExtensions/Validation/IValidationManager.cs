/*
 * Declares the validation handler delegates and the manager interface that attaches them to
 * records. Each delegate comes in a generic form, constrained to CGroup record types, and in a
 * non-generic form. The manager accepts record-level or column-level generic handlers for a given
 * record instance and reports, by record name, whether a validator exists.
 */
using Clarion;
using LINQToFileProvider.Language;

namespace LINQToFileProvider.QueryExtensions.Validation {
    #region Validation delegates

    public delegate void RecordValidationEventHandler<F>(object sender, RecordValidationEventArgs<F> arguments)
        where F : CGroup;

    public delegate void ColumnValidationEventHandler<F>(object sender, ColumnValidationEventArgs<F> arguments)
        where F : CGroup;

    public delegate void RecordValidationEventHandler(object sender, RecordValidationEventArgs arguments);

    public delegate void ColumnValidationEventHandler(object sender, ColumnValidationEventArgs arguments);

    #endregion

    #region Validation manager interface

    public interface IValidationManager : IRecordValidator {
        void AddValidation<F>(F recordToValidate, RecordValidationEventHandler<F> validation)
            where F : CGroup;

        void AddValidation<F>(F recordToValidate, ColumnValidationEventHandler<F> validation)
            where F : CGroup;

        bool HasValidator(string recordToValidateName);
    }

    #endregion
}
