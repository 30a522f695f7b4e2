/*
 * Reads state names and their LGA lists from a JSON file into a static list once, before first
 * use; Get writes each state and its LGAs to the console.
 */
using System.Text.Json;

namespace PelvoNia.Information
{
    public class NigerianState
    {
        public string Name { get; set; }
        public List<string> Lgas { get; set; } = new();
    }


    public static class NigeriaLgaStore
    {
        public static List<NigerianState> States { get; private set; }

        static NigeriaLgaStore()
        {
            LoadNigeriaLgas();
        }

        private static void LoadNigeriaLgas()
        {
            // The relative path resolves against the current working directory, and default
            // options match the JSON property names to Name and Lgas case-sensitively.
            States = JsonSerializer.Deserialize<List<NigerianState>>(File.ReadAllText("nigeria_lgas.json"));

        }


        private static void Get()
        { 
            foreach (var state in States)
            {
                Console.WriteLine($"State: {state.Name}");
                foreach (var lga in state.Lgas)
                    Console.WriteLine($" - {lga}");
            }
        }
    }
}
