/*
 * Holds the question text of a multiple-choice game; setting Context stores it and shows it in the
 * linked TextMeshPro text.
 */
using TMPro;
using UnityEngine;

namespace Sysavan.MiniGames.Multichoices
{
    public class QuestionMultichoice : MonoBehaviour
    {
        #region Fields
        public TextMeshProUGUI Text;
        
        string _context;
        public string Context
        { 
            
            get => _context;
            set
            {
                
                _context = value;
                Text.text = _context;
            }
        }
        #endregion
    }
}
