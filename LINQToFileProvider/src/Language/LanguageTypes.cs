using Clarion;
using Clarion.RTL;

namespace LINQToFileProvider.Language
{
    /// <summary>The part of a filter clause that the next member filled in goes to.</summary>
    internal enum ConditionSide
    {
        LeftSide,
        Clause,
        RightSide,
        MethodName,
        MethodParam
    }

    /// <summary>The kinds of filter clause: a comparison/operator, or a function call.</summary>
    internal enum ClarionFilterType
    {
        Condition,
        Method
    }

    /// <summary>The runtime's ERRORCODE() values the provider acts on.</summary>
    internal enum ErrorCode
    {
        NoError = ErrData.noError,
        FileNotFound = ErrData.fileNotFound,
        RecordNotAvailable = ErrData.noRecord,
        FileNotAvailable = ErrData.badKey,
        FileAlreadyOpen = ErrData.isOpen
    }

    /// <summary>How a query passes over the first records of its view before reading.</summary>
    internal interface SkipScenario
    {
        /// <returns>False when the view ran out of records while skipping.</returns>
        bool Skip(CView view, QueryScenario scenario);
    }
}
