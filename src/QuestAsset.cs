/*
 * Defines quest data whose values grow with the player's level. LevelValue is value plus
 * incrementPerUserLevel times the level, and QuestValue interpolates between two LevelValues using
 * either the stored m_factor or a fresh random factor. The overloads without a level read the
 * player's CurrentLevel from GameplayManager. ProductInfo turns a QuestValue into a ProductAmount,
 * and CloneWithLinkBroken makes a runtime copy of the asset.
 */
using System;
using UnityEngine;

public class QuestAsset : ScriptableObject
{
    [Serializable]
    public class LevelValue
    {
        public float incrementPerUserLevel;
        public float value = 1.0f;

        /// <summary>
        /// Floors the scaled value, e.g. value 1, increment 0.5 and level 3 give 2.5, which becomes
        /// 2.
        /// </summary>
        public int GetValue(int iLevel)
        {
            return Mathf.FloorToInt(value + (incrementPerUserLevel * iLevel));
        }
        public int GetValue()
        {
            return GetValue(GameplayManager.Instance.player.CurrentLevel);
        }

        public float GetValueF(int iLevel)
        {
            return (value + (incrementPerUserLevel * iLevel));
        }
        public float GetValueF()
        {
            return GetValueF(GameplayManager.Instance.player.CurrentLevel);
        }

    }

    [Serializable]
    public class QuestValue
    {
        public LevelValue minValue;
        public LevelValue maxValue;
        public float m_factor;

        /// <summary>
        /// Uses the stored m_factor, so it returns the same result until SetNewValue is called.
        /// Example: min 10, max 20 and factor 0.3 give 13. Mathf.Lerp clamps the factor to the
        /// range 0 to 1.
        /// </summary>
        public int GetValue(int iLevel)
        {
            return Mathf.RoundToInt(Mathf.Lerp(minValue.value + (minValue.incrementPerUserLevel * iLevel), maxValue.value + (maxValue.incrementPerUserLevel * iLevel), m_factor));
        }
        public int GetValue()
        {
            return GetValue(GameplayManager.Instance.player.CurrentLevel);
        }

        /// <summary>
        /// Draws a new factor on each call and does not store it, so m_factor and GetValue are
        /// unchanged.
        /// </summary>
        public int GetNewValue(int iLevel)
        {
            float factor = Util.RandomRange(0f, 1f);
            return Mathf.RoundToInt(Mathf.Lerp(minValue.value + (minValue.incrementPerUserLevel * iLevel), maxValue.value + (maxValue.incrementPerUserLevel * iLevel), factor));
        }
        public float GetNewValueF(int iLevel)
        {
            float factor = Util.RandomRange(0f, 1f);
            return (Mathf.Lerp(minValue.value + (minValue.incrementPerUserLevel * iLevel), maxValue.value + (maxValue.incrementPerUserLevel * iLevel), factor));
        }
        public float GetNewValueF()
        {
            return GetNewValueF(GameplayManager.Instance.player.CurrentLevel);
        }
        public int GetNewValue()
        {
            return GetNewValue(GameplayManager.Instance.player.CurrentLevel);
        }

        /// <summary>
        /// Stores a random factor, so later GetValue calls share one roll.
        /// </summary>
        public void SetNewValue()
        {
            m_factor = Util.RandomRange(0f, 1f);
        }
    }

    [Serializable]
    public class ProductInfo
    {
        [ReadOnly]
        public int database_id;
        public ProductAsset product;
        public QuestValue amount;

        public ProductAmount GetNewValue()
        {
            return GetNewValue(GameplayManager.Instance.player.CurrentLevel);
        }

        /// <summary>
        /// Each call rolls a new amount for the given level.
        /// </summary>
        public ProductAmount GetNewValue(int playerLevel)
        {
            return new ProductAmount() { product = product, amount = amount.GetNewValue(playerLevel) };
        }
    }

    public string questId;
    public QuestCategoryEnum category;

    /// <summary>
    /// Instantiate makes a separate copy, so changes to the clone leave the asset untouched. Unity
    /// names the copy after the source with "(Clone)" added, and that name becomes questId.
    /// </summary>
    public virtual QuestAsset CloneWithLinkBroken()
    {
        UnityEngine.Object clone = UnityEngine.Object.Instantiate(this);
        QuestAsset res = clone as QuestAsset;
        res.questId = res.name;
        return res;
    }

}
