/*
 * Declares two marker attributes: one carries an optional reason text, and using the other raises
 * an obsolete warning.
 */
using System;
namespace Obviria.Core
{
    public class MustRefactorAttribute : Attribute
    {
        public string Reason { get; }

        public MustRefactorAttribute(string reason = null)
        {
            Reason = reason;
        }
    }

    [Obsolete("Performance Warning Here")]
    public class PerformanceWarning : Attribute {
    }
}
