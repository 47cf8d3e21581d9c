/*
 * Declares an empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueHistoryItemView : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
