using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Ac.AppApi.Models.Menu;
using Ac.Dock.Api.Interfaces;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Utils;
using Microsoft.Deployment.WindowsInstaller;

namespace Ixvira.SmartRevit.Controllers
{
    /// <summary>
    /// Reads a tool from its folder: its own description is the XML file "&lt;assembly
    /// name&gt;.dtx" beside its assembly (see AppDtx).
    /// </summary>
    public class ReadAppFromDtxController : IReadAppFromDisk
    {
        /// <summary>
        /// Fills app in place when it already is a tool model (a tool read back from the
        /// registry); otherwise makes a new tool model that keeps the store entry's state, licence
        /// type, group, help and description. Identity and version always come from the tool's
        /// description, which must exist.
        /// </summary>
        public SmartRevitAppBase ReadApp(AppDescription app, string assemblyPath)
        {
            AppDtx dtx = ReadDtx(assemblyPath);
            if (dtx == null)
            {
                throw new FileNotFoundException("The tool's description was not found", Path.ChangeExtension(assemblyPath, ".dtx"));
            }

            SmartRevitAppBase tool = app as SmartRevitAppBase;
            if (tool == null)
            {
                tool = new SmartRevitAppModel();
                if (app != null)
                {
                    tool.State = app.State;
                    tool.AppCommerceType = app.AppCommerceType;
                    tool.ToolGroup = app.ToolGroup;
                    tool.HelpUrl = app.HelpUrl;
                    tool.Description = app.Description;
                }
                else
                {
                    tool.AppCommerceType = dtx.AppCommerceType;
                    tool.ToolGroup = dtx.ToolGroup;
                }
            }

            tool.AppGUID = dtx.AppGUID;
            tool.AppName = dtx.AppName;
            tool.AppShortName = dtx.AppShortName;
            tool.Version = dtx.Version;
            if (string.IsNullOrWhiteSpace(tool.HelpUrl))
            {
                tool.HelpUrl = dtx.HelpUrl;
            }
            if (string.IsNullOrWhiteSpace(tool.Description))
            {
                tool.Description = dtx.Description;
            }
            tool.RevitVersion = ApplicationControllers.CurrentRevitVersion;
            tool.AppLocation = Path.GetDirectoryName(assemblyPath);
            tool.AppConfigLocation = tool.AppLocation;
            tool.AssemblyName = Path.GetFileName(assemblyPath);
            return tool;
        }

        /// <summary>
        /// A tool installed by a deployment has no store entry; all it knows comes from its own
        /// description. Null when that cannot be read.
        /// </summary>
        public SmartRevitAppBase ReadAppForDeployment(string assemblyPath, Session session)
        {
            try
            {
                return ReadApp(null, assemblyPath);
            }
            catch (System.Exception ex)
            {
                if (session != null)
                {
                    session.Log(string.Format("ERROR TOOlS4BIM DOCK : App read error message:\n{0}", ex.Message));
                }
            }
            return null;
        }

        /// <summary>
        /// The ribbon panel name and then the tab name the tool creates; empty when unknown.
        /// </summary>
        public List<string> ReadAppsMenuSettings(string assemblyPath)
        {
            AppDtx dtx = ReadDtx(assemblyPath);
            if (dtx == null)
            {
                return new List<string>();
            }
            return new List<string>() { dtx.RibbonPanelName, dtx.RibbonTabName };
        }

        internal static AppDtx ReadDtx(string assemblyPath)
        {
            if (string.IsNullOrWhiteSpace(assemblyPath))
            {
                return null;
            }
            return XmlSerializerUtils.DeserializeXmlFromPath(typeof(AppDtx), Path.ChangeExtension(assemblyPath, ".dtx")) as AppDtx;
        }
    }

    /// <summary>
    /// A tool's own description, shipped beside its assembly, e.g. Tool.dtx beside Tool.dll:
    /// &lt;Dtx&gt;&lt;AppGUID&gt;...&lt;/AppGUID&gt;&lt;AppName&gt;...&lt;/AppName&gt;&lt;Version&gt;1.0.0&lt;/Version&gt;
    /// &lt;RibbonPanelName&gt;...&lt;/RibbonPanelName&gt;&lt;Menu&gt;&lt;MenuGroups&gt;...&lt;/MenuGroups&gt;&lt;/Menu&gt;&lt;/Dtx&gt;
    /// </summary>
    [XmlRoot("Dtx")]
    public class AppDtx
    {
        public string AppGUID { get; set; }
        public string AppName { get; set; }
        public string AppShortName { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string HelpUrl { get; set; }
        public AppCommercialType AppCommerceType { get; set; }
        public ToolGroup ToolGroup { get; set; }
        public string RibbonPanelName { get; set; }
        public string RibbonTabName { get; set; }
        public DocableMenu Menu { get; set; }
    }
}
