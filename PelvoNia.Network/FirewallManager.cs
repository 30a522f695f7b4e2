using System;

namespace PelvoNia.Network
{
    /// <summary>
    /// Windows Firewall Engine - Ver: 1.0
    /// Strongly Recomended this class and function should be used inside "try -> catch" block
    /// </summary>
    public class FirewallEngine
    {
        /// <summary>
        /// Created in the constructor, so constructing an engine needs the Windows Firewall COM
        /// server and throws where it is unavailable.
        /// </summary>
        FirewallManager fw;
        private int _port;
        private string _ipAddress;
        private string _ruleName = "DynamicStrictRule";

        public FirewallEngine(string ruleName, string IpAddress, int port)
        {
            _port = port;
            fw = new FirewallManager();
            _ruleName = ruleName;
            _ipAddress = IpAddress;
        }

        public void Start()
        {
            Console.WriteLine("Firewall Engine Started...");
            try
            {
                // Add or Update
                if (!string.IsNullOrEmpty(_ipAddress))
                {
                    Console.WriteLine("Trusted IP Detected: " + _ipAddress);
                    fw.AddOrUpdateRule(_ruleName, _port, _ipAddress);
                }
            }
            catch (Exception ex)
            {
                // Errors from rule creation are written to the console and thrown on, so callers
                // know the rule was not added.
                Console.WriteLine("Error: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Replaces the named rule with one that allows the given IP address on the given port.
        /// </summary>
        /// <param name="ruleName">Name of the firewall rule.</param>
        /// <param name="ipAddress">Trusted remote IP address.</param>
        /// <param name="port">Local TCP port.</param>
        public static void AddFirewall(string ruleName, string ipAddress, int port)
        {
            new FirewallEngine(ruleName, ipAddress, port).Start();
        }
    }

    /// <summary>
    /// Wraps the Windows Firewall COM policy object through late binding, so member names are
    /// checked only at run time.
    /// </summary>
    public class FirewallManager
    {
        private dynamic policy;

        public FirewallManager()
        {
            // ProgID for the Windows Firewall Policy Manager
            Type t = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
            policy = Activator.CreateInstance(t);
        }

        /// <summary>
        /// Any rule with the same name is removed first, so calling this again replaces the rule
        /// instead of adding a second copy. The new rule only allows inbound TCP on one local port
        /// from the given remote addresses.
        /// </summary>
        public void AddOrUpdateRule(string name, int port, string remoteIP)
        {
            // IMPORTANT: Remove existing rule to prevent "Duplicate Rule" errors
            RemoveRule(name);

            // Create the Rule Object manually to avoid unreliable COM Type casting
            Type ruleType = Type.GetTypeFromProgID("HNetCfg.FWRule");
            dynamic rule = Activator.CreateInstance(ruleType);

            rule.Name = name;
            rule.Protocol = 6; // 6 = TCP
            rule.LocalPorts = port.ToString();
            rule.Direction = 1; // 1 = Inbound
            rule.Action = 1;      // 1 = Allow
            rule.Enabled = true;

            rule.RemoteAddresses = remoteIP;
            policy.Rules.Add(rule);
        }

        public void RemoveRule(string name)
        {
            try
            {
                // Removing a rule that does not exist throws from COM; that error and every other
                // one is ignored here.
                policy.Rules.Remove(name);
            }
            catch
            {
                // Ignore if rule doesn't exist
            }
        }
    }
}
