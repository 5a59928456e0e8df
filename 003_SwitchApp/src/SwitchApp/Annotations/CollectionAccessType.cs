using System;

namespace SwitchApp.Annotations
{
    /// <summary>
    /// Specifies the type of collection access
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// UpdatedContent includes the ModifyExistingContent bit, so its value is 6.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4,
    }
}
