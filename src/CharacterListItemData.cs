/*
 * List data for a character entity; the CHARACTER playable type is asserted at construction and on
 * every charInst read, which casts the entity to CharacterInstance.
 */
using UnityEngine;

public class CharacterListItemData : CardListItemData
{
    public CharacterListItemData(EntityInstance entInst_) : base(entInst_, OwnerType.CHARACTER)
    { 
        Util.Assert(entInst.playableType == PlayableType.CHARACTER);
    }

    public CharacterInstance charInst { get { Util.Assert(entInst.playableType == PlayableType.CHARACTER); return entInst as CharacterInstance; } }
	
}
