namespace Sysavan.Presentation.HomePage.Home.GetReady
{
    /// <summary>
    /// Represents the states of a question's light bulb
    /// </summary>
    public enum QuestionLightState
    {
        /// <summary>
        /// The question is unanswered
        /// </summary>
        Empty,

        /// <summary>
        /// The answer to the question is correct
        /// </summary>
        Correct,

        /// <summary>
        /// The answer to the question is incorrect
        /// </summary>
        Wrong,

        /// <summary>
        /// The question is being answered at the moment
        ///     Current question to be answered
        /// </summary>
        Highlight
    }
}
