/*
 * Mulligan action carrying card ids: after the type byte it writes an Int16 count and then each id
 * as an Int32. Its constructor sets no type code, so type stays 0 unless assigned. GetAction
 * builds it for code 7.
 */
using System;
using System.IO;

namespace PVP
{
    public class MulliganAction : ClientAction
    {
        public int[] cardIds;

        public override void Serialize( BinaryWriter wr )
        {
            base.Serialize(wr);
            // cardIds must be non-null and hold at most 32767 ids, the largest count an Int16
            // carries.
            wr.Write((Int16)cardIds.Length);
            foreach ( int id in cardIds )
            {
                wr.Write(id);
            }
        }

        public override void Deserialize( BinaryReader re )
        {
            base.Deserialize(re);
            int length = re.ReadInt16();
            // Rejects a negative count or one needing more than the remaining bytes at four per
            // id, e.g. 5 ids need 20 bytes.
            if (length < 0 || (long)length * sizeof(int) > re.BaseStream.Length - re.BaseStream.Position)
                throw new InvalidDataException("Invalid card id count " + length);
            cardIds = new int[length];
            for ( int i = 0; i < length; i++ )
            {
                cardIds[i] = re.ReadInt32();
            }
        }
        /// <summary>
        /// Nested action with no fields of its own. Its type stays 0 unless assigned, and only the
        /// base type byte is serialized.
        /// </summary>
        public class SideAttackAction : ClientAction
        {

            public SideAttackAction()
            {
            }
        }
    }
}
