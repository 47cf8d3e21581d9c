using Sysavan.Domain.Enums;

namespace Sysavan.Domain
{
    /// <summary>
    /// hasSubmitted is kept apart from the answer, so clearing the answer does not reset it.
    /// </summary>
    public class GroupGameAnswerCache: Entity
    {
        /// <summary>
        ///     An encrypted json containing a List of answers.
        ///     (is string to reduce encryption/decryption time in multiple phases)
        /// </summary>
        public string encryptedAnswerJson { get; set; }

        /// <summary>
        ///     True if answers are submitted in server.
        /// </summary>
        public bool hasSubmitted { get; set; }

        /// <summary>
        ///     A key containing groupId, date, questionId and password used in its question.
        /// </summary>
        public string questionUniqueKey { get; set; }

        /// <summary>
        /// Uses an empty string rather than null. HasAnswer treats both the same.
        /// </summary>
        public void ClearAnswer()
        {
            encryptedAnswerJson = string.Empty;
        }

        /// <summary>
        /// False for null, empty, or whitespace-only JSON.
        /// </summary>
        public bool HasAnswer()
        {
            return !string.IsNullOrWhiteSpace(encryptedAnswerJson);
        }
    }
}
