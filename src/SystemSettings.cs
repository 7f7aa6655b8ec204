/*
 * Holds game-wide tunables in a Unity asset and serves them through getters that prefer values
 * from the server's game-settings table. OnEnable stores the loaded asset in a static Instance,
 * which static members and other code read. Most getters follow one path: a string key is looked
 * up through GetGameSettingValueAsString, which asks StaticDataManager once it reports being
 * initialized and otherwise hands back the serialized default; typed wrappers then parse that
 * string. Because EnableServerPart returns true, getters that test it take the server branch, and
 * local fields act as fallbacks when the data or key is absent. Screen-ratio and device-list
 * checks, server URLs and a cached build number round it out.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System;
using System.Net.Sockets;
using System.Globalization;
using MelmeVio.Data;
using MelmeVio;

/// <summary>
/// The asset is created from the editor's Create menu; the values in that asset, not these
/// initializers, are what a build reads unless the server overrides them.
/// </summary>
[CreateAssetMenu(fileName = "SystemSettings", menuName = "Meta/SystemSettings", order = 0)]
public class SystemSettings : ScriptableObject
{
    [ReadOnly]
    public byte[] version;
    public bool showStateMachineLogs = true;
    public bool showEventLogs = true;

    public bool disableMusic;
    [SerializeField]
    private bool showDebugMenus;
    public bool showDebugBattleInfo;

    [SerializeField]
    private bool enableServerPart;
    public bool fakeServerForStudyGroup;
    public bool forceAllCardsInCollection;
    public bool saveDecksModificationForSVNCommit;

    [SerializeField]
    private bool showFPS;
    public bool debugShowXPInWinScreen;

    public int HACK_ForceUserId;
    public bool fakeIAP;

    [SerializeField]
    private bool useAssetBundles;

    /// <summary>
    /// These static flags return constants and ignore the serialized fields of the same names, so
    /// editing showDebugMenus, enableServerPart or showFPS in the inspector has no effect through
    /// these properties.
    /// </summary>
    public static bool ShowDebugMenus { get { return false; } }
    public static bool EnableServerPart { get { return true; } }
    public static bool ShowFPS { get { return false; } }
    /// <summary>
    /// Falls back to true while no asset has been enabled yet, so early callers assume asset
    /// bundles are in use.
    /// </summary>
    public static bool UseAssetBundles { get { return Instance != null ? Instance.useAssetBundles : true; } }

    [Tooltip("Client Only")]
    public string errorNoSpace;

    /// <summary>
    /// Unity stores enum fields by their integer value, so changing these numbers changes what
    /// existing assets hold in envType.
    /// </summary>
    public enum EnvType
    {
        ENV_DEV = 1,
        ENV_STG = 2,
        ENV_DZN = 3,
        ENV_REV = 4,
		ENV_LIVE = 5,
        ENV_U_MELRADOR = 100
    };

    public int maxCardsInDeck = 30;
    public int maxDecksPerClass = 5;
    public int maxCustomDecks = 20;

    /// <summary>
    /// Both values are products: 5 * 60 is 300 and 10 * 60 is 600, in whatever unit the callers
    /// use.
    /// </summary>
    public int phonecallInterval = 5 * 60;
    public int phonecallTTL = 10 * 60;

    public int freeBoxInterval = 22;

    public int cooldownAPIUserShopRequest = 5 * 60;
    public string dailyDealsInfoText = "All cards you unlocked will cycle here within a 3 moth period. The offers refresh every 24 HOURS.";

    /// <summary>
    /// Set only by OnEnable; it is null until the asset loads, and if several SystemSettings assets
    /// are enabled, the last one enabled wins.
    /// </summary>
    private static SystemSettings _instance;
    public static SystemSettings Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Keys into the server's game-settings table; each pairs with the serialized field that serves
    /// as its fallback value.
    /// </summary>
    private const string sDeckLimitKey = "deck_limit_card_number";
    private const string sMaxDecksPerClassKey = "max_decks_per_class";
    private const string sMaxCustomDecksKey = "max_custom_decks";
    private const string sPhonecallInterval = "phonecall_interval";
    private const string sFreeBoxInterval = "freeBoxRecurrence";
    private const string sCooldownAPIUserShopRequest = "cooldownAPIUserShopRequest";
    private const string sDailyDealsInfoText = "dailyDealsInfoText";
    private const string sPhonecallTTL = "phonecall_ttl";

    public bool useCardCopiesInInventarRestriction = true;

    public bool skipVideos = true;
    public bool useTalkingHeads = true;

    public int userNameMinLength = 3;
    public int userNameMaxLength = 16;

    public int mulliganTotalWaitingTimeInSec = 20;
    public int mulliganSecToShowCountDown = 15;

    public int ingamePVPTurnLimitInSec = 60;
    public int ingamePVPTurnSecToShowCountDown = 30;

    private const string sUserNameMinLength = "username_min_length";
    private const string sUserNameMaxLength = "username_max_length";

    /// <summary>
    /// Not serialized, so these ids come only from the initializers unless the server table
    /// supplies the matching keys.
    /// </summary>
    private int itemGoldServerId = 5;
    private int itemDiamondServerId = 8;
    private const string sItemGoldServerId = "hard_currency_item_server_id";
    private const string sItemDiamondServerId = "diamond_currency_item_server_id";

    /// <summary>
    /// Of these addresses, only serverAddressLive is read by GetBaseServerURL; envType does not
    /// choose among them in the shown code.
    /// </summary>
    public string serverAddressDev = string.Empty;
    public string serverAddressStg = string.Empty;
    public string serverAddressDzn = string.Empty;
    public string serverAddressRev = string.Empty;
	public string serverAddressLive = string.Empty;
	public string serverAddressUserMelrador = string.Empty;
	public EnvType envType = EnvType.ENV_DEV;

    public string HACK_ForceUserPassword = string.Empty;

    private const string sMinimumLegendaryCardsForUpgrade = "card_upgrade_remaining_card_count_legendary";
    private const string sMinimumNormalCardsForUpgrade = "card_upgrade_remaining_card_count";
    public int minimumLegendaryCardsForUpgrade = 1;
    public int minimumNormalCardsForUpgrade = 2;

    private const string sMinLevelStrength = "min_level_strength";
    private const string sMinLevelDexterity = "min_level_dexterity";
    private const string sMinLevelWisdom = "min_level_wisdom";

    public int minLevelStrength = 1;
    public int minLevelDexterity = 2;
    public int minLevelWisdom = 3;

    public int debugTestGameplayLevel = 3;

    private const string sMinLevelToSkipOpenBoxAnims = "min_level_to_skip_open_box";
    public int minLevelToSkipOpenBoxAnims = 1;
    private const string sMinLevelDailyLogin = "min_level_daily_login";
    public int minLevelDailyLogin = 2;

    /// <summary>
    /// Semicolon-separated device model names; matching is a case-insensitive substring test, so
    /// separators and order do not matter.
    /// </summary>
    private string roundEdgePadBottomDevices = "iPhone10,3;iPhone10,6;";
    private const string sRoundEdgePadBottomDevices = "round_edge_pad_devices_bottom";

    [SerializeField]
    private string helpshiftLink = "https://support.example/a/support-info/";
    private const string sHelpshiftLink = "helpshift_link";

    public string URLAndroidOpenStore = "https://play.google.com/store/apps/details?id=APP_ID_PLACEHOLDER";
    public string URLiOSOpenStore = "https://itunes.apple.com/us/app/APP_ID_PLACEHOLDER";
    public string URLFeedbackHelpshift = "https://support.example/a/game/";
    private const string sURLAndroidOpenStore = "url_android_open_store";
    private const string sURLiOSOpenStore = "url_ios_open_store";
    private const string sURLFeedbackHelpshift = "feedback_helpshift";

    private const string sEulaAndroid = "eula_android";
    public string defaultEulaAndroid;
    private const string sEulaIos = "eula_ios";
    public string defaultEulaIos;

    private const string sPrivacyPolicy = "privacy_policy";
    public string defaultPrivacyPolicy;

    private int defaultEnergyPointTime = 60;
    private string sEnergyPointTime = "energy_point_time";
    private int defaultEnergyMaxPoints = 200;
    private string sEnergyMaxPoints = "energy_max_points";

    private const string sGamePlaySpeed = "gameplay_speed_factor";
    /// <summary>
    /// Range only governs inspector editing; the server value is clamped separately in
    /// GamePlaySpeed, and this local value is returned as is.
    /// </summary>
    [Range(1.0f, 2.0f)]
    private float gamePlaySpeed = 1.5f;

    private const string sIngameDetailsDelay = "ingame_details_delay";
    public float ingameDetailsDelay = 0.5f;

    private const string sMinLevelToUnlockSpeedUp = "min_level_to_unlock_speed_up";
    /// <summary>
    /// At 999 the local fallback keeps the speed-up locked unless the server sets a lower level.
    /// </summary>
    private int minLevelToUnlockSpeedUp = 999;

    private int defaultEnergyRefillId = 8;
    private int defaultEnergyRefillType = 1;
    private int defaultEnergyRefillCount = 1;
    private string sEnergyRefillIdKey = "energy_refill_id";
    private string sEnergyRefillTypeKey = "energy_refill_type";
    private string sEnergyRefillCountKey = "energy_refill_count";

    private int dafaultRateMeMaxShow = 3;
    private const string sRateMeMaxShow = "RateMeMaxShow";

    private const string sKeyDisablePostprocessing = "disable_postprocessing";

    // shuffle mana formula
    private const string sEnablePlayerShuffleManaBiased = "enable_player_shuffle_mana_biased";
    [SerializeField]
    private bool enablePlayerShuffleManaBiased = true;
    public bool EnablePlayerShuffleManaBiased
    {
        get
        {
            // The bool travels as an int: the field becomes 1 or 0 as the default string, and any
            // server value other than 0 reads as true, so "2" gives true and a missing key returns
            // the field.
            if (EnableServerPart)
                return GetGameSettingValueAsInt(sEnablePlayerShuffleManaBiased, (enablePlayerShuffleManaBiased) ? 1 : 0) == 0 ? false : true;
            return enablePlayerShuffleManaBiased;
        }
    }

    private const string sEnableBotShuffleManaBiased = "enable_bot_shuffle_mana_biased";
    [SerializeField]
    private bool enableBotShuffleManaBiased = true;
    public bool EnableBotShuffleManaBiased
    {
        get
        {
            if (EnableServerPart)
                return GetGameSettingValueAsInt(sEnableBotShuffleManaBiased, (enableBotShuffleManaBiased) ? 1 : 0) == 0 ? false : true;
            return enableBotShuffleManaBiased;
        }
    }

    // Connecting Feedback
    private const string sConnectingFeedbackDelay = "connecting_feedback_delay";
    [SerializeField]
    private float connectingFeedbackDelay = 0.0f;
    /// <summary>
    /// Uses the invariant-culture float parser, so a server value such as "0.25" parses the same on
    /// every device locale.
    /// </summary>
    public float ConnectingFeedbackDelay
    {
        get
        {
            if (EnableServerPart)
                return GetGameSettingValueAsFloat(sConnectingFeedbackDelay, connectingFeedbackDelay);
            return connectingFeedbackDelay;
        }
    }

    /// <summary>
    /// Unity calls OnEnable when the asset loads, which publishes this asset as the static
    /// Instance.
    /// </summary>
    public void OnEnable()
    {
        _instance = this;
    }

    /// <summary>
    /// Returns the live address whatever envType holds.
    /// </summary>
    public string GetBaseServerURL()
    {
		return serverAddressLive;
    }

    /// <summary>
    /// Appends "api/" with no separator check, so the base must end in a slash: a base of "host/"
    /// yields "host/api/", while "host" yields "hostapi/".
    /// </summary>
    public string GetServerURL()
    {
        string finalUrl = GetBaseServerURL();

        finalUrl += "api/";

        return finalUrl;
    }

    /// <summary>
    /// Appends "iap" with no trailing slash, giving "host/iap" for a base of "host/".
    /// </summary>
    public string GetIAPServerURL()
    {
        string finalUrl = GetBaseServerURL();

        finalUrl += "iap";

        return finalUrl;
    }

    /// <summary>
    /// Same shape as the getters below: server value under the key, serialized field as fallback,
    /// and int.Parse throws if the server sends a non-integer string.
    /// </summary>
    public int GetCardsInUserDeckLimit
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sDeckLimitKey, maxCardsInDeck);
            }
            return maxCardsInDeck;
        }
    }

    public int GetMaxDecksPerClassLimit
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sMaxDecksPerClassKey, maxDecksPerClass);
            }
            return maxDecksPerClass;
        }
    }

    public int GetMaxCustomDecksLimit
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sMaxCustomDecksKey, maxCustomDecks);
            }
            return maxCustomDecks;
        }
    }

    public int GetPhonecallInterval
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sPhonecallInterval, phonecallInterval);
            }
            return phonecallInterval;
        }
    }

    public int GetFreeBoxInterval
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sFreeBoxInterval, freeBoxInterval);
            }
            return freeBoxInterval;
        }
    }

    public int GetCooldownAPIUserShopRequest
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sCooldownAPIUserShopRequest, cooldownAPIUserShopRequest);
            }
            return cooldownAPIUserShopRequest;
        }
    }

    public string GetDailyDealsInfoText
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsString(sDailyDealsInfoText, dailyDealsInfoText);
            }
            return dailyDealsInfoText;
        }
    }

    public int GetPhonecallsTTL
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sPhonecallTTL, phonecallTTL);
            }
            return phonecallTTL;
        }
    }

    /// <summary>
    /// These four skip the EnableServerPart test and always consult the table; before the data is
    /// initialized they still return the local defaults.
    /// </summary>
    public int GetUserNameMinLength { get { return GetGameSettingValueAsInt(sUserNameMinLength, userNameMinLength); } }
    public int GetUserNameMaxLength { get { return GetGameSettingValueAsInt(sUserNameMaxLength, userNameMaxLength); } }

    public int GetItemGoldServerId { get { return GetGameSettingValueAsInt(sItemGoldServerId, itemGoldServerId); } }
    public int GetItemDiamondServerId { get { return GetGameSettingValueAsInt(sItemDiamondServerId, itemDiamondServerId); } }

    public int GetMinimumLegendaryCardsForUpgrade
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sMinimumLegendaryCardsForUpgrade, minimumLegendaryCardsForUpgrade);
            }
            return minimumLegendaryCardsForUpgrade;
        }
    }

    public int GetMinimumNormalCardsForUpgrade
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sMinimumNormalCardsForUpgrade, minimumNormalCardsForUpgrade);
            }
            return minimumNormalCardsForUpgrade;
        }
    }

    /// <summary>
    /// In the server branch a missing key yields 0, not minLevelStrength; the serialized level is
    /// used only when the server part is off. The four getters below behave the same way.
    /// </summary>
    public int MinLevelStrength
    {
        get
        {
            if (EnableServerPart)
                return GetGameSettingValueAsInt(sMinLevelStrength, 0);
            return minLevelStrength;
        }
    }

    public int MinLevelDexterity
    {
        get
        {
            if (EnableServerPart)
                return GetGameSettingValueAsInt(sMinLevelDexterity, 0);
            return minLevelDexterity;
        }
    }

    public int MinLevelWisdom
    {
        get
        {
            if (EnableServerPart)
                return GetGameSettingValueAsInt(sMinLevelWisdom, 0);
            return minLevelWisdom;
        }
    }

    public int MinLevelToSkipOpenBoxAnims
    {
        get
        {
            if (EnableServerPart)
                return GetGameSettingValueAsInt(sMinLevelToSkipOpenBoxAnims, 0);
            return minLevelToSkipOpenBoxAnims;
        }
    }

    public int MinLevelDailyLogin
    {
        get
        {
            if (EnableServerPart)
                return GetGameSettingValueAsInt(sMinLevelDailyLogin, 0);
            return minLevelDailyLogin;
        }
    }

	/// <summary>
	/// Compares width over height against 2.0 minus float epsilon: a 2436 by 1125 screen gives
	/// about 2.17 and returns true, while 1920 by 1080 gives about 1.78 and returns false.
	/// </summary>
	public bool HasLeftRightPad() {
		float ratio = Screen.width / (float)Screen.height;
		const float LEFT_RIGHT_PAD_RATIO = 2.0f;
		return ratio >= (LEFT_RIGHT_PAD_RATIO - Mathf.Epsilon);
	}

	/// <summary>
	/// Checks StaticDataManager and its settings data itself before asking for the value, and
	/// returns the local list when either is missing.
	/// </summary>
	string GetRoundEdgePadBottomDevice {
		get {
			if (EnableServerPart 
                && StaticDataManager.Instance != null 
                && StaticDataManager.Instance.GetGameSettingsData != null)
			{
				return GetGameSettingValueAsString(sRoundEdgePadBottomDevices, roundEdgePadBottomDevices);
			}
			return roundEdgePadBottomDevices;
		}
	}

	/// <summary>
	/// True when the current device model appears in the bottom-pad list, e.g. model "iPhone10,3"
	/// against the default list.
	/// </summary>
	public bool HasBottomPad() {
		return ContainsCurrentDeviceWithDeviceList (GetRoundEdgePadBottomDevice);
	}

    public string HelpshiftLink
    {
        get
        {
            // Tests the serialized enableServerPart field rather than the static property, so the
            // server link is used only when that box is ticked in the asset.
            if (enableServerPart)
            {
                return GetGameSettingValueAsString(sHelpshiftLink, helpshiftLink);
            }
            return helpshiftLink;
        }
    }

    public string EULAANdroid
    {
        get
        {
            if (EnableServerPart)
            {
                // When the server part is on, a missing key gives an empty string rather than
                // defaultEulaAndroid; the iOS and privacy getters below do the same.
                return GetGameSettingValueAsString (sEulaAndroid, string.Empty);
            }
            return defaultEulaAndroid;
        }
    }

    public string EULAIos
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsString (sEulaIos, string.Empty);
            }
            return defaultEulaIos;
        }
    }

/// <summary>
/// Returns the Android text on every platform; EULAIos is not consulted here.
/// </summary>
public string EULA
    {
        get
        {
           return EULAANdroid;
        }
    }

    public string PrivacyPolicy
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsString(sPrivacyPolicy, string.Empty);
            }
            return defaultPrivacyPolicy;
        }
    }

    #region Game Speed Difficulty

    public int EnergyPointTime
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sEnergyPointTime, defaultEnergyPointTime);
            }
            return defaultEnergyPointTime;
        }
    }

    public int EnergyMaxPoints
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sEnergyMaxPoints, defaultEnergyMaxPoints);
            }
            return defaultEnergyMaxPoints;
        }
    }

    /// <summary>
    /// Server values are clamped to the 1.0 to 2.0 range: "3" becomes 2.0 and "0.5" becomes 1.0.
    /// </summary>
    public float GamePlaySpeed
    {
        get
        {
            if (EnableServerPart)
            {
                float gameSpeed = GetGameSettingValueAsFloat(sGamePlaySpeed, gamePlaySpeed);
                return Mathf.Clamp(gameSpeed, 1.0f, 2.0f);
            }
            return gamePlaySpeed;
        }
    }

    public float IngameDetailsDelay
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsFloat(sIngameDetailsDelay, ingameDetailsDelay);
            }
            return ingameDetailsDelay;
        }
    }

    public int MinLevelToUnlockSpeedUp
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sMinLevelToUnlockSpeedUp, minLevelToUnlockSpeedUp);
            }
            return minLevelToUnlockSpeedUp;
        }
    }
    #endregion

    /// <summary>
    /// Builds a fresh ServerReward on each read, so callers may modify the result without affecting
    /// later reads; the type is a plain cast of the stored int, and the defaults 8, 1 and 1 form
    /// the fallback.
    /// </summary>
    public ServerReward EnergyRefillCost
    {
        get
        {
            ServerReward serverReward = new ServerReward();

            if (EnableServerPart)
            {
                serverReward.referenceId = GetGameSettingValueAsInt(sEnergyRefillIdKey, defaultEnergyRefillId);
                serverReward.type = (ServerRewardType)GetGameSettingValueAsInt(sEnergyRefillTypeKey, defaultEnergyRefillType);
                serverReward.count = GetGameSettingValueAsInt(sEnergyRefillCountKey, defaultEnergyRefillCount);
            }
            else
            {
                serverReward.referenceId = defaultEnergyRefillId;
                serverReward.type = (ServerRewardType)defaultEnergyRefillType;
                serverReward.count = defaultEnergyRefillCount;
            }

            return serverReward;
        }
    }

    public string GetURLAndroidOpenStore
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsString(sURLAndroidOpenStore, URLAndroidOpenStore);
            }
            return URLAndroidOpenStore;
        }
    }

    public string GetURLiOSOpenStore
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsString(sURLiOSOpenStore, URLiOSOpenStore);
            }
            return URLiOSOpenStore;
        }
    }

    public string GetURLFeedbackHelpshift
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsString(sURLFeedbackHelpshift, URLFeedbackHelpshift);
            }
            return URLFeedbackHelpshift;
        }
    }

    public int GetRateMeMaxShow
    {
        get
        {
            if (EnableServerPart)
            {
                return GetGameSettingValueAsInt(sRateMeMaxShow, dafaultRateMeMaxShow);
            }
            return dafaultRateMeMaxShow;
        }
    }

    /// <summary>
    /// Lowercases both sides and tests whether the model is a substring of the list. A model that
    /// is a prefix of a listed entry also matches, and an empty model string matches any list,
    /// since Contains with an empty argument returns true.
    /// </summary>
    bool ContainsCurrentDeviceWithDeviceList(string deviceList)
    {
        return deviceList.ToLower().Contains(SystemInfo.deviceModel.ToLower());
    }

    bool ContainsCurrentDeviceWithKey(string key)
    {
        // A missing key returns an empty list, which matches no device unless the model string is
        // itself empty.
        return ContainsCurrentDeviceWithDeviceList(GetGameSettingValueAsString(key));
    }

    /// <summary>
    /// There is no local device list; without server data this reads an empty string and returns
    /// false for any non-empty model.
    /// </summary>
    public bool DisablePostprocessing
    {
        get
        {
            if (EnableServerPart)
            {
                return ContainsCurrentDeviceWithKey(sKeyDisablePostprocessing);
            }
            return false;
        }
    }

    /// <summary>
    /// Sets the engine's frame-rate target to 60; nothing in this class calls it, so callers must
    /// invoke it themselves.
    /// </summary>
    public static void SetTargetFPS()
    {
        Application.targetFrameRate = 60;
    }

    public static bool HasRequestCompression()
    {
        return true;
    }

    /// <summary>
    /// Only answers from the server table once StaticDataManager exists and reports IsInited;
    /// before that every typed getter in this class resolves to its default, which callers should
    /// expect during startup.
    /// </summary>
    public string GetGameSettingValueAsString(string key, string sDefaultVal = "")
    {
        if (StaticDataManager.Instance != null
            && StaticDataManager.Instance.IsInited())
            return StaticDataManager.Instance.GetGameSettingsData.GetValueForKey(key, sDefaultVal);
        return sDefaultVal;
    }

    /// <summary>
    /// The default goes through ToString so both paths share one parser; int.Parse throws a
    /// FormatException on values like "1.5" or an empty server string.
    /// </summary>
    public int GetGameSettingValueAsInt(string key, int nDefaultVal)
    {
        return int.Parse(GetGameSettingValueAsString(key, nDefaultVal.ToString()));
    }

    /// <summary>
    /// Same round trip as the int version, for values that may exceed int range.
    /// </summary>
    public long GetGameSettingValueAsLong(string key, long nDefaultVal)
    {
        return long.Parse(GetGameSettingValueAsString(key, nDefaultVal.ToString()));
    }

    public bool GetGameSettingValueAsBool(string key)
    {
        // The default is the empty string, so a missing key reads as false, and only the exact
        // string "1" counts as true, not "true" or "2".
        return GetGameSettingValueAsString(key) == "1";
    }

    /// <summary>
    /// With a default of 0.5 and no server key, the string "0.5" is produced and parsed back to
    /// 0.5.
    /// </summary>
    public float GetGameSettingValueAsFloat(string key, float nDefaultVal)
    {
        // The default is formatted and parsed under the invariant culture, so it round-trips.
        // The server string is parsed under that culture too.
        return float.Parse(GetGameSettingValueAsString(key, nDefaultVal.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
    }

    #region Client only
    /// <summary>
    /// 100 * 1024 is 102400; the unit is whatever the free-space check that reads it uses.
    /// </summary>
    [Tooltip("Client Only")]
    public ulong minSpaceStartGame = 100 * 1024;
    /// <summary>
    /// -1 marks the number as not yet read, so the file is loaded on the first access only and the
    /// result is shared by every instance.
    /// </summary>
    private static int buildNumberCached = -1;
    public static int GetBuildNumber
    {
        get
        {
            if (buildNumberCached == -1)
            {
                // The build number is read from a text file in the streaming-assets folder.
                string filePath = Path.Combine(Application.streamingAssetsPath, "buildNumber.txt");
                string data = string.Empty;
				try
				{
                	// On platforms where the streaming-assets path is a URL (it contains "://"),
                	// plain file reads cannot reach it, so WWW is used instead.
                	if (filePath.Contains("://") == true)
                	{
                    	using (WWW www = new WWW (filePath))
                    	{
                        	// Spins on the calling thread until the request completes, blocking it
                        	// for the whole read.
                        	while (!www.isDone)
                        	{
                        	}
                        	data = www.text;
                    	}
                	}else
                	{
                    	data = File.ReadAllText (filePath);
                	}
				}catch(System.Exception ) {
				}
                

                // Any exception above leaves data empty, so parsing fails; TryParse writes 0 on
                // failure, which the next branch overwrites.
                if (int.TryParse(data, out buildNumberCached))
                {
                    Util.Log("BuildNumber: " + buildNumberCached, false);
                }
                else
                {
                    // 1000 marks an unreadable or non-numeric file; since it is not -1, it is
                    // cached and the file is not tried again.
                    buildNumberCached = 1000;
                    Util.Log("BuildNumber: error: " + buildNumberCached, false);
                }
            }
            return buildNumberCached;
        }
    }
    #endregion
}
