/*
 * On Awake, applies the quality level from the assigned data asset. Without an asset it reapplies
 * the current level, then logs the device model and level name.
 */
using UnityEngine;

public class GameQuality : MonoBehaviour
{
    public GameQualityData qualityData;

    private int GetQualityLevel()
    {
        if (qualityData == null)
            return QualitySettings.GetQualityLevel();

        return qualityData.GetQualityLevel();
    }

    private void Awake()
    {
        // Passing true also applies the expensive quality changes right away.
        QualitySettings.SetQualityLevel(GetQualityLevel(), true);

        Debug.Log("DeviceModel=" + SystemInfo.deviceModel);
        Debug.Log("QualityLevel=" + QualitySettings.names[QualitySettings.GetQualityLevel()]);
    }
}
