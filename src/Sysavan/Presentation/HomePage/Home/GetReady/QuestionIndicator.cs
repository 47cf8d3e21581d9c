/*
 * Maps the results of earlier questions onto a row of lights: one light per answered question,
 * then a highlight for the current question, and the rest empty.
 */
using System;
using Sysavan.Services;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GetReady
{
    public class QuestionIndicator : MonoBehaviour
    {
        #region Fields

        public QuestionLight[] questionLights;

        #endregion

        #region Methods

        public void Set(bool[] previousResults)
        {
            // One light must stay free for the highlight, so five lights accept at most four
            // results.
            if (previousResults.Length > questionLights.Length - 1)
                throw new ArgumentOutOfRangeException(nameof(previousResults));

            for (int i = 0; i < questionLights.Length; i++)
            {
                // For example, five lights with [true, false] become Correct, Wrong, Highlight,
                // Empty, Empty.
                if (i < previousResults.Length)
                    questionLights[i].state = previousResults[i] ? QuestionLightState.Correct : QuestionLightState.Wrong;
                else if (i == previousResults.Length)
                    questionLights[i].state = QuestionLightState.Highlight;
                else
                    questionLights[i].state = QuestionLightState.Empty;
            }
        }

        #endregion
    }
}
