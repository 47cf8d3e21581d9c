// Scene 2 (HomePageUI): the question screen's other mini-games, their answers' views and the card pictures.
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.MiniGames;
using Sysavan.MiniGames.CardGames;
using Sysavan.MiniGames.CardGames.MemoryWheel;
using Sysavan.MiniGames.Symmetry;
using Sysavan.MiniGames.ThreeAddends;
using Sysavan.MiniGames.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Letter = Sysavan.MiniGames.WordsTable.Letter;
using MakingWord = Sysavan.MiniGames.MakingWord.MakingWord;
using WordsTable = Sysavan.MiniGames.WordsTable.WordsTable;

namespace Example
{
    public static partial class Host
    {
        /// <summary>
        /// Sixteen (x, y) cells of a 4×4 grid in row order, with x = i % 4 and y = i / 4. For
        /// example, i = 6 gives (2, 1), which names "point21". The symmetry points, their view, the
        /// letter houses and the letter views all take their cells from this one array, so they
        /// share one order.
        /// </summary>
        static readonly (int x, int y)[] Grid4 = Enumerable.Range(0, 16).Select(i => (i % 4, i / 4)).ToArray();

        /// <summary>
        /// Builds the remaining mini-game controllers under the categories controller and hides
        /// them. It then builds one view template per question category for the view controller.
        /// Only after every child and reference is set does the last loop pass the templates and
        /// views to EngineHost.Deserialize.
        /// </summary>
        static void MiniGames(CategoriesController controller, ViewController view)
        {
            // The picture set and the report-dialog prefab are made only when no CardPicture is
            // found. If one exists, both steps are skipped, so that prefab path is not registered
            // a second time.
            if (!Object.FindObjectOfType<CardPicture>())
            {
                Prefab<Sysavan.Presentation.HomePage.Dialogs.QuestionReportDialogBox>("Dialogs/QuestionReportDialogBox");
                var pictures = new GameObject("CardPicture").AddComponent<CardPicture>();
                // Twelve pictures with ids 1 to 12, each a blank sprite named after its id; for
                // example, id 5 gives "picture5".
                pictures.Pictures = Enumerable.Range(1, 12).Select(id => new CardPicture.Picture { Id = id, Sprite = new Sprite { name = "picture" + id } }).ToList();
            }

            var addends = controller.ThreeAddends = Add<ThreeAddends>(controller, "ThreeAddends");
            addends.Units = Enumerable.Range(0, 9).Select(i =>
            {
                // Each unit's Image sits on the button's own GameObject, and its text is added
                // under the button.
                var button = Add<Button>(addends, "unit" + i);
                return new ThreeAddends.Unit { Button = button, Image = button.gameObject.AddComponent<Image>(), Text = Add<TextMeshProUGUI>(button, "Text") };
            }).ToList();

            var symmetry = controller.Symmetry = Add<Symmetry>(controller, "Symmetry");
            symmetry.Points = Grid4.Select(p =>
            {
                var point = Add<Point>(symmetry, $"point{p.x}{p.y}");
                point.RowColumn = new Point.RowColumnClass { X = p.x, Y = p.y };
                point.Symmetry = symmetry;
                return point;
            }).ToList();
            // The out arguments write straight into the controller's two mirror lists.
            Mirrors(symmetry, out symmetry.VerticalSymmetries, out symmetry.HorizontalSymmetries);

            var table = controller.WordsTable = Add<WordsTable>(controller, "WordsTable");
            table.LettersHouses = Grid4.Select(p =>
            {
                var house = Add<Sysavan.MiniGames.WordsTable.LetterHouse>(table, $"house{p.x}{p.y}");
                house.RowColumn = new Sysavan.MiniGames.WordsTable.LetterHouse.RowColumnClass { X = p.x, Y = p.y };
                house.WordsTable = table;
                return house;
            }).ToList();
            (table.Helper = Add<Sysavan.MiniGames.WordsTable.Helper>(table, "Helper")).WordsTable = table;
            // The word template carries its own letter template, and MakingWord reuses that same
            // letter template below.
            table.WordObject = Template<Sysavan.MiniGames.WordsTable.Word>();
            table.WordObject.LetterObject = Template<Letter>();

            var making = controller.MakingWord = Add<MakingWord>(controller, "MakingWord");
            // The word text is two levels down, at WordPanel/Text under the MakingWord object.
            making.Text = Child(Child(making.gameObject, "WordPanel"), "Text").AddComponent<TextMeshProUGUI>();
            // Each level gets its own row of letter places: 4 for easy (easy0 to easy3), 5 for
            // normal (normal0 to normal4) and 6 for hard.
            making.Easy = Places(making, "easy", 4);
            making.Normal = Places(making, "normal", 5);
            making.Hard = Places(making, "hard", 6);
            (making.Helper = Add<Sysavan.MiniGames.MakingWord.Helper>(making, "Helper")).MakingWord = making;
            (making.FollowTouchPosition = Add<Sysavan.MiniGames.MakingWord.FollowTouchPosition>(making, "FollowTouchPosition")).MakingWord = making;
            making.LetterObject = Template<Sysavan.MiniGames.MakingWord.LetterHouse>();
            making.WordObject = Template<Sysavan.MiniGames.MakingWord.Word>();
            // This is shared with the table's word template, so the final deserialize loop lists
            // this letter template only once.
            making.WordObject.LetterObject = table.WordObject.LetterObject;

            // All five card games get this one card template with its Button; none gets its own
            // copy.
            var card = Template<Card>();
            card.Button = card.gameObject.AddComponent<Button>();
            controller.MemoryMatrix = CardGame<MemoryMatrix>(controller, card);
            controller.MemoryMatch = CardGame<MemoryMatch>(controller, card);
            controller.MemoryWheel = CardGame<MemoryWheel>(controller, card);
            controller.Dissimilar = CardGame<Dissimilar>(controller, card);
            controller.Maximum = CardGame<Maximum>(controller, card);

            // Every game built here starts inactive.
            foreach (var game in new Controller[] { addends, symmetry, table, making, controller.MemoryMatrix, controller.MemoryMatch,
                         controller.MemoryWheel, controller.Dissimilar, controller.Maximum })
                game.gameObject.SetActive(false);

            var addendsView = Template<ThreeAddendsView>();
            // Unlike the controller's units, the view's units are plain Images with text, with no
            // Button.
            addendsView.Units = Enumerable.Range(0, 9).Select(i =>
            {
                var image = Add<Image>(addendsView, "unit" + i);
                return new ThreeAddendsView.Unit { Image = image, Text = Add<TextMeshProUGUI>(image, "Text") };
            }).ToList();
            var symmetryView = Template<SymmetryView>();
            // View points get coordinates only, with no back-reference like the controller's
            // points have.
            symmetryView.Points = Grid4.Select(p =>
            {
                var point = Add<PointView>(symmetryView, $"point{p.x}{p.y}");
                point.RowColumn = new PointView.RowColumnClass { X = p.x, Y = p.y };
                return point;
            }).ToList();
            Mirrors(symmetryView, out symmetryView.VerticalSymmetries, out symmetryView.HorizontalSymmetries);
            var matrixView = Template<MemoryMatrixView>();
            matrixView.CardObject = Template<CardMemoryMatrixView>();
            var matchView = Template<MemoryMatchView>();
            matchView.CardObject = Template<CardMemoryMatchView>();
            // The chained assignment gives both card views the same colours: green for True and
            // red for False.
            matrixView.CardObject.True = matchView.CardObject.True = Color.green;
            matrixView.CardObject.False = matchView.CardObject.False = Color.red;
            var wheelView = Template<MemoryWheelView>();
            wheelView.ItemView = Template<MemoryWheelItemView>();
            var dissimilarView = Template<DissimilarView>();
            dissimilarView.CardObject = Template<CardDissimilarView>();
            var maximumView = Template<MaximumView>();
            maximumView.CardObject = Template<CardMaximumView>();
            var wordsView = Template<WordsView>();
            // Sixteen letter views named by grid cell; for example, letter30 is x 3, y 0.
            wordsView.Letters = Grid4.Select(p => Add<LetterHouseView>(wordsView, $"letter{p.x}{p.y}")).ToList();
            // Nine category pairs but only eight distinct views, because WordTable and MakeWord
            // share wordsView.
            var views = new (Category, GameView)[]
            {
                (Category.WordTable, wordsView), (Category.MakeWord, wordsView),
                (Category.MemoryMatrix, matrixView), (Category.MemoryMatch, matchView), (Category.MemoryWheel, wheelView),
                (Category.TripleAddends, addendsView), (Category.Dissimilar, dissimilarView), (Category.Maximum, maximumView),
                (Category.Symmetry, symmetryView)
            };
            // AddRange appends, so any entries already in CategoriesDetails stay ahead of these
            // nine.
            view.CategoriesDetails.AddRange(views.Select(v => new ViewController.CategoryDetails { Category = v.Item1, GameView = v.Item2 }));

            // Ten templates plus the eight distinct views make 18 objects. Distinct keeps the
            // shared wordsView from being passed twice.
            foreach (var template in new Component[] { table.WordObject, table.WordObject.LetterObject, making.LetterObject, making.WordObject, card,
                         matrixView.CardObject, matchView.CardObject, wheelView.ItemView, dissimilarView.CardObject, maximumView.CardObject }
                         .Concat(views.Select(v => v.Item2).Distinct()))
                EngineHost.Deserialize(template.gameObject);
        }

        // The mirror lines between the columns (vertical) and between the rows (horizontal) of the 4×4 grid.
        static void Mirrors(Component owner, out List<Mirror> vertical, out List<Mirror> horizontal)
        {
            vertical = Enumerable.Range(1, 3).Select(x => Mirror(owner, "vertical" + x, x, 0)).ToList();
            horizontal = Enumerable.Range(1, 3).Select(y => Mirror(owner, "horizontal" + y, 0, y)).ToList();
        }

        static Mirror Mirror(Component owner, string name, int x, int y)
        {
            var mirror = Add<Mirror>(owner, name);
            // Mirrors take Point's coordinate class in both the controller and the view.
            mirror.RowColumn = new Point.RowColumnClass { X = x, Y = y };
            mirror.gameObject.SetActive(false);
            return mirror;
        }

        /// <summary>
        /// Creates count children named name plus index and returns their transforms in index
        /// order; for example, "normal" with 5 gives normal0 to normal4.
        /// </summary>
        static List<Transform> Places(Component owner, string name, int count) =>
            Enumerable.Range(0, count).Select(i => Child(owner.gameObject, name + i).transform).ToList();

        /// <summary>
        /// The game is added under the controller and named by its type, such as "MemoryWheel". Its
        /// CardsParent child gets a GridLayoutGroup, which lays out the children placed there. The
        /// card template is the shared one passed in.
        /// </summary>
        static T CardGame<T>(CategoriesController controller, Card card) where T : CardGame
        {
            var game = Add<T>(controller, typeof(T).Name);
            game.CardsParent = Child(game.gameObject, "CardsParent").transform;
            game.Grid = game.CardsParent.gameObject.AddComponent<GridLayoutGroup>();
            game.CardObject = card;
            return game;
        }
    }
}
