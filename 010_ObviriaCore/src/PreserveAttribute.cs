using System;

namespace Obviria.Core
{
    /// <summary>
    /// Asks the mobile linker to keep the members of a type that is only reached by reflection
    /// (JSON models). It changes nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}
