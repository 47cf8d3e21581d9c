/*
 * Serializable avatar part ids and display name; id is left out of serialization.
 */
using System;

namespace Sysavan.Presentation.HomePage {
    [Serializable]
    public class UnspecifiedCompetitor {
        public string avatarPartIds;
        public string displayName;
        [NonSerialized]
        public long id;
    }
}
