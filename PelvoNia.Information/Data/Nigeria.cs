namespace PelvoNia.Information.Data
{
    /// <summary>
    /// Nigeria's states with their LGAs, taken from NigeriaLgaStore.
    /// </summary>
    public class Nigeria
    {
        /// <summary>
        /// Appends every state to the given list and returns that same list.
        /// </summary>
        public static IEnumerable<State> GetNageria(ref List<State> states)
        {
            if(states == null)
            {
                states = new List<State>();
            }
            foreach (var state in NigeriaLgaStore.States)
            {
                states.Add(new State { Name = state.Name, CountryName = "NIGERIA", CountryCode = "NG", LGA = state.Lgas });
            }
            return states;
        }
    }
}
