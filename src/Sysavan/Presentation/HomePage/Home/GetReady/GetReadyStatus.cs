/*
 * Get-ready states, with None as the zero default value.
 */
namespace Sysavan.Presentation.HomePage.Home.GetReady
{
    public enum GetReadyStatus
    {
        None = 0,

        Waiting,

        Closing
    }
}
