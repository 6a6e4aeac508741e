// Stand-in for Revit's ControlledApplication (RevitAPI.dll, Autodesk.Revit.ApplicationServices): the
// host's version number, as the stand-in UIControlledApplication was created with it.
namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        private readonly string versionNumber;

        internal ControlledApplication(string versionNumber)
        {
            this.versionNumber = versionNumber;
        }

        public string VersionNumber
        {
            get { return versionNumber; }
        }
    }
}
