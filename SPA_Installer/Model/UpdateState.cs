using System;

namespace SPA_Installer.Model
{
    /// <summary>
    /// Represent state.json file for logging
    /// </summary>
    public class UpdateState
    {
        public DateTime Date { get; set; }
        public string Version { get; set; } = "";
        public string Status { get; set; } = "";
    }
}
