/*
 * Binary form of a list of selected game objects. GameObjectAction stores one object as an owner
 * flag, an object type and an index, written as bool, Int16 and Int32, seven bytes in all.
 * CardItemsAction writes the base type byte, then an Int32 count, then each entry. Deserialize
 * reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PVP
{
    public class GameObjectAction
    {
        public bool mine;
        public GameObjectType objectType;
        public int objectIndex;
        public GameObjectAction()
        {
            // -1 until the caller sets it or it is read from a stream.
            objectIndex = -1;
        }

        public void Serialize( BinaryWriter wr )
        {
            wr.Write(mine);
            // Narrowed to Int16 on the wire and widened back on read, so the enum values must fit
            // that range.
            wr.Write((Int16)objectType);
            wr.Write(objectIndex);
        }

        public void Deserialize( BinaryReader re )
        {
            mine = re.ReadBoolean();
            objectType = (GameObjectType)re.ReadInt16();
            objectIndex = re.ReadInt32();
        }
    }

    public class CardItemsAction : ClientAction
    {

        /// <summary>
        /// Deserialize appends to this list without clearing it first.
        /// </summary>
        public List<GameObjectAction> selected_objects = new List<GameObjectAction>();

        public CardItemsAction()
        {
        }

        public override void Serialize( BinaryWriter wr )
        {
            base.Serialize(wr);
            UnityEngine.Debug.Log("CardActionSelectionAction Serialize with count " + selected_objects.Count);
            wr.Write(selected_objects.Count);
            foreach (GameObjectAction a in selected_objects)
            {
                a.Serialize(wr);
            }
        }

        public override void Deserialize( BinaryReader re )
        {
            base.Deserialize(re);
            int sel_obj_count = re.ReadInt32();
            UnityEngine.Debug.Log("CardActionSelectionAction Deserialize with count " + sel_obj_count);
            // each entry holds a bool, an Int16 and an Int32
            if (sel_obj_count < 0 || (long)sel_obj_count * 7 > re.BaseStream.Length - re.BaseStream.Position)
                throw new InvalidDataException("Invalid selected object count " + sel_obj_count);
            // The guard above rejects a negative count or one needing more bytes than remain, e.g.
            // 3 entries need 21 bytes.
            for ( int ind = 0; ind < sel_obj_count; ind++ )
            {
                GameObjectAction a = new GameObjectAction();
                a.Deserialize(re);
                selected_objects.Add(a);
            }
        }
    }
}
