/*
 * Exception that carries only a caller-supplied message, which it passes unchanged to
 * System.Exception.
 */
using System;

namespace Clarion
{
    public class UncompatibleTypesForContentAssignmentException : System.Exception
    {
        public UncompatibleTypesForContentAssignmentException(string strMessage)
            : base(strMessage)
        {
        }
    }
}
