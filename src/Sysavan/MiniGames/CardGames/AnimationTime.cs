/*
 * Finds the length, in seconds, of the first clip with a given name in an animator's controller,
 * and logs and returns zero when no clip matches.
 */
using UnityEngine;

namespace Sysavan.MiniGames.CardGames
{
    public class AnimationTime : MonoBehaviour
    {
        public static float Time(Animator animator, string animationName)
        {
            foreach (var clip in animator.runtimeAnimatorController.animationClips)
            {
                if (clip.name == animationName)
                {
                    return clip.length;
                }
            }

            Debug.Log("Not Found");
            return 0;
        }
    }
}
