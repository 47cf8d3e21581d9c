/*
 * Turns JSON text into question objects whose concrete class depends on the game category.
 * Deserialize picks one question class, and DeserializeAll picks the matching array class. Both
 * then hand the text and the chosen type to the JSON service and cast the result to the base
 * Question form. The two switches hold the same category-to-class mapping, so a new category must
 * be added to both. Otherwise its text falls through to the quadruple type.
 */
using Sysavan.Core.Json;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games.Questions;
using System;


namespace Sysavan.Services
{
    public class QuestionDeserializer : IQuestionDeserializer
    {
        private readonly IJsonService _jsonService;


        public QuestionDeserializer(IJsonService jsonService)
        {
            _jsonService = jsonService;
        }


        /// <summary>
        /// Returns null when the JSON service result is not a Question, because the cast uses as
        /// rather than a hard cast. For example, category Maximum deserializes value as a
        /// MaximumQuestion and returns it typed as Question.
        /// </summary>
        public Question Deserialize(string value, Category category)
        {
            Type questionType;

            switch (category)
            {
                case Category.MemoryMatrix:
                    
                    questionType = typeof(MemoryMatrixQuestion);

                    break;
                case Category.MemoryMatch:

                    questionType = typeof(MemoryMatchQuestion);

                    break;
                case Category.MemoryWheel:

                    questionType = typeof(MemoryWheelQuestion);

                    break;
                case Category.TripleAddends:

                    questionType = typeof(TripleAddendsQuestion);

                    break;
                case Category.Dissimilar:

                    questionType = typeof(DissimilarQuestion);
                    
                    break;
                case Category.Maximum:

                    questionType = typeof(MaximumQuestion);

                    break;
                case Category.Symmetry:

                    questionType = typeof(SymmetryQuestion);

                    break;
                case Category.WordTable:

                    questionType = typeof(WordTableQuestion);

                    break;
                case Category.MakeWord:

                    questionType = typeof(MakeWordQuestion);

                    break;
                // Every category not named above is read as a QuadrupleQuestion.
                default:

                    questionType = typeof(QuadrupleQuestion);

                    break;
            }

            return _jsonService.Deserialize(value, questionType) as Question;
        }

        public Question[] DeserializeAll(string value, Category category)
        {
            Type questionsArrayType;

            switch (category)
            {
                case Category.MemoryMatrix:

                    questionsArrayType = typeof(MemoryMatrixQuestion[]);

                    break;
                case Category.MemoryMatch:

                    questionsArrayType = typeof(MemoryMatchQuestion[]);

                    break;
                case Category.MemoryWheel:

                    questionsArrayType = typeof(MemoryWheelQuestion[]);

                    break;
                case Category.TripleAddends:

                    questionsArrayType = typeof(TripleAddendsQuestion[]);

                    break;
                case Category.Dissimilar:

                    questionsArrayType = typeof(DissimilarQuestion[]);

                    break;
                case Category.Maximum:

                    questionsArrayType = typeof(MaximumQuestion[]);

                    break;
                case Category.Symmetry:

                    questionsArrayType = typeof(SymmetryQuestion[]);

                    break;
                case Category.WordTable:

                    questionsArrayType = typeof(WordTableQuestion[]);

                    break;
                case Category.MakeWord:

                    questionsArrayType = typeof(MakeWordQuestion[]);

                    break;
                default:

                    questionsArrayType = typeof(QuadrupleQuestion[]);

                    break;
            }

            // Array covariance lets a deserialized SymmetryQuestion[] pass the as cast and be
            // returned as Question[]. A result that is not such an array yields null.
            return _jsonService.Deserialize(value, questionsArrayType) as Question[];
        }
    }
}
