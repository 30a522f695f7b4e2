// Stand-in for IIS's Microsoft.Web.Administration, which NuGet does not serve and which needs IIS.
// It keeps the application pools in the XML file applicationHost.config in the working directory,
// with only what PelvoNia.MICSR.ApplicationPoolManager calls.
using System.Xml.Linq;

namespace Microsoft.Web.Administration;

public enum ObjectState { Started, Stopped }

public enum ManagedPipelineMode { Integrated }

public class ServerManager : IDisposable
{
    internal const string ConfigPath = "applicationHost.config";

    public ApplicationPoolCollection ApplicationPools { get; } = new();

    /// <summary>
    /// Reads the pools saved in applicationHost.config; none when the file is absent.
    /// </summary>
    public ServerManager()
    {
        if (File.Exists(ConfigPath))
        {
            foreach (var element in XDocument.Load(ConfigPath).Root!.Elements("add"))
            {
                ApplicationPools.Pools.Add(new ApplicationPool((string)element.Attribute("name")!)
                {
                    State = Enum.Parse<ObjectState>((string)element.Attribute("state")!),
                    ManagedRuntimeVersion = (string)element.Attribute("managedRuntimeVersion")!,
                    ManagedPipelineMode = Enum.Parse<ManagedPipelineMode>((string)element.Attribute("managedPipelineMode")!)
                });
            }
        }
    }

    /// <summary>
    /// Writes every pool this instance holds, so added and removed pools are saved.
    /// </summary>
    public void CommitChanges()
    {
        new XElement("applicationPools", ApplicationPools.Pools.Select(pool => pool.ToXml())).Save(ConfigPath);
    }

    public void Dispose()
    {
    }
}

public class ApplicationPoolCollection
{
    internal readonly List<ApplicationPool> Pools = new();

    public ApplicationPool? this[string name] => Pools.FirstOrDefault(pool => pool.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

    public ApplicationPool Add(string name)
    {
        var pool = new ApplicationPool(name);
        Pools.Add(pool);
        return pool;
    }

    public void Remove(ApplicationPool pool)
    {
        Pools.Remove(pool);
    }
}

public class ApplicationPool
{
    internal ApplicationPool(string name)
    {
        Name = name;
    }

    public string Name { get; }
    public ObjectState State { get; internal set; } = ObjectState.Started;
    public string ManagedRuntimeVersion { get; set; } = "";
    public ManagedPipelineMode ManagedPipelineMode { get; set; }

    public void Start() => SetState(ObjectState.Started);

    public void Stop() => SetState(ObjectState.Stopped);

    /// <summary>
    /// As in IIS, a state change takes effect at once, without CommitChanges.
    /// </summary>
    private void SetState(ObjectState state)
    {
        State = state;
        if (!File.Exists(ServerManager.ConfigPath))
            return;
        var document = XDocument.Load(ServerManager.ConfigPath);
        var element = document.Root!.Elements("add").FirstOrDefault(e => Name.Equals((string?)e.Attribute("name"), StringComparison.OrdinalIgnoreCase));
        if (element != null)
        {
            element.SetAttributeValue("state", state);
            document.Save(ServerManager.ConfigPath);
        }
    }

    internal XElement ToXml() => new("add",
        new XAttribute("name", Name),
        new XAttribute("state", State),
        new XAttribute("managedRuntimeVersion", ManagedRuntimeVersion),
        new XAttribute("managedPipelineMode", ManagedPipelineMode));
}
