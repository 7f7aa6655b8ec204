/*
 * Scene-wide singleton that answers ability lookups from the entities in its
 * CardAbilityManagerAsset and maps between client ability ids and server ability ids. The two id
 * spaces are linked by name: the name of the server's ability table row is matched against an
 * entity's cardAbilityName. Failed lookups give null, "[NONE]" or -1 rather than throwing.
 */
using MelmeVio.Data;

public class CardAbilityManager : GenericComponent, IManager
{		
	public CardAbilityManagerAsset cardAbilityManagerAsset;
	
	
	//***********************************
	// VARIABLES
	//***********************************
	static CardAbilityManager ms_instance = null;

	
	//*****************************
	// PROPERTIES
	//*****************************
	public static CardAbilityManager Instance
	{
		get { return ms_instance; }
	}
	
	
	//*****************************
	// MONO BEHAVIOR
	//*****************************
	void Awake()
	{
		if(ms_instance == null)
		{
			ms_instance = this;
		}
		else
		{
			DestroyImmediate(this);
		}
	}

	void OnDestroy()
	{
		if(object.ReferenceEquals(ms_instance, this))
		{
			ms_instance = null;
		}
	}
	
	
	//*****************************
	// IManager IMPLEMENTATION
	//*****************************
	
	#region IManager implementation
	public void OnInit()
	{
		//Empty
	}


	public System.Collections.IEnumerator CoPostInit()
	{
		yield return null;
	}


	public void OnPostInit()
	{
		StartCoroutine(CoPostInit());
	}
	#endregion
	
	//*****************************
	// PUBLIC INTERFACE
	//*****************************
    public System.Collections.Generic.List<CardAction> GetSpellActionsForClientId(int clientId)
	{
        CardAbilityEntity entity = cardAbilityManagerAsset.GetEntityForClientId(clientId);
		// Returns the entity's own action list, so changes the caller makes change the asset's
		// data.
		return (entity == null ? null : entity.actions);
	}

    public string GetSpellNameForClientId(int clientId)
	{
        CardAbilityEntity entity = cardAbilityManagerAsset.GetEntityForClientId(clientId);
        // Gives the entity's name member, not its cardAbilityName.
        return (entity == null ? "[NONE]" : entity.name);
	}

    public int GetSpellClientIdForServerId(int serverID)
    {
        // Server id to client id goes table row by id, then entity by the row's name, then the
        // entity's cardAbilityId; a miss at either step gives -1.
        CardAbilityCollection.CardAbility ab = StaticDataManager.Instance.GetCardAbilityTableData.GetCardAbilityById(serverID);

        if (ab == null)
        {
            return -1;
        }

        CardAbilityEntity entity = cardAbilityManagerAsset.GetEntityForName(ab.name);

        if (entity == null)
        {
            return -1;
        }

        return entity.cardAbilityId;
    }

    public int GetSpellServerIdForClientId(int clientID)
    {
        // -1 is the not-found value from the method above, so it maps back to -1 without a lookup.
        if (clientID == -1)
        {
            return -1;
        }

        CardAbilityEntity entity = cardAbilityManagerAsset.GetEntityForClientId(clientID);

        if (entity == null)
        {
            return -1;
        }

        CardAbilityCollection.CardAbility ab = StaticDataManager.Instance.GetCardAbilityTableData.GetCardAbilityByName(entity.cardAbilityName);

        if (ab == null)
        {
            return -1;
        }

        return ab.id;    
    }
}
