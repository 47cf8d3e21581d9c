namespace Sysavan.Domain.Games
{
    public enum ResultLostCause
    {
        TimesUp,
        LessPoints
    }
}
