/*
 * Deck draw action, type code 1. It carries one Int32 deck slot, which stays -1 until set and
 * follows the type byte on the wire.
 */
using System.IO;

namespace PVP
{
    public class DrawCardAction : ClientAction
    {
        public int deckSlotId;
        public DrawCardAction()
        {
            deckSlotId = -1;
            type = 1;
        }

        public override void Serialize( BinaryWriter wr )
        {
            base.Serialize(wr);
            wr.Write(deckSlotId);
        }

        public override void Deserialize( BinaryReader re )
        {
            base.Deserialize(re);
            deckSlotId = re.ReadInt32();
        }
    }
}
