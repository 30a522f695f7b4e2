/*
 * Checks the country table: 57 entries, with Nigeria coded NG and NGA. Also checks that
 * State.AllStates("nigeria") matches the uppercase name and returns NigeriaLgaStore's 37 states in
 * the same order, with 774 LGAs in total.
 */
using PelvoNia.Information;

namespace PelvoNia.Tests;

public class InformationTests
{
    [Fact]
    public void AfricanCountriesHaveTheirCodes()
    {
        var countries = Country.AllCountries().ToList();

        Assert.Equal(57, countries.Count);
        var nigeria = countries.Single(c => c.Name == "NIGERIA");
        Assert.Equal("NG", nigeria.A2);
        Assert.Equal("NGA", nigeria.A3);
    }

    [Fact]
    public void NigeriaHasItsStatesWithTheirLgas()
    {
        var states = State.AllStates("nigeria").ToList();

        Assert.Equal(NigeriaLgaStore.States.Select(s => s.Name), states.Select(s => s.Name));
        Assert.Equal(37, states.Count);
        Assert.Equal(774, states.Sum(s => s.LGA.Count));
        Assert.Equal(20, states.Single(s => s.Name == "Lagos").LGA.Count);
        Assert.All(states, s => Assert.Equal("NG", s.CountryCode));
    }
}
