/*
 * A sum game: the player picks three number tiles whose values add up to Model.result. StartGame
 * fills the tiles from Model.numbers, starts the timer and enables hints. Select toggles a tile,
 * and the third selection is judged at once, winning or losing the round. Help uses the first
 * matching triple in index order: it deselects any wrong picks, then selects one missing tile of
 * that triple. Model.numbers must have at least as many entries as there are Units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.Audios;
using TMPro;
using UnityEngine.UI;

namespace Sysavan.MiniGames.ThreeAddends
{
    public class ThreeAddends : Controller
    {
        [Serializable]
        public class Unit
        {
            public TextMeshProUGUI Text;
            public Image Image;
            public Button Button;

            public int Value { get; set; }
        }

        public List<Unit> Units;
        public TextMeshProUGUI Result;
        public ColorsThreeAddends Colors;

        private readonly List<Unit> _selectedUnits = new List<Unit>();

        public TripleAddendsQuestion Model => (TripleAddendsQuestion)QuestionUI.question;

        protected override void Start()
        {
            base.Start();
            // Start runs once per object, so the click listeners are registered only once and not
            // again on each new game.
            Units.ForEach(unit => unit.Button.onClick.AddListener(() => Select(unit)));
        }

        public override void StartGame()
        {
            base.StartGame();
            SetValues();
            Timer.Beginning(Model.time);
            Hint.IsActive = true;
        }

        public void Select(Unit unit)
        {
            if (!IsGameRun) return;

            AudioPlayer.instance.Play("AudioClick");
            // Clicking a selected tile deselects it; Remove returns true only in that case.
            if (_selectedUnits.Remove(unit))
            {
                unit.Image.color = Colors.Default;
                return;
            }

            _selectedUnits.Add(unit);
            unit.Image.color = Colors.Select;
            if (_selectedUnits.Count < 3) return;

            // Judged as soon as three tiles are picked, so a wrong third pick cannot be undone.
            if (_selectedUnits.Sum(x => x.Value) == Model.result)
                Win();
            else
                Lose();
        }

        public void Win()
        {
            _selectedUnits.ForEach(x => x.Image.color = Colors.True);
            Finish(true, SerializedAnswer(), 1f);
            WinMessage();
            AudioPlayer.instance.Play("AudioTrue");
        }

        public void Lose()
        {
            // A timeout can happen with fewer than three tiles picked; only a full wrong triple is
            // coloured red.
            if (_selectedUnits.Count == 3)
                _selectedUnits.ForEach(x => x.Image.color = Colors.False);
            Finish(false, SerializedAnswer(), 1.5f);
        }

        protected override void TimeIsOver()
        {
            base.TimeIsOver();
            Lose();
        }

        protected override void Help()
        {
            var solution = Solution();
            // Select toggles, so calling it on a wrongly chosen tile deselects that tile.
            _selectedUnits.Where(x => !solution.Contains(x)).ToList().ForEach(Select);
            // Example: with numbers 2, 5, 7, 1 and result 13, the solution is 5, 7, 1; with 2
            // selected, Help deselects 2 and then selects 5.
            Select(solution.First(x => !_selectedUnits.Contains(x)));
        }

        protected override void ResetValues()
        {
            _selectedUnits.Clear();
            Units.ForEach(x => x.Image.color = Colors.Default);
        }

        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 2;
        }

        private void SetValues()
        {
            Result.text = Model.result.ToString();
            for (int i = 0; i < Units.Count; i++)
            {
                Units[i].Value = Model.numbers[i];
                Units[i].Text.text = Model.numbers[i].ToString();
            }
        }

        private List<Unit> Solution()
        {
            // Tries triples i < j < k in order: for 2, 5, 7, 1 with result 13 it checks 14, 8, 10
            // and then returns 5, 7, 1.
            for (int i = 0; i < Units.Count; i++)
                for (int j = i + 1; j < Units.Count; j++)
                    for (int k = j + 1; k < Units.Count; k++)
                        if (Units[i].Value + Units[j].Value + Units[k].Value == Model.result)
                            return new List<Unit> { Units[i], Units[j], Units[k] };
            // Returns an empty list when no triple reaches the result.
            return new List<Unit>();
        }

        private string SerializedAnswer()
        {
            // The answer lists the chosen values in selection order.
            var answer = new AnswerModel { UserAnswers = _selectedUnits.Select(x => x.Value).ToList() };
            return JsonService.Serialize(answer);
        }

        public class AnswerModel : QuestionAnswerModel
        {
            public List<int> UserAnswers { get; set; }
        }
    }
}
