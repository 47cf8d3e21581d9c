using System.Linq;
using Sysavan.Domain.Enums;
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

        public void SetQuestion(Category category, QuestionViewMode viewMode)
        {
            var controller = GetController(category);
            foreach (var item in new Controller[] { Multichoice, ThreeAddends, Symmetry, WordsTable, MakingWord }.Where(x => x != controller))
                item.gameObject.SetActive(false);

            controller.QuestionUI = QuestionUI;
            controller.Timer = Timer;
            controller.Hint = Hint;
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
                default:
                    return Multichoice;
            }
        }
    }
}
