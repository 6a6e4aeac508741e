namespace Ixvira.SmartRevit.Models.AppStore
{
    /// <summary>
    /// A build of the dock itself, as the store lists it.
    /// </summary>
    public class Dock
    {
        public string Version { get; set; }

        public string RevitVersion { get; set; }

        public string InstallerUrl { get; set; }

        public string Description { get; set; }
    }
}
