using Microsoft.Web.Administration;
using PelvoNia.MICSR;

namespace PelvoNia.Tests;

public class MICSRTests
{
    [Fact]
    public void AppPoolIsCreatedStoppedRestartedAndDeleted()
    {
        var messages = new List<string>();
        ProcessDelegate listener = messages.Add;
        ProcessHandler.ProcessEvent += listener;
        try
        {
            ApplicationPoolManager.CreateAppPool("SasPool", true);
            var pool = new ServerManager().ApplicationPools["SasPool"]!;
            Assert.Equal(ObjectState.Started, pool.State);
            Assert.Equal("", pool.ManagedRuntimeVersion);

            ApplicationPoolManager.Stop("SasPool");
            Assert.Equal(ObjectState.Stopped, new ServerManager().ApplicationPools["SasPool"]!.State);

            ApplicationPoolManager.Restart("SasPool");
            Assert.Equal(ObjectState.Started, new ServerManager().ApplicationPools["SasPool"]!.State);

            ApplicationPoolManager.DeleteAppPool("SasPool");
            Assert.Null(new ServerManager().ApplicationPools["SasPool"]);
            Assert.Equal(["App Pool 'SasPool' created. ASP.NET Core: True", "App Pool 'SasPool' removed."], messages);
        }
        finally
        {
            ProcessHandler.ProcessEvent -= listener;
            File.Delete("applicationHost.config");
        }
    }
}
