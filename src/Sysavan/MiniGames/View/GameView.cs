/*
 * Base for card-game result views. Zenject calls InjectServices to supply the IJsonService that
 * subclasses use in Set to decode a stored answer before they report TimeIsOver.
 */
using Sysavan.Core.Json;
using Sysavan.Presentation.HomePage.Home.Questions;
using UnityEngine;
using Zenject;

using Question = Sysavan.Domain.Games.Questions.Question;

namespace Sysavan.MiniGames.View
{
    public abstract class GameView : MonoBehaviour
    {
        protected IJsonService _jsonService;
        
        QuestionUI _questionUI;
        
        [Inject]
        public void InjectServices(IJsonService jsonService)
        {
            _jsonService = jsonService;
        }

        public abstract void Set(Answer answer, Question questionModel);

        public abstract bool TimeIsOver { get; }
    }
}
