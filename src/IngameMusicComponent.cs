/// <summary>
/// Plays battle music chosen by the opponent's class when the object wakes. The class is taken from
/// the first character in player 2's human deck, or from defaultClassMusic when there is no deck or
/// no character. The matching list entry's resource is acquired and played, and it is released
/// again on destroy.
/// </summary>
public class IngameMusicComponent : UnityEngine.MonoBehaviour
{
  public System.Collections.Generic.List<IngameMusicComponent.ClassIngameMusic> ingameMusicList;
  public CardClass defaultClassMusic;
  private IngameMusicComponent.ClassIngameMusic ingameMusic;

  private void Awake()
  {
    Deck player2HumanDeck = LevelManager.Instance.Player2HumanDeck;
    CharacterAsset characterAsset = player2HumanDeck == null || player2HumanDeck.characters.Count <= 0 ? null : player2HumanDeck.characters[0];
    CardClass opponentClass = characterAsset != null ? characterAsset.cardClass : this.defaultClassMusic;
    this.ingameMusic = this.ingameMusicList.Find(x => x.opponentClass == opponentClass);
    // A missing object or a missing AudioClipComponent only logs a message; the resource stays
    // acquired until OnDestroy releases it.
    UnityEngine.GameObject gameObject = this.ingameMusic.resourceClassMusic.Acquire();
    if (gameObject != null)
    {
      AudioClipComponent component = gameObject.GetComponent<AudioClipComponent>();
      if (component != null)
        component.Play();
      else
        Util.Log("Cannot find music for class " + this.ingameMusic.opponentClass.ToString(), false);
    }
    else
      Util.Log("Cannot find music for class " + this.ingameMusic.opponentClass.ToString(), false);
  }

  private void OnDestroy()
  {
    if (this.ingameMusic == null)
      return;
    this.ingameMusic.resourceClassMusic.Release(false);
  }

  [System.Serializable]
  public class ClassIngameMusic
  {
    public CardClass opponentClass;
    public ResourceClassMusic resourceClassMusic;
  }
}
