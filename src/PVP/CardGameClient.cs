/*
 * Fixed client description: not the sender, named [Error], ID and deck ID -1, not first, and
 * DoAction ignores every action.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PVP
{
    public class CardGameClient
    {
        public bool IsSender { get { return false; } }
        public string Name { get { return "[Error]"; } }
        public int ID { get { return -1; } }
        public int DeckID { get { return -1; } }
        public bool IsFirst { get { return false; } }

        public void DoAction( ClientAction act )
        {
        }
    }
}
