namespace Ixvira.SmartRevit.Models
{
    /// <summary>
    /// What the dock does when the store has a newer version of an installed tool. Stored in the
    /// registry by name.
    /// </summary>
    public enum UpdateAction
    {
        /// <summary>
        /// The tool is marked for update and the user starts it.
        /// </summary>
        Notify,
        /// <summary>
        /// Updates are installed at Revit's start.
        /// </summary>
        Auto,
        /// <summary>
        /// No update is offered; tools change only when they are installed again.
        /// </summary>
        Allow
    }
}
