/*
 * Profile tab page that runs its overridable Setup on the first display. In play mode with the
 * server part enabled, it refreshes the user avatar every time it is shown.
 */
using UnityEngine;

public class MenuProfileTabPage : MonoBehaviour
{

  public MenuProfileTabPageList tabPageList;

  public GameObject userAvatarHolder;

  public bool inited = false;

  private void Awake()
  {
    inited = false;
  }

  public void OnShownToUser()
  {
    if (!inited)
    {
      Setup();
    }

    // Change player avatar if new avatar available.
    if (Application.isPlaying && SystemSettings.EnableServerPart)
    {
      SetUserAvatar(MelmeVio.User.User.Instance.AvatarProduct);
    }

    // inited is set after Setup, so Setup runs only on the first show after Awake.
    inited = true;
  }

  protected virtual void Setup()
  {
  }

  protected void SetUserAvatar(ProductAsset prod)
  {
    userAvatarHolder.transform.Clear();

    // The holder is cleared first, so a missing product or prefab leaves it empty.
    if (prod == null || prod.uiPrefabRes == null)
      return ;
      
    GameObject assetItem = prod.uiPrefabRes.Acquire();
    
    if (assetItem != null)
    {
      GameObject go = GameObject.Instantiate(assetItem);
      go.SetActive(true);
      go.transform.SetParent(userAvatarHolder.transform);
      
      userAvatarHolder.GetComponent<Gfx2DRect>().RefreshLayout();
    }
  }
}
