namespace PelvoNia.MICSR
{
    /// <summary>
    /// Hands the progress messages of the MICSR helpers to whoever listens.
    /// </summary>
    public static class ProcessHandler
    {
        public static event ProcessDelegate? ProcessEvent;

        /// <summary>
        /// Writes the message to the console when nothing is attached.
        /// </summary>
        public static void Process(string message)
        {
            if (ProcessEvent != null)
            {
                ProcessEvent(message);
            }
            else
            {
                Console.WriteLine(message);
            }
        }
    }
}
