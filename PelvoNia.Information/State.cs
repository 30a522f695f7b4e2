/*
 * Describes a state with its country and LGA names; AllStates fills a list through
 * Nigeria.GetNageria, then filters it by country name, ignoring case.
 */
using PelvoNia.Information.Data;

namespace PelvoNia.Information
{
    public class State
    {
        public string Name { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        public List<string> LGA { get; set; }

        public static IEnumerable<State> AllStates(string countryName)
        {
            List<State> states = new List<State>();
            Nigeria.GetNageria(ref states);
            if (states == null)
            {
                return null;
            }
            else
            {
                // Where is deferred, so the filter runs only on enumeration, and each CountryName
                // must be non-null then.
                return states.Where(x => x.CountryName.Equals(countryName, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
