/*
 * Returns a new list with the items in random order, sorted by one UnityEngine.Random value drawn
 * per item.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sysavan.MiniGames
{
    public static class ShuffleClass
    {
        public static IEnumerable<T> Shuffle<T>(IEnumerable<T> items)
        {
            return items.OrderBy(item => UnityEngine.Random.value).ToList();
        }
    }
}
