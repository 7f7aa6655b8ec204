#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using PELDENOR.AssetBundles;

[System.Serializable]
public class Resource
{
	public enum Type
	{
		NONE = -1,
		CARD,
		HERO,
		HERO_BACKGROUND,
		HERO_ABILITY,
		MENU,
		SCENARIO,
		SCENARIO_BATTLE,
		GENERIC,
		SELECT_DECKS_HEROES,
		DECKS,
        SAGA_CHAPTER_BACKGROUND,
		PRODUCT_ASSETS,
        DECK_COLLECTION_ICON,
        DIALOGUE_BACKGROUND,
        SAGA_BATTLE_ICONS,
        DIALOGUE_AUDIO,
        PRODUCT_BONUS_VISUAL,
        DAILY_LOGIN_SMALL_ITEM,
        LOADING_IMAGE,
        CLASS_MUSIC
	}

	[ReadOnly]
	public Type type;
	public string path = string.Empty;

	private const string RESOURCES_PATH = "/Resources/";
	
	[System.NonSerialized]
	private Object prefab;
  
	public Resource()
	{
		type = GetDefaultType();
	}

	public virtual Type GetDefaultType()
	{
		return Type.CARD;
	}

	string GetABName()
	{
		switch (type)
		{
			case Type.CARD:
			case Type.HERO:
			case Type.HERO_BACKGROUND:
			case Type.HERO_ABILITY:
            case Type.DIALOGUE_AUDIO:
				{
                    if (path.Contains("/0.mandatory/"))
                        return "0_mandatory_cards";
                    if (path.Contains("/1.agency/"))
                        return "1_agency";
                    if (path.Contains("/2.unit/"))
                        return "2_unit";
                    if (path.Contains("/3.the_cult/"))
                        return "3_the_cult";
                    if (path.Contains("/4.church/"))
                        return "4_church";
                    if (path.Contains("/7.neutrals/"))
                        return "7_neutrals";
                    if (path.Contains("/Locations/"))
                        return "mandatory";
                    Util.Assert(false);
                    return "mandatory";
				}
                case Type.MENU:
			    case Type.SAGA_BATTLE_ICONS:
				{
					if (path.Contains("/_mandatory/"))
						return "mandatory";
					return "secondary";
				}
			case Type.SCENARIO_BATTLE:
                return "secondary";
            case Type.CLASS_MUSIC:
                return "class_music";

            default:
				return "mandatory";
		}
	}
	
	void LoadPrefab(System.Type objType)
	{
		if (prefab == null && path.Length > 0)
		{
			var newPath = path;
			if (newPath.Contains(RESOURCES_PATH))
			{
				int resourcesIndex = newPath.IndexOf(RESOURCES_PATH) + RESOURCES_PATH.Length;
				newPath = newPath.Substring(resourcesIndex);
			}			
			prefab = Resources.Load(newPath, objType);
		}
	}

	public GameObject Acquire()
	{
		if (prefab == null)
		{
			if (AssetBundlesManager.Instance != null)
			{
				var fileName = System.IO.Path.GetFileName(path);

				if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(fileName))
				{
					return null;
				}

                //Resources are not a part of AB
				if (prefab == null)
				{
					if (path.Contains(RESOURCES_PATH))
					{
						LoadPrefab(typeof(Object));
						Util.Assert(prefab != null);
					}
					else
					{
						prefab = AssetBundlesManager.Instance.LoadAsset<GameObject>(fileName, GetABName());
					}
				}

				if (prefab == null)
				{
					UnityEngine.Debug.LogWarning("Could not find prefab in asset bundle: " + path + " fileName: " + fileName);
				}
			}
			else
			{
				UnityEngine.Debug.LogWarning("AssetBundleManager is null!! Start the game using LoaderScene!");
			}
		}

		return prefab as GameObject;
	}

	public ScriptableObject AcquireScriptableObject()
	{
		if (prefab == null)
		{
			if (AssetBundlesManager.Instance != null)
			{
				var fileName = System.IO.Path.GetFileName(path);

				if (path.Length == 0 || fileName.Length == 0)
				{
					return null;
				}

				if(fileName.Length == 0)
				{
					UnityEngine.Debug.Log(path);
				}

				prefab = AssetBundlesManager.Instance.LoadAsset<ScriptableObject>(fileName, GetABName());
			}
			else
			{
				UnityEngine.Debug.LogWarning("AssetBundleManager is null!! Start the game using LoaderScene!");
			}
		}

		return prefab as ScriptableObject;
	}

	public void Touch()
	{
		Acquire();
	}

	public void Release(bool notifySystem)
	{
		if (prefab != null)
		{
			if (notifySystem)
			{
				Resources.UnloadAsset(prefab);
			}
			prefab = null;
		}
	}
}

[System.Serializable]
public class ResourceHeroBackground : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.HERO_BACKGROUND;
	}
}
[System.Serializable]
public class ResourceHeroAbility : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.HERO_ABILITY;
	}
}
[System.Serializable]
public class ResourceMenu : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.MENU;
	}
}
[System.Serializable]
public class ResourceScenario : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.SCENARIO;
	}
}
[System.Serializable]
public class ResourceScenarioBattle : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.SCENARIO_BATTLE;
	}
}
[System.Serializable]
public class ResourceSelectDecksHeroes : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.SELECT_DECKS_HEROES;
	}
}
[System.Serializable]
public class ResourceGeneric : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.GENERIC;
	}
}

[System.Serializable]
public class ResourceDecks : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.DECKS;
	}
}

[System.Serializable]
public class ResourceSagaChapterBackground : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.SAGA_CHAPTER_BACKGROUND;
	}
}

[System.Serializable]
public class ResourceProductAsset : Resource
{
	public override Resource.Type GetDefaultType()
	{
		return Type.PRODUCT_ASSETS;
	}
}
[System.Serializable]
public class ResourceDeckCollectionIcon : Resource
{
    public override Resource.Type GetDefaultType()
    {
        return Type.DECK_COLLECTION_ICON;
    }
}
[System.Serializable]
public class ResourceDialogueBackground : Resource
{
    public override Resource.Type GetDefaultType()
    {
        return Type.DIALOGUE_BACKGROUND;
    }
}
[System.Serializable]
public class ResourceSagaBattlesIcon : Resource
{
    public override Resource.Type GetDefaultType()
    {
        return Type.SAGA_BATTLE_ICONS;
    }
}
[System.Serializable]
public class ResourceDialogueAudio : Resource
{
    public override Resource.Type GetDefaultType()
    {
        return Type.DIALOGUE_AUDIO;
    }
}
[System.Serializable]
public class ResourceProductBonusVisual : Resource
{
    public override Resource.Type GetDefaultType()
    {
        return Type.PRODUCT_BONUS_VISUAL;
    }
}
[System.Serializable]
public class ResourceDailyLoginSmallItem : Resource
{
    public override Resource.Type GetDefaultType()
    {
        return Type.DAILY_LOGIN_SMALL_ITEM;
    }
}
[System.Serializable]
public class ResourceLoadingImage : Resource
{
    public override Resource.Type GetDefaultType()
    {
        return Type.LOADING_IMAGE;
    }
}
[System.Serializable]
public class ResourceClassMusic : Resource
{
    public override Resource.Type GetDefaultType()
    {
        return Type.CLASS_MUSIC;
    }
}
