/// <summary>
/// Lists three league periods: daily, weekly and monthly.
/// </summary>
public enum LeagueType
{
    Daily,

    Weekly,

    Monthly
}
