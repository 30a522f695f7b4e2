/*
 * Builds a hard-coded list of 57 African countries and territories, each with an upper-case name,
 * a two-letter A2 code and a three-letter A3 code. The parameterless GetCountry starts from a null
 * list and hands it to the ref overload, which creates the list when needed and appends every
 * entry. Because the list is passed by reference and appended to, callers such as
 * Country.AllCountries can pass in their own list and combine these entries with others. No State
 * data is attached, so each country's States property stays null.
 */
namespace PelvoNia.Information.Data
{
    public class AfricaCountries
    {
        /// <summary>
        /// Returns a new list of all 57 entries on each call, because the null local is replaced
        /// with a fresh List by the ref overload.
        /// </summary>
        public static IEnumerable<Country> GetCountry()
        {
            
            List<Country> countries = null;

            return GetCountry(ref countries);

        }


        /// <summary>
        /// Appends the entries to the caller's list and returns that same list object, so the
        /// return value and countries refer to one collection. Nothing is cleared or checked for
        /// duplicates: a list already holding 3 items ends with 60, and calling this twice on one
        /// list adds each country twice.
        /// </summary>
        public static IEnumerable<Country> GetCountry(ref List<Country> countries)
        {
            // A null argument is replaced with a new empty list, and since the parameter is ref,
            // the caller's own variable is updated to point at it as well.
            if(countries == null)
            {
                countries = new List<Country>();
            }
            // Entries are added in this fixed order and callers see them in that order. Only Name,
            // A2 and A3 are set. Names are upper case, so a lookup by name must use the same
            // casing or compare while ignoring case.
            countries.Add(new Country { Name = "ALGERIA", A2 = "DZ", A3 = "DZA" });
            countries.Add(new Country { Name = "ANGOLA", A2 = "AO", A3 = "AGO" });
            countries.Add(new Country { Name = "BENIN", A2 = "BJ", A3 = "BEN" });
            countries.Add(new Country { Name = "BOTSWANA", A2 = "BW", A3 = "BWA" });
            countries.Add(new Country { Name = "BURKINA FASO", A2 = "BF", A3 = "BFA" });
            countries.Add(new Country { Name = "BURUNDI", A2 = "BI", A3 = "BDI" });
            countries.Add(new Country { Name = "CAMEROON", A2 = "CM", A3 = "CMR" });
            countries.Add(new Country { Name = "CAPE VERDE", A2 = "CV", A3 = "CPV" });
            countries.Add(new Country { Name = "CENTRAL AFRICAN REPUBLIC", A2 = "CF", A3 = "CAF" });
            countries.Add(new Country { Name = "CHAD", A2 = "TD", A3 = "TCD" });
            countries.Add(new Country { Name = "COMOROS", A2 = "KM", A3 = "COM" });
            countries.Add(new Country { Name = "CONGO", A2 = "CG", A3 = "COG" });
            countries.Add(new Country { Name = "CONGO THE DEMOCRATIC REPUBLIC", A2 = "CD", A3 = "COD" });
            countries.Add(new Country { Name = "COTE D'IVOIRE", A2 = "CI", A3 = "CIV" });
            countries.Add(new Country { Name = "DJIBOUTI", A2 = "DJ", A3 = "DJI" });
            countries.Add(new Country { Name = "EGYPT", A2 = "EG", A3 = "EGY" });
            countries.Add(new Country { Name = "EQUATORIAL GUINEA", A2 = "GQ", A3 = "GNQ" });
            countries.Add(new Country { Name = "ERITREA", A2 = "ER", A3 = "ERI" });
            countries.Add(new Country { Name = "ETHIOPIA", A2 = "ET", A3 = "ETH" });
            countries.Add(new Country { Name = "GABON", A2 = "GA", A3 = "GAB" });
            countries.Add(new Country { Name = "GAMBIA", A2 = "GM", A3 = "GMB" });
            countries.Add(new Country { Name = "GHANA", A2 = "GH", A3 = "GHA" });
            countries.Add(new Country { Name = "GUINEA", A2 = "GN", A3 = "GIN" });
            countries.Add(new Country { Name = "GUINEA-BISSAU", A2 = "GW", A3 = "GNB" });
            countries.Add(new Country { Name = "KENYA", A2 = "KE", A3 = "KEN" });
            countries.Add(new Country { Name = "LESOTHO", A2 = "LS", A3 = "LSO" });
            countries.Add(new Country { Name = "LIBERIA", A2 = "LR", A3 = "LBR" });
            countries.Add(new Country { Name = "LIBYAN ARAB JAMAHIRIYA", A2 = "LY", A3 = "LBY" });
            countries.Add(new Country { Name = "MADAGASCAR", A2 = "MG", A3 = "MDG" });
            countries.Add(new Country { Name = "MALI", A2 = "ML", A3 = "MLI" });
            countries.Add(new Country { Name = "MALAWI", A2 = "MW", A3 = "MWI" });
            countries.Add(new Country { Name = "MAURITANIA", A2 = "MR", A3 = "MRT" });
            countries.Add(new Country { Name = "MAURITIUS", A2 = "MU", A3 = "MUS" });
            countries.Add(new Country { Name = "MAYOTTE", A2 = "YT", A3 = "MYT" });
            countries.Add(new Country { Name = "MOROCCO", A2 = "MA", A3 = "MAR" });
            countries.Add(new Country { Name = "MOZAMBIQUE", A2 = "MZ", A3 = "MOZ" });
            countries.Add(new Country { Name = "NAMIBIA", A2 = "NA", A3 = "NAM" });
            countries.Add(new Country { Name = "NIGER", A2 = "NE", A3 = "NER" });
            countries.Add(new Country { Name = "NIGERIA", A2 = "NG", A3 = "NGA" });
            countries.Add(new Country { Name = "REUNION ISLAND", A2 = "RE", A3 = "REU" });
            countries.Add(new Country { Name = "RWANDA", A2 = "RW", A3 = "RWA" });
            countries.Add(new Country { Name = "SAO TOME AND PRINCIPE", A2 = "ST", A3 = "STP" });
            countries.Add(new Country { Name = "SENEGAL", A2 = "SN", A3 = "SEN" });
            countries.Add(new Country { Name = "SEYCHELLES", A2 = "SC", A3 = "SYC" });
            countries.Add(new Country { Name = "SIERRA LEONE", A2 = "SL", A3 = "SLE" });
            countries.Add(new Country { Name = "SOMALIA", A2 = "SO", A3 = "SOM" });
            countries.Add(new Country { Name = "SOUTH AFRICA", A2 = "ZA", A3 = "ZAF" });
            countries.Add(new Country { Name = "SOUTH SUDAN", A2 = "SS", A3 = "SSD" });
            countries.Add(new Country { Name = "SUDAN", A2 = "SD", A3 = "SDN" });
            countries.Add(new Country { Name = "SWAZILAND", A2 = "SZ", A3 = "SWZ" });
            countries.Add(new Country { Name = "TANZANIA", A2 = "TZ", A3 = "TZA" });
            countries.Add(new Country { Name = "TOGO", A2 = "TG", A3 = "TGO" });
            countries.Add(new Country { Name = "TUNISIA", A2 = "TN", A3 = "TUN" });
            countries.Add(new Country { Name = "UGANDA", A2 = "UG", A3 = "UGA" });
            countries.Add(new Country { Name = "WESTERN SAHARA", A2 = "EH", A3 = "ESH" });
            countries.Add(new Country { Name = "ZAMBIA", A2 = "ZM", A3 = "ZMB" });
            countries.Add(new Country { Name = "ZIMBABWE", A2 = "ZW", A3 = "ZWE" });
            // The list now holds any items it had before, followed by the 57 entries added above.
            return countries;
        }
    }
}
