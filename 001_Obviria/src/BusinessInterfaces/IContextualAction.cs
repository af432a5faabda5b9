using System;

namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// An action offered in a context menu for objects of FocusedType.
    /// </summary>
    public interface IContextualAction
    {
        Type FocusedType { get; }

        string Name { get; }

        /// <summary>
        /// The object the action will work on; false when it is refused.
        /// </summary>
        bool SetObject(object o);

        Action GetAction();
    }
}
