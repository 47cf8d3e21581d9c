/*
 * Routes a question to its mini-game. GetController chooses the controller for the category, and
 * SetQuestion hides every other controller, gives the chosen one the shared QuestionUI, Timer and
 * Hint, activates it and calls StartGame. There is a single Timer and a single Hint across all
 * games, and each StartGame rebinds their callbacks to the game being started. The wiring must
 * come before StartGame, because StartGame sets the callbacks on Timer and Hint and reads
 * QuestionUI.question.
 */
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.MiniGames.CardGames;
using Sysavan.MiniGames.CardGames.MemoryWheel;
using Sysavan.MiniGames.Multichoices;
using Sysavan.Presentation.HomePage.Home.Questions;
using UnityEngine;

namespace Sysavan.MiniGames
{
    public class CategoriesController : MonoBehaviour
    {
        public QuestionUI QuestionUI;
        public Timer Timer;
        public Hint Hint;
        public Multichoice Multichoice;
        public ThreeAddends.ThreeAddends ThreeAddends;
        public Symmetry.Symmetry Symmetry;
        public WordsTable.WordsTable WordsTable;
        public MakingWord.MakingWord MakingWord;
        public MemoryMatrix MemoryMatrix;
        public MemoryMatch MemoryMatch;
        public MemoryWheel MemoryWheel;
        public Dissimilar Dissimilar;
        public Maximum Maximum;

        public void SetQuestion(Category category, QuestionViewMode viewMode)
        {
            var controller = GetController(category);
            // The chosen controller is filtered out so that it is not deactivated here.
            foreach (var item in new Controller[] { Multichoice, ThreeAddends, Symmetry, WordsTable, MakingWord, MemoryMatrix, MemoryMatch, MemoryWheel, Dissimilar, Maximum }.Where(x => x != controller))
                item.gameObject.SetActive(false);

            controller.QuestionUI = QuestionUI;
            controller.Timer = Timer;
            controller.Hint = Hint;
            // Activation comes before StartGame because several games start coroutines there, and
            // Unity cannot run a coroutine on an inactive object.
            controller.gameObject.SetActive(true);
            controller.StartGame();
        }

        private Controller GetController(Category category)
        {
            switch (category)
            {
                case Category.TripleAddends:
                    return ThreeAddends;
                case Category.Symmetry:
                    return Symmetry;
                case Category.WordTable:
                    return WordsTable;
                case Category.MakeWord:
                    return MakingWord;
                case Category.MemoryMatrix:
                    return MemoryMatrix;
                case Category.MemoryMatch:
                    return MemoryMatch;
                case Category.MemoryWheel:
                    return MemoryWheel;
                case Category.Dissimilar:
                    return Dissimilar;
                case Category.Maximum:
                    return Maximum;
                // Any category without its own case, including values not listed here, falls back
                // to the multiple-choice game.
                default:
                    return Multichoice;
            }
        }
    }
}
