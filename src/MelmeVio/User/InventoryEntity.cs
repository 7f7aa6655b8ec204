using System.Collections.Generic;

namespace MelmeVio.User
{
    /// <summary>
    /// Amounts the player holds, by server id. An amount that drops to 0 leaves the inventory.
    /// </summary>
    public class InventoryEntity
    {
        protected Dictionary<int, int> entity_dic = new Dictionary<int, int>();

        /// <summary>
        /// 0 for an id not held.
        /// </summary>
        public int GetEntityAmount(int id)
        {
            int amount;
            return entity_dic.TryGetValue(id, out amount) ? amount : 0;
        }

        public void AddEntity(int id, int count)
        {
            entity_dic[id] = GetEntityAmount(id) + count;
        }

        public void RemoveEntityOfId(int id, int count)
        {
            int amount = GetEntityAmount(id) - count;
            if (amount > 0)
            {
                entity_dic[id] = amount;
            }
            else
            {
                entity_dic.Remove(id);
            }
        }
    }
}
