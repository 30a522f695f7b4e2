/*
 * Holds a country's name, two codes and optional states; AllCountries builds a fresh list on each
 * call, filled only by AfricaCountries, so States stays null.
 */
using PelvoNia.Information.Data;

namespace PelvoNia.Information
{
    public class Country
    {
        public string Name { get; set; }
        public string A2 { get; set; }
        public string A3 { get; set; }
        public List<State> States { get; set; }
        public static IEnumerable<Country> AllCountries()
        {
            List<Country> countries = new List<Country>();
            AfricaCountries.GetCountry(ref countries);
            return countries;

        }
    }
}
