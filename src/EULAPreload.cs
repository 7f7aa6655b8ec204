/*
 * Gates startup on free storage: Awake creates the request manager when none exists, then Start
 * loads settings if needed, compares free space with the configured minimum, and either shows a
 * close-app popup or initializes the user, recording FAILED or PASSED in HasPassedPreload.
 */
using UnityEngine;

public class EULAPreload : MonoBehaviour {
	public SystemSettings systemSettings;
	public RequestManagerPlayer serverPrefab;

	protected virtual void Awake() {
		if(RequestManagerPlayer.Instance == null) {
			Instantiate(serverPrefab);
	    }
	}

	protected virtual void Start() {
		if(SystemSettings.Instance == null) {
			// Calling OnEnable on the assigned asset is expected to set SystemSettings.Instance,
			// which the space check below reads unguarded.
			systemSettings.OnEnable ();
		}
		PELDENOR.AssetBundles.AssetBundlesUtils utils = new PELDENOR.AssetBundles.AssetBundlesUtils ();
		if( utils.GetAvailableSpace() < SystemSettings.Instance.minSpaceStartGame ) {
			ErrorHandler.OpenPopUp("Error", SystemSettings.Instance.errorNoSpace , false, new GenericPopupButton[] { ErrorHandler.MakeButton("closeApp") });
			Legal.LegalManager.HasPassedPreload = Legal.LegalManager.LegalStartCheck.FAILED;
		} else {
			//Initialize user here
			RequestManagerPlayer.Instance.InitUser (false);
			Legal.LegalManager.HasPassedPreload = Legal.LegalManager.LegalStartCheck.PASSED;
		}
	}
}
