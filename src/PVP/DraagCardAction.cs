/*
 * Hand-card drag action, type code 2. After the type byte it writes the card's Int32 hand index
 * and a bool marking the start of the drag, and reads them back in that order.
 */
using System.IO;

namespace PVP
{
    public class DraagCardAction : ClientAction
    {
        public int cardHandIndex;
        public bool bStartDrag;
        public DraagCardAction()
        {
            type = 2;
        }

        public override void Serialize( BinaryWriter wr )
        {
            base.Serialize(wr);
            wr.Write(cardHandIndex);
            wr.Write(bStartDrag);
        }

        public override void Deserialize( BinaryReader re )
        {
            base.Deserialize(re);
            cardHandIndex = re.ReadInt32();
            bStartDrag = re.ReadBoolean();
        }
    }
}
