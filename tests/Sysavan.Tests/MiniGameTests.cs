/*
 * Plays one round of each mini-game category in a ranked match through typed click, call and key
 * commands, then checks the stored answers and their replay in view mode. Round leaves the server
 * only one category with shortened times, then starts an energy ranked match. It then gets past
 * tutorial and get ready before each question and runs one play per question. Answers reads this
 * player's stored turn, and Replay opens one answer circle. Path turns a transform into the scene
 * path that the commands expect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.MiniGames;
using Sysavan.MiniGames.CardGames;
using Sysavan.MiniGames.CardGames.MemoryWheel;
using Sysavan.MiniGames.View;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Home.GameMenu;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.HomePage.Home.GetReady;
using Sysavan.Presentation.HomePage.Home.Questions;
using Sysavan.Services;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    // Mini-games: a round of each category played in a ranked match by typed commands, its answers replayed in view mode.
    [Collection("PersistentDataPath")]
    public class MiniGameTests : IDisposable
    {
        readonly Player p = new Player();
        /// <summary>
        /// This holds the server's full question data from the first Round, so later rounds in the
        /// same test can still pick their category after the server's dictionary is replaced.
        /// </summary>
        Dictionary<Category, JArray> _questions;
        static GameMenuUI menu => HomePageUI.current.homeUI.gameMenuUI;
        static GameStatusUI status => menu.gameStatusUI;
        static QuestionUI ui => status.questionUI;
        static CategoriesController games => ui.SelectCategory;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own player and new
        /// game, and Dispose ends it.
        /// </summary>
        public MiniGameTests() => p.NewGame();

        public void Dispose() => p.Dispose();

        /// <summary>
        /// The path is built from the root down; a name shared with siblings gets its index among
        /// them in brackets, so the third of three children named Card becomes Card[2].
        /// </summary>
        static string Path(Transform t)
        {
            if (t.parent == null) return t.name;
            var same = t.parent.Cast<Transform>().Where(s => s.name == t.name).ToList();
            return Path(t.parent) + "/" + (same.Count > 1 ? $"{t.name}[{same.IndexOf(t)}]" : t.name);
        }

        // A tap, and the frames till the next one.
        void Click(Component c)
        {
            var said = p.Type("click " + Path(c.transform));
            Assert.True(!said.Contains("error"), said);
            // The short wait lets frames run before the next tap.
            p.Until(() => false, 0.05);
        }

        /// <summary>
        /// This runs a named method on the component's object, such as PointerEnter on a letter or
        /// Close on the question UI.
        /// </summary>
        void Call(Component c, string method) => Assert.DoesNotContain("error", p.Type($"call {Path(c.transform)} {method}"));

        // A finger drawn over these letters and lifted.
        void Drag(IEnumerable<Component> letters)
        {
            // Each letter is entered in order; the mouse0 key command then lifts the finger and
            // ends the drag.
            foreach (var letter in letters) Call(letter, "PointerEnter");
            p.Type("key mouse0");
            p.Until(() => false, 0.1);
        }

        /// <summary>
        /// A question counts as running while the hint is active and at least one mini-game
        /// controller reports its game running.
        /// </summary>
        static bool Running() => games.Hint.IsActive && games.GetComponentsInChildren<Controller>().Any(c => c.IsGameRun);

        // A new ranked match on a server offering only this category (so it is the round's category), its questions shortened
        // (2 s, 0.5 s to memorise); past the question tutorial and get ready, each play answers one question in the mini-game
        // that QuestionUI started; then the answers are sent.
        void Round(Category category, params Action[] plays)
        {
            var s = p.server.state;
            lock (s)
            {
                // ??= keeps the first data only; the time edits below change the saved question
                // objects, which the new dictionary shares.
                _questions ??= s.data.questions;
                // With one category left, the round can only offer that category.
                s.data.questions = new Dictionary<Category, JArray> { [category] = _questions[category] };
                foreach (var q in _questions[category].Cast<JObject>())
                {
                    q["time"] = 2;
                    // The memorising time is set only where a question has one.
                    if (q.ContainsKey("timeToShow")) q["timeToShow"] = 0.5;
                }
            }
            Click(menu.newGameButton);
            Click(menu.selectGameTypeUI.energyRankedMatchButton.button);
            // The wait ends once the status button is in Play mode for the new game.
            Assert.True(p.Until(() => status.isOpen && status.game != null && status.roundListUI.statusButton.mode == StatusButton.Mode.Play));
            Click(status.roundListUI.statusButton.playButtonView.button);
            foreach (var play in plays)
            {
                // Tutorial OK or get ready is tapped until a question runs; Running is checked
                // again after the wait, because a question may already have started.
                while (!Running())
                {
                    Assert.True(p.Until(() => Running() || ui.viewMode == QuestionViewMode.Tutorial || status.getReadyUI.getReadyStatus == GetReadyStatus.Waiting));
                    if (!Running())
                        Click(ui.viewMode == QuestionViewMode.Tutorial ? ui.Tutorial.OkButton : (Component) status.getReadyUI);
                    p.Until(() => false, 0.1);
                }
                play();
                // Each play has up to 5 seconds for its question to end, either by an answer or by
                // the 2-second limit.
                Assert.True(p.Until(() => !Running(), 5));
            }
            // The round is done once the round list stops playing and the button has left Play.
            Assert.True(p.Until(() => !status.roundListUI.isPlaying && status.roundListUI.statusButton.mode != StatusButton.Mode.Play));
        }

        /// <summary>
        /// Returns this player's turn in the latest round, with its answers sorted.
        /// </summary>
        GameAnswer[] Answers() => status.game.GetTurnByRound(status.game.GetLatestRound(), p.Service<IAccountService>().userId).GetSortedAnswers();

        // The i-th answer circle of this player opens the question in view mode.
        T Replay<T>(int i) where T : GameView
        {
            // Any open question view is closed first, so tapping the circle opens a new one.
            if (ui.isOpen) Call(ui, "Close");
            Click(status.roundListUI.roundListView.GetAnswerResultIndicatorsForCurrentPlayer()[i].button);
            Assert.True(p.Until(() => ui.isOpen && ui.viewMode == QuestionViewMode.View));
            // Win is shown exactly when the stored answer is right.
            Assert.Equal(Answers()[i].rightAnswered, ui.ViewController.Win.activeSelf);
            // The last view of the type under the parent is the one this replay just opened.
            return ui.ViewController.Parent.GetComponentsInChildren<T>().Last();
        }

        /// <summary>
        /// The replay's time-over object shows for answers that ran out of time.
        /// </summary>
        static bool TimeIsOverShown => TimerView.Instance.TimeIsOverObject.activeSelf;

        [Fact]
        public void FourChoiceQuestionIsAnsweredRightAndWrong_ReplayedAndReportedFromItsView()
        {
            var wrongKey = default(MultipleChoice);
            Round(Category.Cinema, () => Click(games.Multichoice.Options.First(o => o.IsAnswer)), () =>
            {
                // The hint marks two wrong options as Selected, which leaves one unselected wrong
                // option for Single.
                Click(games.Hint.Button);
                var wrong = games.Multichoice.Options.Single(o => !o.IsAnswer && !o.Selected);
                wrongKey = wrong.AnswerKey;
                Click(wrong);
                Assert.Same(games.Multichoice.False, wrong.Image.sprite);
            }, () => Click(games.Multichoice.Options.First(o => o.IsAnswer)));

            Assert.Equal(new[] { true, false, true }, Answers().Select(a => a.rightAnswered));
            var view = Replay<MultichoiceView>(1);
            Assert.False(TimeIsOverShown);
            // In the replay, the chosen wrong option shows its False sprite and the right option
            // shows its True sprite.
            Assert.Same(view.Options[(int) wrongKey].False, view.Options[(int) wrongKey].Image.sprite);
            Assert.Same(view.Options[(int) view.QuestionModel.answerKey].True, view.Options[(int) view.QuestionModel.answerKey].Image.sprite);

            Click(view.ReportButton);
            var dialog = DialogBoxManager.current.GetComponentInChildren<QuestionReportDialogBox>();
            // The typed report reaches the server as one report carrying this question's id.
            p.Type($"type {Path(dialog.inputField.transform)} گزینه درست اشتباه است");
            Click(dialog.sendButton);
            Assert.True(p.Until(() => !dialog));
            lock (p.server.state)
                Assert.Equal((view.QuestionModel.id, "گزینه درست اشتباه است"), p.server.state.questionReports.Select(r => (r.report.id, r.report.description)).Single());
        }

        [Fact]
        public void MakingWordsWinsWithThreeWordsAndTheHint_AWrongWordDoesNotCount()
        {
            void Word(string word)
            {
                // Letters are taken from a free list, so a repeated character uses a different
                // tile each time.
                var free = games.MakingWord.Letters.ToList();
                Drag(word.Select(ch => { var letter = free.First(l => l.Char == ch); free.Remove(letter); return letter; }));
            }
            Round(Category.MakeWord, () =>
            {
                var model = games.MakingWord.Model;
                // The first two characters form the guess; if that guess is a right word, it is
                // reversed. After the hint, Words holds one item, so the guessed word did not
                // count. Two more right words not already answered bring the stored answers to 3.
                Word(new string(model.characters.Take(2).ToArray()) is var guess && model.rightWords.Contains(guess) ? new string(guess.Reverse().ToArray()) : guess);
                Click(games.Hint.Button);
                Assert.Single(games.MakingWord.Words);
                foreach (var word in model.rightWords.Except(games.MakingWord.userAnswers).Take(2).ToList()) Word(word);
            }, () => Word(games.MakingWord.Model.rightWords[0]), () => { });

            Assert.Equal(new[] { true, false, false }, Answers().Select(a => a.rightAnswered));
            Assert.Equal(3, JObject.Parse(Answers()[0].serializedAnswer)["UserAnswers"].Count());
            Assert.Single(JObject.Parse(Answers()[1].serializedAnswer)["UserAnswers"]);
            var view = Replay<WordsView>(0);
            // The view joins the stored answers with the separator it uses.
            Assert.Equal(string.Join("، ", JObject.Parse(Answers()[0].serializedAnswer)["UserAnswers"]), view.UserAnswers.text);
            Assert.False(TimeIsOverShown);
        }

        [Fact]
        public void WordsTableFindsItsWordsAlongStraightLines_UnfoundWordsLoseWhenTheTimeIsUp()
        {
            IEnumerable<Component> Houses(string word)
            {
                var table = games.WordsTable.LettersHouses;
                // Every house is tried as a start, in four directions; if no line spells the word,
                // an exception with the word is thrown.
                foreach (var start in table)
                foreach (var (dx, dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                {
                    // For direction (1,0), a three-letter word starting at (2,4) needs the houses
                    // at (2,4), (3,4) and (4,4) to carry its letters in order. A missing house
                    // comes back null, and All rejects it through the component's bool conversion.
                    var line = word.Select((ch, i) => table.FirstOrDefault(h => h.RowColumn.X == start.RowColumn.X + dx * i
                                                                              && h.RowColumn.Y == start.RowColumn.Y + dy * i && h.Letter.Char == ch)).ToList();
                    if (line.All(h => h)) return line;
                }
                throw new InvalidOperationException(word);
            }
            Round(Category.WordTable, () =>
            {
                // Two houses with X 0 are dragged first, then every right word but the first, then
                // the hint is used.
                Drag(games.WordsTable.LettersHouses.Where(h => h.RowColumn.X == 0).Take(2));
                foreach (var word in games.WordsTable.Model.rightWords.Skip(1)) Drag(Houses(word));
                Click(games.Hint.Button);
            }, () => Drag(Houses(games.WordsTable.Model.rightWords[0])), () => { });

            Assert.Equal(new[] { true, false, false }, Answers().Select(a => a.rightAnswered));
            var found = (string) JObject.Parse(Answers()[1].serializedAnswer)["UserAnswers"].Single();
            var view = Replay<WordsView>(1);
            Assert.Equal(found, view.UserAnswers.text);
            // That replay shows the time-over object.
            Assert.True(TimeIsOverShown);
        }

        [Fact]
        public void SymmetryIsWonByEveryMirroredPoint_AWrongPointLoses_AndTheReplayMarksTheMissedOnes()
        {
            Sysavan.MiniGames.Symmetry.Point At(int x, int y) => games.Symmetry.Points.Single(point => point.RowColumn.X == x && point.RowColumn.Y == y);
            // The first question clicks every mirrored answer point; the second clicks one point
            // that is neither an answer nor a default point.
            Round(Category.Symmetry, () => { foreach (var a in games.Symmetry.Model.answers) Click(At(a.x, a.y)); },
                () => Click(games.Symmetry.Points.First(point => !point.IsAnswer && !point.IsDefaultAnswer)), () => { });

            Assert.Equal(new[] { true, false, false }, Answers().Select(a => a.rightAnswered));
            var view = Replay<SymmetryView>(1);
            var chosen = JObject.Parse(Answers()[1].serializedAnswer)["Answers"].Single();
            PointView Seen(int x, int y) => view.Points.Single(point => point.RowColumn.X == x && point.RowColumn.Y == y);
            Assert.Same(Seen((int) chosen["X"], (int) chosen["Y"]).FalseSprite, Seen((int) chosen["X"], (int) chosen["Y"]).Image.sprite);
            // Every answer point shows NotAnswer in this replay, which marks the points that were
            // missed.
            Assert.All(view.QuestionModel.answers, a => Assert.Same(Seen(a.x, a.y).NotAnswer, Seen(a.x, a.y).Image.sprite));
            Assert.False(TimeIsOverShown);
            Replay<SymmetryView>(2);
            // The third question was never answered, so its replay shows time over.
            Assert.True(TimeIsOverShown);
        }

        [Fact]
        public void ThreeAddendsWinsWithThreeNumbersOfTheSum_AndTheReplayColoursTheChosenOnes()
        {
            var units = new List<int>();
            Round(Category.TripleAddends, () =>
            {
                Click(games.Hint.Button);
                Click(games.Hint.Button);
                // Two hints colour two units with Select.
                Assert.Equal(2, games.ThreeAddends.Units.Count(u => u.Image.color == games.ThreeAddends.Colors.Select));
                // The clicked unit is the Default-coloured unit that completes the sum; if the
                // selected values are 4 and 7 and the result is 15, a unit of value 4 is clicked.
                var unit = games.ThreeAddends.Units.Where(u => u.Image.color == games.ThreeAddends.Colors.Default)
                    .First(u => u.Value + games.ThreeAddends.Units.Where(x => x.Image.color == games.ThreeAddends.Colors.Select).Sum(x => x.Value)
                                == games.ThreeAddends.Model.result);
                Click(unit.Button);
            }, () =>
            {
                units = Enumerable.Range(0, 3).ToList();
                // If units 0 to 2 happen to add up to the result, unit 3 replaces the third one so
                // that the choice is wrong.
                if (units.Sum(i => games.ThreeAddends.Units[i].Value) == games.ThreeAddends.Model.result) units[2] = 3;
                foreach (var i in units) Click(games.ThreeAddends.Units[i].Button);
            }, () => Click(games.ThreeAddends.Units[0].Button));

            Assert.Equal(new[] { true, false, false }, Answers().Select(a => a.rightAnswered));
            var view = Replay<ThreeAddendsView>(1);
            // The replay colours all three chosen units with False.
            Assert.Equal(3, view.Units.Count(u => u.Image.color == view.Colors.False));
            Assert.False(TimeIsOverShown);
            view = Replay<ThreeAddendsView>(2);
            // Only unit 0 was clicked in the third question, so it is the only non-white unit and
            // shows Select.
            Assert.Equal(view.Colors.Select, view.Units.Single(u => u.Image.color != Color.white).Image.color);
            Assert.True(TimeIsOverShown);
        }

        /// <summary>
        /// Lists every Card under the game's cards parent.
        /// </summary>
        static List<Card> Cards(CardGame game) => game.CardsParent.GetComponentsInChildren<Card>().ToList();

        [Fact]
        public void MemoryGamesAreWonFromMemory_AWrongCardLoses_AndTheReplaysShowBoth()
        {
            var matrix = games.MemoryMatrix;
            // The card at each place index is clicked; the wrong play clicks the first card whose
            // index is not a place.
            Round(Category.MemoryMatrix, () => { foreach (var place in matrix.Model.places) Click(Cards(matrix)[place]); },
                () => Click(Cards(matrix).First(c => !matrix.Model.places.Contains(c.Index))), () => { });
            Assert.Equal(new[] { true, false, false }, Answers().Select(a => a.rightAnswered));
            var matrixView = Replay<MemoryMatrixView>(1);
            // The wrong card is the only one that is not selected and not white, and it shows the
            // False colour.
            Assert.Equal(matrixView.CardObject.False, matrixView.CardsParent.GetComponentsInChildren<CardMemoryMatrixView>().Single(c => c.IsSelected == false
                && c.Forground.color != Color.white).Forground.color);

            var match = games.MemoryMatch;
            Round(Category.MemoryMatch, () =>
            {
                Click(games.Hint.Button);
                // After the hint, every active card is clicked picture by picture, which pairs
                // each picture.
                foreach (var id in match.Model.placesPictures.Distinct())
                foreach (var card in Cards(match).Where(c => c.Id == id && c.State == MemoryWheelButtonState.Active)) Click(card);
            }, () =>
            {
                Click(Cards(match)[0]);
                // Card 0 and a card with another picture make a mismatch, stored as two wrong
                // indexes.
                Click(Cards(match).First(c => c.Id != Cards(match)[0].Id));
            }, () => Click(Cards(match)[0]));
            Assert.Equal(new[] { true, false, false }, Answers().Select(a => a.rightAnswered));
            Assert.Equal(2, JObject.Parse(Answers()[1].serializedAnswer)["WrongIdexes"].Count());
            Replay<MemoryMatchView>(1);
            Assert.False(TimeIsOverShown);
            Replay<MemoryMatchView>(2);
            Assert.True(TimeIsOverShown);

            var wheel = games.MemoryWheel;
            // Cards are clicked in the order of the wheel's answer ids; the wrong play clicks a
            // card whose id is among the primary pictures.
            Round(Category.MemoryWheel, () => { foreach (var id in wheel.Answers) Click(Cards(wheel).Single(c => c.Id == id)); },
                () => Click(Cards(wheel).First(c => wheel.Model.primaryPictures.Contains(c.Id))), () => { });
            Assert.Equal(new[] { true, false, false }, Answers().Select(a => a.rightAnswered));
            var wheelView = Replay<MemoryWheelView>(1);
            var wrongId = (int) JObject.Parse(Answers()[1].serializedAnswer)["Ids"].Single();
            // The wrong id's item shows the Wrong sprite in the replay.
            Assert.Same(wheelView.ItemView.Wrong, wheelView.ItemsView.Single(v => v.PictureId == wrongId).Forground.sprite);
        }

        [Fact]
        public void DissimilarAndMaximumAreWonByTheAnswerPicture_TheHintTakesAwayHalfTheWrongOnes()
        {
            var dissimilar = games.Dissimilar;
            Round(Category.Dissimilar, () =>
            {
                Click(games.Hint.Button);
                // The hint deactivates half of the wrong cards, rounded down; with 9 cards that is
                // (9 - 1) / 2 = 4.
                Assert.Equal((Cards(dissimilar).Count - 1) / 2, Cards(dissimilar).Count(c => c.State == MemoryWheelButtonState.Deactive));
                Click(Cards(dissimilar).Single(c => c.Id == dissimilar.Model.answer));
            }, () => Click(Cards(dissimilar).First(c => c.Id != dissimilar.Model.answer)), () => { });
            Assert.Equal(new[] { true, false, false }, Answers().Select(a => a.rightAnswered));
            // An unanswered question stores an empty answer.
            Assert.True(string.IsNullOrEmpty(Answers()[2].serializedAnswer));
            var view = Replay<DissimilarView>(1);
            var cards = view.CardsParent.GetComponentsInChildren<CardDissimilarView>();
            // The chosen wrong card shows False and the answer card shows True.
            Assert.Same(view.CardObject.False, cards[view._answerModel.Index].Forground.sprite);
            Assert.Same(view.CardObject.True, cards.Single(c => c.Id == view.QuestionModel.answer).Forground.sprite);
            Replay<DissimilarView>(2);
            Assert.True(TimeIsOverShown);

            var maximum = games.Maximum;
            Round(Category.Maximum, () => Click(Cards(maximum).First(c => c.Id == maximum.Model.answer)),
                () => Click(Cards(maximum).First(c => c.Id != maximum.Model.answer)), () => { });
            Assert.Equal(new[] { true, false, false }, Answers().Select(a => a.rightAnswered));
            Replay<MaximumView>(1);
            Assert.False(TimeIsOverShown);
        }

        [Fact]
        public void AQuestionLeftUnansweredEndsWrongWhenItsTimeIsUp()
        {
            Round(Category.TVShow, () =>
            {
                // The timer starts at the shortened 2 seconds; the hint is used but no answer is
                // given.
                Assert.Equal("2", games.Timer.Text.text);
                Click(games.Hint.Button);
            }, () => { }, () => { });
            Assert.Equal("0", games.Timer.Text.text);
            // All three questions end wrong with empty stored answers, and the timer is left at 0.
            Assert.All(Answers(), a => Assert.True(!a.rightAnswered && string.IsNullOrEmpty(a.serializedAnswer)));
            var view = Replay<MultichoiceView>(0);
            Assert.True(TimeIsOverShown);
            // The replay shows True for the answer option and False for every other option.
            Assert.All(view.Options, o => Assert.Same(o.AnswerKey == view.QuestionModel.answerKey ? o.True : o.False, o.Image.sprite));
        }
    }
}
