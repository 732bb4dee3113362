/// <summary>
/// A fighter's series (country); the same values as BattleFighterData.kSeries*.
/// </summary>
public enum FighterCountry
{
    China = BattleFighterData.kSeriesChina,
    USA = BattleFighterData.kSeriesUSA,
    Russia = BattleFighterData.kSeriesRussia,
    UN = BattleFighterData.kSeriesUN,
}
