/*
 * Round-trips anonymous question objects through JSON and device-keyed encryption.
 * QuestionDeserializer then builds the question type that the given category calls for.
 */
using Sysavan.Core.Json;
using Sysavan.Core.Securtiy;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games.Questions;
using Sysavan.Services;
using Xunit;

namespace Sysavan.Tests
{
    public class QuestionPayloadTests
    {
        private const string DeviceId = "device-7f3a";

        private readonly JsonService _json = new JsonService();
        private readonly CryptographyService _crypto = new CryptographyService();

        /// <summary>
        /// Serializes, encrypts under DeviceId, decrypts with the same id, then deserializes every
        /// item as the category's question type.
        /// </summary>
        private Question[] RoundTrip(object questions, Category category)
        {
            var encrypted = _crypto.Encrypt(_json.Serialize(questions), DeviceId);
            return new QuestionDeserializer(_json).DeserializeAll(_crypto.Decrypt(encrypted, DeviceId), category);
        }

        [Fact]
        public void KnowledgeCategoryGivesQuadrupleQuestions()
        {
            // A Geography category yields four-choice questions from the choice and answer fields.
            var questions = RoundTrip(new[]
            {
                new {id = 7, question = "پایتخت ایران؟", choiceA = "تهران", choiceB = "تبریز", choiceC = "شیراز", choiceD = "مشهد", answerKey = 0, time = 20},
                new {id = 8, question = "۲ + ۲؟", choiceA = "۳", choiceB = "۴", choiceC = "۵", choiceD = "۶", answerKey = 1, time = 20}
            }, Category.Geography);

            Assert.Equal(2, questions.Length);
            var second = Assert.IsType<QuadrupleQuestion>(questions[1]);
            // The integer answerKey 1 comes back as MultipleChoice.B.
            Assert.Equal(MultipleChoice.B, second.answerKey);
            Assert.Equal("۴", second.choiceB);
            Assert.Equal(20, second.time);
        }

        [Fact]
        public void MiniGameCategoryGivesItsQuestionType()
        {
            // A TripleAddends category yields its own question type, keeping the numbers array and
            // the result.
            var questions = RoundTrip(new[]
            {
                new {numbers = new[] {3, 5, 9, 11}, result = 17, time = 30}
            }, Category.TripleAddends);

            var question = Assert.IsType<TripleAddendsQuestion>(Assert.Single(questions));
            Assert.Equal(new[] {3, 5, 9, 11}, question.numbers);
            Assert.Equal(17, question.result);
        }
    }
}
