/// <summary>
/// Entity storing a single integer seenQuestionTypes, zero until set.
/// </summary>
public class TutorialCache : Sysavan.Domain.Entity
{
    public int seenQuestionTypes { get; set; }
}
