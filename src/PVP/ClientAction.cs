/*
 * Base network action: a single type byte that subclasses extend with their own fields. GetBytes
 * runs the virtual Serialize into a memory buffer. GetAction peeks at the first byte to choose
 * which subclass to build. That subclass's Deserialize then reads everything, the type included,
 * in the order Serialize wrote it.
 */
using UnityEngine;
using System.IO;

namespace PVP
{
    public class ClientAction
    {
        public byte type;

        /// <summary>
        /// Returns the type alone, boxed in a one-element array.
        /// </summary>
        public object[] GetParams()
        {
            object[] input = { type };
            return input;
        }

        public byte[] GetBytes()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            Serialize(writer);
            return ms.ToArray();
        }

        public static ClientAction GetAction(byte[] argv)
        {
            Stream s = new MemoryStream(argv);
            BinaryReader bReader = new BinaryReader(s);

            ClientAction outAction;

            // PeekChar does not advance the stream, so Deserialize still reads the type byte. At
            // end of stream it returns -1, which falls to default. For the small codes listed, the
            // char value equals the byte.
            switch (bReader.PeekChar())
            {
                // Several codes share a class: 3, 4, 5 and 8 build CardItemsAction, 1, 9 and 10
                // build DrawCardAction, and 6 builds a bare ClientAction. The type each
                // constructor sets is overwritten by the byte that is read.
                case 1:
                    outAction = new DrawCardAction();
                    break;
                case 3:
                    outAction = new CardItemsAction();
                    break;
                case 6:
                    outAction = new ClientAction();
                    break;
                case 4:
                    outAction = new CardItemsAction();
                    break;
                case 5:
                    outAction = new CardItemsAction();
                    break;
                case 7:
                    outAction = new MulliganAction();
                    break;
                case 2:
                    outAction = new DraagCardAction();
                    break;
                case 8:
                    outAction = new CardItemsAction();
                    break;
                case 9:
                    outAction = new DrawCardAction();
                    break;
                case 10:
                    outAction = new DrawCardAction();
                    break;
                default:
                    // Unlisted codes return null and nothing more is read.
                    outAction = null;
                    break;
            }

            if (outAction != null)
                outAction.Deserialize(bReader);
            return outAction;
        }
        public virtual void Serialize( BinaryWriter wr )
        {
            wr.Write(type);
        }
        public virtual void Deserialize( BinaryReader re )
        {
            type = re.ReadByte();
        }
    }
}
