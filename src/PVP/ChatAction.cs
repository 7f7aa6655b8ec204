/*
 * Chat message action with type code 100. It is written as the type byte followed by the message
 * as a length-prefixed string.
 */
using System.IO;

using UnityEngine;

namespace PVP
{
    public class ChatAction : ClientAction
    {

        public string sMessage;

        public ChatAction()
        {
            type = 100;
            // Non-null default, so Serialize always has a string to write.
            sMessage = string.Empty;
        }

        public override void Serialize( BinaryWriter wr )
        {
            base.Serialize(wr);
            wr.Write(sMessage);
        }

        public override void Deserialize( BinaryReader re )
        {
            base.Deserialize(re);
            sMessage = re.ReadString();
        }
    }
}
