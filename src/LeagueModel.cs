/// <summary>
/// Plain data holder for one user's league entry, with settable properties, no validation and no
/// behavior.
/// </summary>
public class LeagueModel
{
    public string avatarPartIds { get; set; }
    public string displayName { get; set; }
    public int level { get; set; }
    public int score { get; set; }
    public int leagueScore { get; set; }
    public int rank { get; set; }
    public long userId { get; set; }
    public bool isMyUser { get; set; }
}
