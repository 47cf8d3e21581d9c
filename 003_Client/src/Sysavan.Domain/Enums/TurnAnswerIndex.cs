namespace Sysavan.Domain.Enums
{
    public enum TurnAnswerIndex
    {
        One,
        Two,
        Three
    }
}
