using UnityEngine;

namespace PVP
{
    /// <summary>
    /// Scene singleton holding the local player's connection in a PvP battle (null otherwise).
    /// </summary>
    public class PlayersManager : MonoBehaviour
    {
        private static PlayersManager ms_instance;
        public static PlayersManager Instance { get { return ms_instance; } }

        /// The local player's client; set when a PvP battle connects.
        public CardGameClient Me;

        void Awake()
        {
            if (ms_instance == null)
            {
                ms_instance = this;
            }
            else
            {
                DestroyImmediate(this);
            }
        }

        void OnDestroy()
        {
            if (ReferenceEquals(ms_instance, this))
            {
                ms_instance = null;
            }
        }
    }
}
