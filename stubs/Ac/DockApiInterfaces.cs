// Stand-in for the add-in maker's library Ac.Dock.Api (installer contracts),
// written from the callers in src/.
using Ac.Dock.Api.Model.Apps;

namespace Ac.Dock.Api.Interfaces
{
    /// <summary>
    /// Records an installed tool (the add-in writes it to the registry).
    /// </summary>
    public interface IRegisterApp
    {
        void RegisterApp(SmartRevitAppBase app);
    }

    /// <summary>
    /// Reads an installed tool from its assembly on disk; the store entry is passed along.
    /// </summary>
    public interface IReadAppFromDisk
    {
        SmartRevitAppBase ReadApp(AppDescription app, string assemblyPath);
    }

    /// <summary>
    /// Marker for a tool installer; nothing calls through it.
    /// </summary>
    public interface IAppinstaller
    {
    }
}
