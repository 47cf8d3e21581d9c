/*
 * Handles drag-selection of letters on the grid. The first cell entered while Word is empty starts
 * a new selection, and the next adjacent cell fixes a direction. After that, a cell is added only
 * if it is the next cell in that direction. All selection state is static and shared by every
 * house: the accumulated Word, the selected list, the last accepted cell's coordinates and the
 * locked direction. Each accepted cell appends its char, shows the Select sprite and becomes the
 * new reference cell.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Sysavan.MiniGames.WordsTable
{
    public class LetterHouse : MonoBehaviour
    {
        public RowColumnClass RowColumn;
        public Letter Letter;
        public Image Image;
        public WordsTable WordsTable;
        public static string Word { get; set; }
        /// <summary>
        /// Coordinates of the most recently accepted cell. Each newly entered cell is compared
        /// against this cell, not against the first one.
        /// </summary>
        public static RowColumnClass SavedRowColumn = new();
        public static List<LetterHouse> SelectedLetters = new();
        /// <summary>
        /// Null until the second cell is accepted, and reset to null whenever a new selection
        /// starts.
        /// </summary>
        public static MovementDirection? HandMovementDirection;
        public enum MovementDirection { Right, Left, Up, Down }

        [Serializable]
        public class RowColumnClass
        {
            public int X;
            public int Y;
        }
        public void ChangeSprite(Sprite sprite)
        {
            Image.sprite = sprite;
        }
        private void AddToLettersWord()
        {
            Word += Letter.Char.ToString();
            ChangeSprite(WordsTable.Sprites.Select);
            SelectedLetters.Add(this);
            SavedRowColumn.X = RowColumn.X;
            SavedRowColumn.Y = RowColumn.Y;
        }
        public void PointerEnter()
        {
            if (!WordsTable.IsGameRun)
                return;

            // An empty Word means no selection is in progress. In that case the previous list and
            // direction are cleared before this cell is taken as the first letter.
            if (string.IsNullOrEmpty(Word))
            {
                WordsTable.StopCoroutine();
                SelectedLetters.Clear();
                HandMovementDirection = null;
                AddToLettersWord();
            }
            else
                CheckHandMovementDirection();

        }
        private void CheckHandMovementDirection()
        {
            if (HandMovementDirection == null)
                SetMovementDirection();
            else
                CheckCorrectDirection();
        }
        /// <summary>
        /// Accepts only the single next cell along the locked direction. For example, Right with
        /// saved (2,3) accepts only (3,3), so skipping a cell or turning leaves the selection
        /// unchanged.
        /// </summary>
        private void CheckCorrectDirection()
        {
            switch (HandMovementDirection)
            {
                case MovementDirection.Right:
                    if (SavedRowColumn.X + 1 == RowColumn.X && SavedRowColumn.Y == RowColumn.Y)
                        AddToLettersWord();
                    break;
                case MovementDirection.Left:
                    if (SavedRowColumn.X - 1 == RowColumn.X && SavedRowColumn.Y == RowColumn.Y)
                        AddToLettersWord();
                    break;
                // Up means Y grows by one and Down means Y shrinks by one, matching the checks in
                // SetMovementDirection.
                case MovementDirection.Up:
                    if (SavedRowColumn.Y + 1 == RowColumn.Y && SavedRowColumn.X == RowColumn.X)
                        AddToLettersWord();
                    break;
                case MovementDirection.Down:
                    if (SavedRowColumn.Y - 1 == RowColumn.Y && SavedRowColumn.X == RowColumn.X)
                        AddToLettersWord();
                    break;
            }
        }
        /// <summary>
        /// Accepts only an orthogonal neighbour of the saved cell and locks the direction from it.
        /// A diagonal or distant cell is ignored and the direction stays unset.
        /// </summary>
        private void SetMovementDirection()
        {
            if (SavedRowColumn.X + 1 == RowColumn.X && SavedRowColumn.Y == RowColumn.Y)
            {
                HandMovementDirection = MovementDirection.Right;
                SavedRowColumn.X = RowColumn.X;
                AddToLettersWord();
            }
            else if (SavedRowColumn.X - 1 == RowColumn.X && SavedRowColumn.Y == RowColumn.Y)
            {
                HandMovementDirection = MovementDirection.Left;
                SavedRowColumn.X = RowColumn.X;
                AddToLettersWord();
            }
            else if (SavedRowColumn.Y + 1 == RowColumn.Y && SavedRowColumn.X == RowColumn.X)
            {
                HandMovementDirection = MovementDirection.Up;
                SavedRowColumn.Y = RowColumn.Y;
                AddToLettersWord();
            }
            else if (SavedRowColumn.Y - 1 == RowColumn.Y && SavedRowColumn.X == RowColumn.X)
            {
                HandMovementDirection = MovementDirection.Down;
                SavedRowColumn.Y = RowColumn.Y;
                AddToLettersWord();
            }
        }

        public void PointerUP()
        {

        }


    }
}
