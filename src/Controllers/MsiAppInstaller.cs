/*
 * Installs add-in packages delivered as MSI files. For each package the ProductName and
 * ProductVersion are read from the MSI database, a target folder under the install root is built
 * and checked, and the external MsiExtractor.exe unpacks the package there. After the extractor
 * exits, the code searches the target for .addin manifests, turns each manifest's Assembly entry
 * into a DLL path, has a reader build an app object from that DLL and passes the object to a
 * registrar. The static InstallApp, InstallApps and InstallAppsForUpdate check their input, run an
 * instance with the default reader and registrar, and raise their event; they report problems in
 * message boxes, while the methods taking a Session only write to the installer log. The batch
 * methods first record every package's folder, then run one extraction for all packages, and only
 * then read the extracted files, so that order must be kept.
 */
using Ac.Dock.Api.Interfaces;
using Ac.Dock.Api.Model.Apps;
using Ac.Gui.Forms;
using Ac.Mui;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Utils;
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Ixvira.SmartRevit.Controllers
{
    /// <summary>
    /// Instances hold only the MSI path used by the single-package InstallApp; the batch methods
    /// take their paths from the app objects, and the helpers and events are static and shared by
    /// all instances.
    /// </summary>
    public class MsiAppInstaller : IAppinstaller
    {
        /// <summary>
        /// Folder name placed between the install root and the host version in every target path
        /// that GetInstallFolder builds. It is a public static field, so changing it at runtime
        /// moves where later installs are extracted and where the folder check expects them.
        /// </summary>
        public static string FolderDockTools = "TOOLS 4 BIM";
        public static string FolderDockToolsAlternative = "Dock_Apps";
        /// <summary>
        /// Raised by the static InstallApp after the instance install returns and before the MSI is
        /// deleted. The instance method catches its own errors, so this fires even when nothing was
        /// registered.
        /// </summary>
        public static event Action<AppDescription> AppInstalled;
        /// <summary>
        /// Raised by the static InstallApps with the same list it was given, once the batch install
        /// returns.
        /// </summary>
        public static event Action<List<AppDescription>> AppsInstalled;
        /// <summary>
        /// Raised by the static InstallAppsForUpdate with only the apps that were read and
        /// registered, and only when that list has at least one entry.
        /// </summary>
        public static event Action<List<SmartRevitAppBase>> AppsUpdateInstalled;
        /// <summary>
        /// The package InstallApp installs, also its ProductName source when the app has no name;
        /// the list overloads read each app's own package instead. The parameterless constructor
        /// leaves it empty.
        /// </summary>
        string fullPathToMSI = "";
        /// <summary>
        /// Used by the batch paths. They read each package path from the app objects, so the field
        /// stays empty.
        /// </summary>
        public MsiAppInstaller()
        {
            
        }
        /// <summary>
        /// Stores the package path for the instance InstallApp without checking it; the static
        /// overload checks that the file exists before it calls this.
        /// </summary>
        public MsiAppInstaller(string fullPathToMSI)
        {
            this.fullPathToMSI = fullPathToMSI;
        }

        /// <summary>
        /// Single-package entry point: checks that the file exists, installs it with the default
        /// reader and registrar, notifies listeners, then deletes the MSI. Any exception, including
        /// one thrown by an AppInstalled handler, ends in a message box, and in that case the file
        /// is not deleted.
        /// </summary>
        public static void InstallApp(AppDescription app, string fullPathToMSI)
        {
            try
            {
                if (System.IO.File.Exists(fullPathToMSI))
                {
                    MsiAppInstaller installer = new MsiAppInstaller(fullPathToMSI);
                    installer.InstallApp(app, new ReadAppFromDtxController(), new RegisterAppToRegistryController());
                    if (AppInstalled != null)
                    {
                        AppInstalled(app);
                    }
                    // The package is removed only after the listeners have run. A missing file
                    // takes the else branch instead, so nothing is installed or deleted.
                    IOUtils.DeleteFile(fullPathToMSI);
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageInstallationFileNotFound", "Installation file:\n{0},\nwas not found"), fullPathToMSI));
                }
            }
            catch (Exception e)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), e.Message));
            }
        }

        /// <summary>
        /// Extracts the instance's MSI into its versioned folder and registers the first add-in
        /// whose DLL the reader accepts. Whether extraction worked is judged only by what appears
        /// in the folder afterwards. Every error is shown in a message box rather than thrown, so
        /// callers cannot tell success from failure.
        /// </summary>
        public void InstallApp(AppDescription appD, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController)
        {
            try
            {
                string appName = appD.AppName;

                // A blank AppName falls back to the MSI's ProductName, which is "." when that
                // property can't be read.
                if (string.IsNullOrWhiteSpace(appName))
                {
                    appName = GetAppName(fullPathToMSI);
                }
                // The version always comes from the MSI, even when the description supplies the
                // name, so two versions of one app extract to sibling folders such as
                // <base>\Tool\1.0 and <base>\Tool\2.0.
                string installVersionNumber = GetProductVersion(fullPathToMSI);

                // Throws when the name or version would place the folder outside the install base,
                // or when either contains a double quote. The outer catch then shows the message
                // and nothing is extracted.
                string folder = GetInstallFolder(appName, installVersionNumber);

               Process externalProcess = new Process();
                externalProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                externalProcess.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "MsiExtractor.exe";
                // The extractor gets two arguments, the quoted MSI path and the quoted target
                // folder, for example "<temp>\a.msi" "<base>\Tool\1.0". The quotes keep paths with
                // spaces as single arguments, which is why GetInstallFolder refuses quote
                // characters.
                externalProcess.StartInfo.Arguments = "\"" + fullPathToMSI + "\" " + "\"" + folder + "\"";
                // The runas verb requests elevation; it takes effect only when the process is
                // started through the shell.
                externalProcess.StartInfo.Verb = "runas";
                externalProcess.Start();
                // Blocks until the extractor exits, because the .addin search below reads the
                // files it wrote. The exit code is not read.
                externalProcess.WaitForExit();
                externalProcess.Dispose();
                // All subfolders are searched, so a manifest nested at any depth under the target
                // is found. If the extractor never created the folder, this throws and the outer
                // catch reports it.
                string[] addinFiles = Directory.GetFiles(folder, "*.addin", SearchOption.AllDirectories);
                if (addinFiles != null && addinFiles.Count() > 0)
                {
                    foreach (string addinFile in addinFiles)
                    {
                        try
                        {
                            string assemblyFileName;
                            using (XmlReader reader = XmlReader.Create(addinFile))
                                assemblyFileName = AppsController.RetrieveXmlElementValue(reader, "Assembly").Split('\\').Last();
                            string folderAddin = Path.GetDirectoryName(addinFile);
                            var files = Directory.GetFiles(folderAddin, assemblyFileName, SearchOption.AllDirectories);
                            if (files != null && files.Length > 0)
                            {
                                // When several copies match, the one with the shortest full path
                                // string wins. For example, <dir>\Tool.dll is chosen over
                                // <dir>\old\Tool.dll.
                                files = files.OrderBy(x => x.Length).ToArray();
                                SmartRevitAppBase dllApp = appReaderController.ReadApp(appD, files[0]);
                                if (dllApp != null)
                                {
                                    appRegisterController.RegisterApp(dllApp);
                                    // Stops after the first manifest whose DLL the reader accepts,
                                    // so this path registers at most one app per package. A null
                                    // result moves on to the next manifest.
                                    break;
                                }
                            }
                            else
                            {
                                // The missing assembly is reported, and the loop continues with
                                // the next manifest.
                                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, assemblyFileName));
                            }
                        }
                        catch (Exception ee)
                        {
                            // An error in one manifest, such as XML that can't be read, is
                            // reported, and the next manifest is still tried.
                            ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ee.Message));
                        }
                    }
                }
                else
                {
                    // Reached when extraction left no .addin file anywhere in the target, so
                    // nothing is registered.
                    ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, folder));
                }
            }
            catch (Exception e)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), e.Message));
            }
        }

        /// <summary>
        /// Batch entry point: it goes ahead when at least one app's temporary MSI exists, and then
        /// passes on the whole list, including entries whose file is missing. A null list, an empty
        /// list and a list with no existing files all give the same "no installation files"
        /// message.
        /// </summary>
        public static void InstallApps(List<AppDescription> apps)
        {
            try
            {
                if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                {
                    if (apps.Any(x => IOUtils.FileExists(x.InstallTempFilePath)))
                    {
                        MsiAppInstaller installer = new MsiAppInstaller();
                        installer.InstallApps(apps, new ReadAppFromDtxController(), new RegisterAppToRegistryController());
                        // Listeners get the input list whatever happened, since the instance
                        // method reports its own failures and does not rethrow.
                        if (AppsInstalled != null) AppsInstalled(apps);
                    }
                    else
                    {
                        ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"));
                    }
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"));
                }
            }
            catch (Exception e)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), e.Message));
            }
        }

        /// <summary>
        /// Update variant of InstallApps that may run while a progress window is visible. It sets
        /// the status text before installing, and it hides that window before each message box. Its
        /// messages use WinForms error boxes with a localized title rather than the modal helper.
        /// </summary>
        public static void InstallAppsForUpdate(List<AppDescription> apps)
        {
            try
            {
                if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                {

                    if (apps.Any(x => IOUtils.FileExists(x.InstallTempFilePath)))
                    {
                        if (Ac.Gui.Forms.Progress.IsShown)
                        {
                            Ac.Gui.Forms.Progress.SetStatus(Ac.Mui.Localization.GetString("labelInstallingdAppsForUpdate", "Installing apps for update"));
                        }
                        MsiAppInstaller installer = new MsiAppInstaller();
                        // Holds only the apps that were registered. If a failure occurs midway, it
                        // still holds the apps registered before that failure.
                        List<SmartRevitAppBase> installedApps = installer.InstallAppsForUpdate(apps, new ReadAppFromDtxController(), new RegisterAppToRegistryController());
                        if (CollectionUtils.IsNullOrEmptyIList(installedApps) == false)
                        {
                            if (AppsUpdateInstalled != null) AppsUpdateInstalled(installedApps);
                        }
                    }
                    else
                    {
                        if (Ac.Gui.Forms.Progress.IsShown)
                        {
                            Ac.Gui.Forms.Progress.Hide();
                        }
                        System.Windows.Forms.MessageBox.Show(Ac.Mui.Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"), Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                else
                {
                    if (Ac.Gui.Forms.Progress.IsShown)
                    {
                        Ac.Gui.Forms.Progress.Hide();
                    }
                    System.Windows.Forms.MessageBox.Show(Ac.Mui.Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"), Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            catch (Exception e)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                System.Windows.Forms.MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), e.Message), Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Installs several MSIs with a single extractor run. The first loop works out each app's
        /// folder, appends that app's pair of quoted arguments and stores the folder in
        /// InstallPathFinal. The second loop runs after the extractor exits and reads each folder's
        /// manifests. Unlike the single-package path, every manifest whose DLL is found is read,
        /// and it is registered whenever the reader returns an app.
        /// </summary>
        public void InstallApps(List<AppDescription> apps, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController)
        {
            try
            {
                // One process object serves all packages. Its Arguments string grows by one quoted
                // pair per app; for example, two apps give "a.msi" "F1" "b.msi" "F2".
                Process externalProcess = new Process();
                externalProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                externalProcess.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "MsiExtractor.exe";
                foreach (AppDescription app in apps)
                {
                    string appName = app.AppName;
                    if (string.IsNullOrWhiteSpace(appName))
                    {
                        appName = GetAppName(app.InstallTempFilePath);
                    }
                    string installVersionNumber = GetProductVersion(app.InstallTempFilePath);

                    // If GetInstallFolder rejects any one app, the exception goes to the outer
                    // catch before the extractor starts, so no package in the batch is extracted.
                    string folder = GetInstallFolder(appName, installVersionNumber);
                    // An empty Arguments string marks the first pair, which needs no leading
                    // space.
                    if (string.IsNullOrWhiteSpace(externalProcess.StartInfo.Arguments))
                    {
                        externalProcess.StartInfo.Arguments = "\"" + app.InstallTempFilePath + "\" " + "\"" + folder + "\"";
                    }
                    else
                    {
                        externalProcess.StartInfo.Arguments += " " + "\"" + app.InstallTempFilePath + "\" " + "\"" + folder + "\"";
                    }
                    // The second loop reads this value back, so it must be set before extraction.
                    // It also stays on the description, so the caller can see it.
                    app.InstallPathFinal = folder;
                }
                externalProcess.StartInfo.Verb = "runas";
                externalProcess.Start();
                externalProcess.WaitForExit();
                externalProcess.Dispose();
                if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                {
                    foreach (AppDescription app in apps)
                    {
                        if (app != null)
                        {
                            string appName = app.AppName;
                            if (string.IsNullOrWhiteSpace(appName))
                            {
                                appName = GetAppName(app.InstallTempFilePath);
                            }
                            // If the extractor did not create this folder, this throws. The outer
                            // catch then ends the method, so the apps after this one are not
                            // processed.
                            string[] addinFiles = Directory.GetFiles(app.InstallPathFinal, "*.addin", SearchOption.AllDirectories);
                            if (addinFiles != null && addinFiles.Count() > 0)
                            {
                                try
                                {
                                    foreach (string addinFile in addinFiles)
                                    {


                                        string dllPath;
                                        using (XmlReader reader = XmlReader.Create(addinFile))
                                            dllPath = AppsController.RetrieveXmlElementValue(reader, "Assembly");
                                        string folderAddin = Path.GetDirectoryName(addinFile);
                                        // The search only shows that a matching file exists. The
                                        // DLL that is read is the manifest folder combined with
                                        // the Assembly value, not the file the search found.
                                        var files = Directory.GetFiles(folderAddin, dllPath, SearchOption.AllDirectories);
                                        if (files != null && files.Length > 0)
                                        {
                                            // A leading ".\" of the manifest's Assembly value is
                                            // dropped before combining it with the manifest
                                            // folder. For example, ".\Tool.dll" becomes "Tool.dll";
                                            // a plain "Tool.dll" stays as it is.
                                            dllPath = dllPath.StartsWith(".\\") ? dllPath.Substring(2, dllPath.Length - 2) : dllPath;
                                            string fullPathToDll = Path.Combine(folderAddin, dllPath);
                                            // The app description and the DLL path go to the
                                            // reader; a null result skips registration without a
                                            // message.
                                            SmartRevitAppBase dllApp = appReaderController.ReadApp(app, fullPathToDll);
                                            if (dllApp != null)
                                                appRegisterController.RegisterApp(dllApp);
                                        }
                                        else
                                        {
                                            // Reported for each manifest; the loop continues with
                                            // the next one.
                                            ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, dllPath));
                                        }
                                    }
                                }
                                catch (Exception ee)
                                {
                                    ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ee.Message));
                                    // This break leaves the loop over apps, so an error in one
                                    // app's manifests means no later app in the list is
                                    // registered.
                                    break;
                                }
                            }
                            else
                            {
                                // No manifest was extracted for this app; the message is shown and
                                // the next app is processed.
                                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, app.InstallPathFinal));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), e.Message));
            }
        }

        /// <summary>
        /// Same two-phase extraction and registration as InstallApps, plus progress updates and a
        /// result list. The list is created before the try, so apps registered before an exception
        /// are still returned; an empty list means nothing was registered.
        /// </summary>
        public  List<SmartRevitAppBase> InstallAppsForUpdate(List<AppDescription> apps, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController)
        {
            List<SmartRevitAppBase> installedApps = new List<SmartRevitAppBase>();
            try
            {
                Process externalProcess = new Process();
                externalProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                externalProcess.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "MsiExtractor.exe";
                foreach (AppDescription app in apps)
                {
                    string appName = app.AppName;
                    if (string.IsNullOrWhiteSpace(appName))
                    {
                        appName = GetAppName(app.InstallTempFilePath);
                    }
                    string versionNumber = GetProductVersion(app.InstallTempFilePath);
                    string folder = GetInstallFolder(appName, versionNumber);
                    if (string.IsNullOrWhiteSpace(externalProcess.StartInfo.Arguments))
                    {
                        externalProcess.StartInfo.Arguments = "\"" + app.InstallTempFilePath + "\" " + "\"" + folder + "\"";
                    }
                    else
                    {
                        externalProcess.StartInfo.Arguments += " " + "\"" + app.InstallTempFilePath + "\" " + "\"" + folder + "\"";
                    }
                    app.InstallPathFinal = folder;
                }
                externalProcess.StartInfo.Verb = "runas";
                externalProcess.Start();
                externalProcess.WaitForExit();
                externalProcess.Dispose();
                if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                {
                    foreach (AppDescription app in apps)
                    {
                        if (app != null)
                        {
                            string appName = app.AppName;
                            if (string.IsNullOrWhiteSpace(appName))
                            {
                                appName = GetAppName(app.InstallTempFilePath);
                            }

                            if(Ac.Gui.Forms.Progress.IsShown == true)
                            {
                                // Shows which app is being processed; the text is cleared after
                                // the loop over apps ends.
                                Ac.Gui.Forms.Progress.SetComment(string.Format(Localization.GetString("labelInstallingApp", "Installing {0} app"), appName));
                            }

                            string[] addinFiles = Directory.GetFiles(app.InstallPathFinal, "*.addin", SearchOption.AllDirectories);
                            if (addinFiles != null && addinFiles.Count() > 0)
                            {
                                try
                                {
                                    foreach (string addinFile in addinFiles)
                                    {
                                        string dllPath;
                                        using (XmlReader reader = XmlReader.Create(addinFile))
                                            dllPath = AppsController.RetrieveXmlElementValue(reader, "Assembly");
                                        string folderAddin = Path.GetDirectoryName(addinFile);
                                        var files = Directory.GetFiles(folderAddin, dllPath, SearchOption.AllDirectories);
                                        if (files != null && files.Length > 0)
                                        {
                                            // Same ".\" strip as in InstallApps:
                                            // ".\Tool.dll" becomes "Tool.dll", which is joined to
                                            // the folder that holds the .addin file.
                                            dllPath = dllPath.StartsWith(".\\") ? dllPath.Substring(2, dllPath.Length - 2) : dllPath;
                                            string fullPathToDll = Path.Combine(folderAddin, dllPath);
                                            SmartRevitAppBase dllApp = appReaderController.ReadApp(app, fullPathToDll);
                                            if (dllApp != null)
                                            {
                                                appRegisterController.RegisterApp(dllApp);
                                                // An app is added only after RegisterApp returns, so
                                                // an app whose registration throws is not in the
                                                // list, and the caller does not raise the update
                                                // event for it.
                                                installedApps.Add(dllApp);
                                            }
                                        }
                                        else
                                        {
                                            if (Ac.Gui.Forms.Progress.IsShown == true)
                                            {
                                                Ac.Gui.Forms.Progress.Hide();
                                            }
                                            // The progress window is hidden first, then a missing
                                            // assembly is reported for this manifest, and the next
                                            // manifest is still tried.
                                            System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, dllPath), Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                        }
                                    }
                                }
                                catch (Exception ee)
                                {
                                    if (Ac.Gui.Forms.Progress.IsShown == true)
                                    {
                                        Ac.Gui.Forms.Progress.Hide();
                                    }
                                    System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ee.Message), Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                    // As in InstallApps, this break ends the loop over all apps,
                                    // not just this app's manifests.
                                    break;
                                }

                            }
                            else
                            {
                                if (Ac.Gui.Forms.Progress.IsShown == true)
                                {
                                    Ac.Gui.Forms.Progress.Hide();
                                }
                                // The extracted folder held no manifest, so this app adds nothing
                                // to the result.
                                System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, app.InstallPathFinal), Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            }
                        }
                    }
                    if (Ac.Gui.Forms.Progress.IsShown == true)
                    {
                        // Reached after the app loop finishes or is left by break; an exception
                        // that reaches the outer catch hides the window instead.
                        Ac.Gui.Forms.Progress.SetComment("");
                    }
                }
            }
            catch (Exception e)
            {
                if (Ac.Gui.Forms.Progress.IsShown == true)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                // Errors before or during extraction also land here. The list returned below then
                // holds whatever was registered before the error.
                System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), e.Message), Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            return installedApps;
        }

        /// <summary>
        /// Returns the ProductName of the MSI, or "." if the file or the property can't be read.
        /// </summary>
        private static string GetAppName(string fullPathtoMSi)
        {
            return GetPropertyFromMSI(fullPathtoMSi, "ProductName");
        }

        /// <summary>
        /// Returns the ProductVersion, for example "1.2.0", with the same "." fallback. A "."
        /// version makes GetInstallFolder resolve to the app folder itself: &lt;base&gt;\Tool\.
        /// normalizes to &lt;base&gt;\Tool, which is still inside the base and is accepted.
        /// </summary>
        private static string GetProductVersion(string fullPathtoMSi)
        {
            return GetPropertyFromMSI(fullPathtoMSi, "ProductVersion");
        }

        /// <summary>
        /// Builds &lt;install root&gt;\FolderDockTools\&lt;host
        /// version&gt;\&lt;appName&gt;\&lt;version&gt;. It refuses a result that contains a double
        /// quote, or that lies outside the &lt;install root&gt;\FolderDockTools\&lt;host
        /// version&gt; base once normalized.
        /// </summary>
        private static string GetInstallFolder(string appName, string versionNumber)
        {
            string baseFolder = System.IO.Path.Combine(SettingsModel.GetRooFolderForInstall(), FolderDockTools, ApplicationControllers.CurrentRevitVersion);
            // Path.Combine drops everything before a rooted part. For example, appName "D:\x"
            // yields "D:\x\1.0", and the prefix check below rejects that, just as it rejects ".."
            // segments that climb out of the base.
            string folder = System.IO.Path.Combine(baseFolder, appName, versionNumber).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The added separator makes the prefix test match whole folder names. With base
            // "...\V", appName "..\Vx" normalizes to "...\Vx\1.0", which starts with "...\V" but
            // not with "...\V\", so it is rejected.
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullFolder = Path.GetFullPath(folder);
            // The comparison ignores case, as Windows paths do. For example, appName "." with
            // version "." gives <base>\.\., which normalizes to the base itself without the
            // trailing separator, so it is rejected and the install throws.
            if (folder.IndexOf('"') >= 0 || !fullFolder.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException(string.Format("Installation folder '{0}' is not located inside '{1}'", fullFolder, fullBase));
            }
            // The string is returned without normalization, so a "." version keeps its trailing
            // "\." in the extractor argument and in InstallPathFinal.
            return folder;
        }

        /// <summary>
        /// Reads one value from the MSI's Property table through the Windows Installer database
        /// API, opened read-only. Every failure, from a missing file to a failed query, is
        /// swallowed and leaves the "." default; a property that is not in the table also leaves
        /// it.
        /// </summary>
        private static string GetPropertyFromMSI(string fullPathtoMSi, string propertyName)
        {
            string value = ".";
            try
            {
                using (var db = new Database(fullPathtoMSi, DatabaseOpenMode.ReadOnly))
                {
                    var query = string.Format("SELECT Value FROM Property WHERE Property='{0}'", propertyName);
                    using (var view = db.OpenView(query))
                    {
                        view.Execute();
                        var record = view.Fetch();
                        if (record != null)
                        {
                            // Record fields are numbered from 1, so field 1 is the Value column
                            // named in the query.
                            value = record.GetString(1);
                        }
                    }
                }
            }
            catch
            {

            }

            return value;
        }

        /// <summary>
        /// Deployment entry point that runs with a Windows Installer session. It reads the *.xml
        /// files directly inside folder, without subfolders, and runs ProceedOptions on the first
        /// file that deserializes to InstallOptions. Files that fail or give null are logged, and
        /// the next file is tried. Errors are caught and only logged, so with a null session they
        /// pass without trace.
        /// </summary>
        public static void InstallAppsFromMsiFilesInFolder(Session session, string folder)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(folder) == false && System.IO.Directory.Exists(folder))
                {
                    // The order of the files is whatever Directory.GetFiles returns, which decides
                    // which valid configuration is applied first.
                    var files = System.IO.Directory.GetFiles(folder, "*.xml");
                    if (files != null && files.Length > 0)
                    {
                        foreach (var file in files)
                        {
                            if (session != null)
                            {
                                session.Log(string.Format("TOOlS4BIM DOCK : Trying to read installation configuration file:{0}", file));
                            }
                            try
                            {
                                InstallOptions opt = XmlSerializerUtils.DeserializeXmlFromPath(typeof(InstallOptions), file) as InstallOptions;
                                if (opt != null)
                                {
                                    opt.ProceedOptions(session, file);
                                    // Stops after the first configuration that was applied without
                                    // error. If ProceedOptions throws, the catch below logs it and
                                    // the next file is tried.
                                    break;
                                }
                                else
                                {
                                    if (session != null)
                                    {
                                        session.Log(string.Format("ERROR : Could not open installation configuration file {0}", file));
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                if (session != null)
                                {
                                    session.Log(string.Format("ERROR : Could not open installation configuration file {0}. Error message:\n{1}.\nStack trace:\n{2}", file, e.Message, e.StackTrace));
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (session != null)
                    {
                        session.Log(string.Format("ERROR : Installation call directory '{0}' could not be found", folder));
                    }
                }
            }
            catch (Exception e)
            {
                if (session != null)
                {
                    session.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", e.Message, e.StackTrace));
                }
            }
        }

        /// <summary>
        /// Deployment variant driven by App entries. The name and version always come from each
        /// App's FinalLocation MSI, and a package whose name or folder can't be worked out is
        /// logged and left out, so the rest still install. After one extraction run, each recorded
        /// folder's manifests are read with ReadAppForDeployment, the App's favorites and ribbon
        /// flags are copied onto the result, and it is registered with the session attached.
        /// </summary>
        public void InstallApps(List<App> appsMsiFiles, ReadAppFromDtxController appReaderController, RegisterAppToRegistryController appRegisterController, Session session = null)
        {
            try
            {
                List<Tuple<App, string>> appFolders = new List<Tuple<App, string>>();
                string argumentOfExtractionProcess = "";
                foreach (var app in appsMsiFiles)
                {
                    try
                    {
                        string appName = GetAppName(app.FinalLocation);
                        if (appName.EndsWith(" " + ApplicationControllers.CurrentRevitVersion))
                        {
                            // Removes the host version suffix from the product name. For example,
                            // "Tool 24" with current version "24" becomes "Tool". Replace removes
                            // every occurrence, so "Tool 24 Pro 24" becomes "Tool Pro".
                            appName = appName.Replace(" " + ApplicationControllers.CurrentRevitVersion, "");
                        }
                        string installVersionNumber = GetProductVersion(app.FinalLocation);
                        string folder = GetInstallFolder(appName, installVersionNumber);

                        if (string.IsNullOrWhiteSpace(argumentOfExtractionProcess))
                        {
                            argumentOfExtractionProcess = "\"" + app.FinalLocation + "\" " + "\"" + folder + "\"";
                        }
                        else
                        {
                            argumentOfExtractionProcess += " " + "\"" + app.FinalLocation + "\" " + "\"" + folder + "\"";
                        }
                        // Each App is paired with its folder. Only apps added here were given
                        // extractor arguments, so the arguments and this list stay in step.
                        appFolders.Add(new Tuple<App, string>(app, folder));
                    }
                    catch (Exception e)
                    {
                        if (session != null)
                        {
                            session.Log(string.Format("ERROR TOOlS4BIM DOCK : App read error message:\n{0}.\nStack trace:\n{1}", e.Message, e.StackTrace));
                        }
                    }
                 }
                {

                    // When no package could be resolved, the extractor is not started at all.
                    if (CollectionUtils.IsNullOrEmptyIList(appFolders) == false)
                    {
                        Process externalProcess = new Process();
                        {
                            externalProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            externalProcess.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "MsiExtractor.exe";

                            if (session != null)
                            {
                                session.Log(string.Format("TOOlS4BIM DOCK : Starting extraction process {0}", externalProcess.StartInfo.FileName));
                            }

                            // Holds the pairs built in the loop above, one quoted MSI path and one
                            // quoted folder per resolved App.
                            externalProcess.StartInfo.Arguments = argumentOfExtractionProcess;
                        }
                        externalProcess.StartInfo.Verb = "runas";
                        externalProcess.Start();
                        externalProcess.WaitForExit();
                        externalProcess.Dispose();

                        if (session != null)
                        {
                            session.Log("TOOlS4BIM DOCK : Extraction process completed");
                        }

                        if (CollectionUtils.IsNullOrEmptyIList(appFolders) == false)
                        {
                            foreach (var item in appFolders)
                            {
                                try
                                {
                                    if (session != null)
                                    {
                                        session.Log(string.Format("TOOlS4BIM DOCK : Analyzing app directory : {0}", item.Item2));
                                    }

                                    // The folder is checked before the search, so a package the
                                    // extractor did not unpack is logged instead of making
                                    // Directory.GetFiles throw.
                                    if (System.IO.Directory.Exists(item.Item2))
                                    {
                                        if (session != null)
                                        {
                                            session.Log(string.Format("TOOlS4BIM DOCK : App directory exist: {0}", item.Item2));
                                        }
                                        string[] addinFiles = Directory.GetFiles(item.Item2, "*.addin", SearchOption.AllDirectories);
                                        if (addinFiles != null && addinFiles.Count() > 0)
                                        {
                                            try
                                            {
                                                foreach (string addinFile in addinFiles)
                                                {
                                                    if (session != null)
                                                    {
                                                        session.Log(string.Format("TOOlS4BIM DOCK : App Addin file found: {0}", addinFile));
                                                    }
                                                    string dllPath;
                                                    using (XmlReader reader = XmlReader.Create(addinFile))
                                                        dllPath = AppsController.RetrieveXmlElementValue(reader, "Assembly");
                                                    string folderAddin = Path.GetDirectoryName(addinFile);
                                                    // As in the other batch paths, this search only
                                                    // confirms that the file exists; the path that is
                                                    // read is built below from the Assembly value.
                                                    var files = Directory.GetFiles(folderAddin, dllPath, SearchOption.AllDirectories);
                                                    if (files != null && files.Length > 0)
                                                    {
                                                        // Same ".\" strip: ".\Tool.dll" becomes
                                                        // "Tool.dll", which is then combined with the
                                                        // manifest's folder.
                                                        dllPath = dllPath.StartsWith(".\\") ? dllPath.Substring(2, dllPath.Length - 2) : dllPath;
                                                        string fullPathToDll = Path.Combine(folderAddin, dllPath);

                                                        if (session != null)
                                                        {
                                                            session.Log(string.Format("TOOlS4BIM DOCK : Reading app data: {0}", fullPathToDll));
                                                        }

                                                        // The deployment reader takes the DLL path and the
                                                        // session, not a description.
                                                        SmartRevitAppBase dllApp = appReaderController.ReadAppForDeployment(fullPathToDll,session);
                                                        if (dllApp != null)
                                                        {
                                                            // The visibility choices from the App entry replace
                                                            // whatever the reader set.
                                                            dllApp.IsVisibleInAppWindow = item.Item1.IncludeInFavoriteToolsTab;
                                                            dllApp.IsVisibleInRevitRibbon = item.Item1.IncludeInRibbonMenu;

                                                            if (session != null)
                                                            {
                                                                session.Log(string.Format("TOOlS4BIM DOCK : Registering app {0}", dllApp.AppName));
                                                            }
                                                            // The registrar's session is set before each
                                                            // registration, so its logging goes to the same
                                                            // installer log.
                                                            appRegisterController.session = session;
                                                            appRegisterController.RegisterApp(dllApp);
                                                        }
                                                        else
                                                        {
                                                            if (session != null)
                                                            {
                                                                session.Log(string.Format("TOOlS4BIM DOCK : App could not be read {0}", item.Item1.FinalLocation));
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (session != null)
                                                        {
                                                            session.Log(string.Format("TOOlS4BIM DOCK : Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found.", item.Item1.File, dllPath));
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // An error in one manifest skips only the rest of
                                                // that app's manifests; the loop goes on with the
                                                // next app, with no break as in the interactive
                                                // paths.
                                                if (session != null)
                                                {
                                                    session.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", e.Message, e.StackTrace));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (session != null)
                                            {
                                                session.Log(string.Format("ERROR : Extracted app:\n{0},\n'addin' file was not found in:\n{1}", item.Item1.File, item.Item2));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (session != null)
                                        {
                                            session.Log(string.Format("ERROR : Extracted app:\n{0},\nfiles were not found in:\n{1}", item.Item1.File, item.Item2));
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    if (session != null)
                                    {
                                        // Errors outside the manifest loop, such as a folder
                                        // search that fails, are logged, and the next app is still
                                        // handled.
                                        session.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", e.Message, e.StackTrace));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (session != null)
                {
                    // Catches anything else, for example a failure to start the extractor, so a
                    // deployment caller never gets an exception from this method.
                    session.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", e.Message, e.StackTrace));
                }
            }
        }
    }
}
