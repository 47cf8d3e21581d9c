/*
 * Three game outcomes used for rewards: won, tied, lost.
 */
namespace Sysavan.Presentation.HomePage.Home.GameReward
{
    public enum GameRewardType
    {
        Won,

        Tied,

        Lost,
    } // enum GameRewardType

} // namespace Sysavan.Presentation.HomePage.Home.GameReward
