/*
 * Holds level-wide state for the card game: string key/value settings cached in a list and written
 * to a SQLite GeneralSettings table, the human decks and game type for the next battle, entering
 * and leaving the battle scene, and the start and end battle requests. With the server part
 * enabled, the end-battle callback applies the server's win result to local scenario progress,
 * energy, level and inventory. It also queues reward groups that menus later dequeue for display.
 * LoadData replaces generalSettings with the table's rows, and the key getters and setters then
 * search that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelmeVio.Time;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Cached setting row; existsInDB chooses UPDATE instead of INSERT when the row is saved.
	/// </summary>
	public class KVPair
    {
		public string key;
		public string value;
		public bool existsInDB;

		public KVPair(string key_, string value_, bool existsInDB_) {
			key = key_;
			value = value_;
			existsInDB = existsInDB_;
		}
    }

	public MelmeVioProductsAsset productsAsset;
	public CardGameAsset cardGameAsset;

	[NonSerialized]
	public Gfx2DRect cardGameMainObject;

	[NonSerialized]
	public int xpBeforeEndBattle;
	public ResourceGeneric cardGameResource;

	public List<LevelManager.KVPair> generalSettings;
	
	/// <summary>
	/// Reached through GameplayManager, so it is null while no GameplayManager instance exists.
	/// </summary>
	public static LevelManager Instance { get { return GameplayManager.Instance == null ? null : GameplayManager.Instance.levelManager; } }
	
	public void AfterLoad()
	{

	}

    public bool GetBoolKey(string key)
    {
		// A missing key gets a "0" row added for a later save, but kvp stays null here, so this
		// call returns false.
		KVPair kvp = generalSettings.Find(kvp => kvp.key == key);
		if (kvp == null)
        {
			// Default to false
			generalSettings.Add(new KVPair(key, "0", false));
        }

		// Any non-empty value other than "0" counts as true, e.g. "1" or "yes"; "" and "0" are
		// false.
		return kvp != null && kvp.value.Length > 0 && kvp.value != "0";
    }

	public void SetBoolKey(string key, bool value)
    {
		KVPair kvp = generalSettings.Find(kvp => kvp.key == key);
		if (kvp == null)
        {
			kvp = new KVPair(key, "0", false);
			generalSettings.Add(kvp);
		}
		kvp.value = value ? "1" : "0";
		// Saves every cached pair, not just this one, so rows queued by earlier getters are
		// inserted too.
		SaveGeneralSettings();
		kvp.existsInDB = true;
    }

	private const string HasSeenIntro_KEY = "HasSeenIntro";
	public bool HasSeenIntro
	{
		get
		{
			return GetBoolKey(HasSeenIntro_KEY);
		}
		set
		{
			SetBoolKey(HasSeenIntro_KEY, value);
		}
	}
	
	private const string HasSeenFirstInput_KEY = "HasSeenFirstInput";
	public bool HasSeenFirstInput
	{
		get
		{
			return GetBoolKey(HasSeenFirstInput_KEY);
		}
		set
		{
			SetBoolKey(HasSeenFirstInput_KEY, value);
		}
	}

	public int GetIntKey(string key, int defaultValue = -1)
    {
		KVPair kvp = generalSettings.Find(kvp => kvp.key == key);
		if (kvp == null)
		{
			// A missing key is cached with the default as text, so the next save writes it to the
			// table.
			kvp = new KVPair(key, defaultValue.ToString(), false);
			generalSettings.Add(kvp);
		}

		// int.TryParse overwrites returnValue, so a stored value that is not an integer, such as
		// "abc", yields 0 rather than defaultValue.
		int returnValue = defaultValue;
		int.TryParse(kvp.value, out returnValue);
		return returnValue;
	}

	public void SetIntKey(string key, int value)
	{
		KVPair kvp = generalSettings.Find(kvp => kvp.key == key);
		if (kvp == null)
		{
			kvp = new KVPair(key, value.ToString(), false);
			generalSettings.Add(kvp);
		}

		kvp.value = value.ToString();
		SaveGeneralSettings();
		kvp.existsInDB = true;
	}


	/// <summary>
	/// Replaces the cached list with every row of GeneralSettings, each marked as already in the
	/// database.
	/// </summary>
	void LoadGeneralSettings()
    {
		generalSettings = new List<KVPair>();
		string sqlSelect = "SELECT Key, Value FROM GeneralSettings;";
		SqliteDatabase sqlDatabase = new SqliteDatabase(Statistics.databaseFileName);

		try
		{
			DataTable dbResult = sqlDatabase.ExecuteQuery(sqlSelect);
			foreach (DataRow singleRow in dbResult.Rows)
			{
				string key = singleRow["Key"] as string;
				string value = singleRow["Value"] as string;
				KVPair kvPair = new KVPair(key, value, true);
				generalSettings.Add(kvPair);
			}
		}
		catch (SqliteException sqlEx)
		{
			// On a SQLite error the list keeps whatever rows were read before it, possibly none.
			Debug.LogError("[DB Exception]: " + sqlEx);
		}
	}

	private static string EscapeSqlLiteral(string text)
	{
		// Doubles single quotes as SQL string literals require, e.g. it's becomes it''s; null
		// passes through unchanged.
		return text == null ? null : text.Replace("'", "''");
	}

	public void SaveGeneralSettingsEntry(KVPair kvPair, ref string sqlCommands)
    {
		// Appends one statement to sqlCommands; {0} is the key and {1} the value in both forms,
		// though UPDATE names the value first.
		string sqlCommand = (kvPair.existsInDB)
			? "UPDATE GeneralSettings SET Value = '{1}' WHERE Key = '{0}';"
			: "INSERT INTO  GeneralSettings(  Key, Value ) VALUES ( '{0}', '{1}' );";

		sqlCommands += String.Format(sqlCommand, EscapeSqlLiteral(kvPair.key), EscapeSqlLiteral(kvPair.value));
	}

	public bool SaveGeneralSettings()
	{
		// Each pair runs as its own BEGIN/COMMIT script on a new database object; the first
		// failure stops the loop and returns false, leaving earlier pairs written.
		foreach (KVPair kvPair in generalSettings)
		{
			string sqlCommands = "BEGIN;";
			SaveGeneralSettingsEntry(kvPair, ref sqlCommands);
			sqlCommands += "COMMIT;";
			Util.Log("SQL->" + sqlCommands);
			SqliteDatabase sqlDatabase = new SqliteDatabase(Statistics.databaseFileName);
			try
			{
				sqlDatabase.ExecuteScript(sqlCommands);
				// After a successful write the row exists, so later saves of this pair use UPDATE.
				kvPair.existsInDB = true;
			}
			catch (SqliteException sqlEx)
			{
				Debug.LogError("[DB Exception]: " + sqlEx + " query=" + sqlCommands);
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Coroutine run from GameplayManager's post-init: loads settings, waits one frame, then calls
	/// AfterLoad.
	/// </summary>
	public IEnumerator LoadData()
	{
		LoadGeneralSettings();
		yield return null;

		AfterLoad();
	}


	#region DECK RELATED CODE
	/// <summary>
	/// Deck for the human player in the next battle; MakeRequestStartBattle sets it for phone-call
	/// battles.
	/// </summary>
	private Deck currentPlayerHumanDeck;
	public Deck PlayerHumanDeck
	{
		get
		{
			return currentPlayerHumanDeck;
		}
		set
		{
			currentPlayerHumanDeck = value;
		}
	}

	private Deck currentPlayer2HumanDeck;
	public Deck Player2HumanDeck
	{
		get
		{
			return currentPlayer2HumanDeck;
		}
		set
		{
			currentPlayer2HumanDeck = value;
		}
	}

	public CardGameType GameType { get; set; }
	public MultiplayerGameType MultiplayerType { get; set; }
	#endregion

	#region GAME FLOW CODE
	/// <summary>
	/// Win starts at 1, so Lose is 2 and Abandon is 3.
	/// </summary>
	public enum ExitGameState
	{
		Win = 1,
		Lose,
		Abandon
	}

	public void EnterGame()
	{
		Gfx2DRect uiParent = UIManager.Instance.uiCamera.uiParent;

		GameObject cardGameMainObjectPrefab;
		
		// Acquire here is balanced by Release in ExitGame.
		cardGameMainObjectPrefab = cardGameResource.Acquire();
		
		Util.Assert(cardGameMainObjectPrefab != null, "Assert Failed -> cardGameMainObjectPrefab != null");
		cardGameMainObject = GameObject.Instantiate(cardGameMainObjectPrefab).GetComponent<Gfx2DRect>();

		cardGameMainObject.SetParent(uiParent);
		cardGameMainObject.gameObject.SetActive(true);
		CardGameLogic.Instance.Enter();

		uiParent.RefreshLayout(true);
		
		// Reset to 0 here; the win path of MakeRequestEndBattle later stores the user's XP before
		// rewards are applied.
		xpBeforeEndBattle = 0;
		BattleStatisticsManager.Instance.OnBattleEnter();
	}

	public void ExitGame()
	{
		// Battle logic is left only if its instance still exists, but the scene object below is
		// destroyed either way, so EnterGame must have created it.
		if (CardGameLogic.Instance != null)
		{
			Util.SetGamePlaySpeedUp(false);
			CardGameLogic.Instance.Exit();
		}
        
		Util.Destroy(cardGameMainObject.gameObject);
		cardGameMainObject = null;
		
		cardGameResource.Release(false);
		
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// True from the start of a win or lose request until its callback runs.
	/// </summary>
	private bool requestInProgress;
	public bool RequestInProgress
	{
		get => requestInProgress;
	}

	/// <summary>
	/// Opens the win menu without any request; StartWinRequest is what reports the win.
	/// </summary>
	public void StartWin()
	{
		Util.SetGamePlaySpeedUp(false);
		Onboarding.SetTargetScenario(ScenarioManager.Instance.SelectedBattle);
		WindowManager.Instance.OpenWindow("winMenu");
	}

	public IEnumerator StartWinRequest()
	{
		requestInProgress = true;
		// The coroutine ends after one frame while the request goes on; completion shows through
		// requestInProgress and endBattleRequestFinished.
		LevelManager.MakeRequestEndBattle(ExitGameState.Win, () => 
		{
			Onboarding.SetTargetScenario(ScenarioManager.Instance.SelectedBattle);
			BattleStatisticsManager.Instance.OnBattleEnd(ExitGameState.Win);
			StopCoroutine(StartWinRequest());
			requestInProgress = false;
			endBattleRequestFinished?.Invoke();
		});
		yield return null;
	}

	public void StartLose()
	{
		Util.SetGamePlaySpeedUp(false);
		WindowManager.Instance.OpenWindow("loseMenu");
	}

	public IEnumerator StartLoseRequest()
	{
		requestInProgress = true;
		LevelManager.MakeRequestEndBattle(ExitGameState.Lose, () => 
		{
			BattleStatisticsManager.Instance.OnBattleEnd(ExitGameState.Lose);
			StopCoroutine(StartLoseRequest());
			requestInProgress = false;
			endBattleRequestFinished?.Invoke();
		});
		yield return null;
	}

	public void OnRestart()
	{
		// Restarting happens only with the server part disabled, and only while a battle scene
		// exists and its game is not running.
		if (SystemSettings.EnableServerPart)
		{
			return;
		}

		if (cardGameMainObject && CardGameLogic.Instance.IsGameRunning() == false)
		{
			// Ends the current battle as abandoned with connection feedback, then exits the logic
			// and re-enters it once a new start request completes.
			LevelManager.MakeRequestEndBattle(ExitGameState.Abandon, () => 
			{
				CardGameLogic.Instance.Exit();
				LevelManager.MakeRequestStartBattle(() => 
				{
					CardGameLogic.Instance.Enter();
				});
			}, true);
		}
	}

	#endregion
	
	
	#region REQUESTS
	/// <summary>
	/// Starts a battle and calls action when ready. With the server part enabled this is a PUT for
	/// the selected battle id, and action runs inside the response callback; otherwise action runs
	/// at once between a fade and an unfade.
	/// </summary>
	public static void MakeRequestStartBattle(Action action)
	{
		RequestStartBattle request = new RequestStartBattle(RequestManagerPlayer.Instance);
		if (SystemSettings.EnableServerPart)
		{
			request.Init(RequestBase.MethodEnum.put, ScenarioManager.Instance.SelectedBattle.id);
			request.SetCallbacks((RequestBase r) => {
				RequestStartBattle requestStartBattle = r as RequestStartBattle;
				string responsePayload = request.GetResponsePayload();
				RequestStartBattle.Response startBattleResponse = new RequestStartBattle.Response();
				// The payload is read into the common response first; phone-call battles read the
				// same payload again into their own response type.
				JsonUtility.FromJsonOverwrite(responsePayload, startBattleResponse);

				// sync new energy offset
				MelmeVio.UserEnergyManager.Instance.SyncEnergy(startBattleResponse.remainingEnergy);

				Util.Log("Battle.Unique.Id=" + startBattleResponse.missionUniqueId);
				Util.Log("Remaining.Energy=" + MelmeVio.UserEnergyManager.Instance.GetEnergy);

				if (ScenarioManager.Instance.SelectedBattle.scenario.type == Scenario.Type.PHONECALLS) {
					RequestStartBattle.PhonecallResponse phonecallStartBattleResponse = new RequestStartBattle.PhonecallResponse();
					JsonUtility.FromJsonOverwrite(responsePayload, phonecallStartBattleResponse);
					Util.Log("LevelManager.MakeRequestStartBattle: chosenBattle=" + phonecallStartBattleResponse.scenarioBattle);

					// An unreadable start date ends the callback with FormatException before any
					// battle or deck is changed.
					if (ServerTime.ParseServerTime(phonecallStartBattleResponse.startDate, out ScenarioManager.Instance.phonecallStartDate) == false)
					{
						throw new FormatException();
					}
					ScenarioBattle chosenBattle = ScenarioManager.Instance.FindScenarioBattle(phonecallStartBattleResponse.scenarioBattle);
					// The server picks the phone-call battle; if it is known locally it becomes
					// the selected battle, with the user's default deck preferred over the
					// battle's own player deck.
					if (chosenBattle != null)
					{
						ScenarioManager.Instance.SelectedBattle = chosenBattle;
						if (MelmeVio.User.User.Instance.HasDefaultDeck())
						{
							LevelManager.Instance.PlayerHumanDeck = MelmeVio.User.User.Instance.GetDefaultDeck();
						}
						else
						{
							LevelManager.Instance.PlayerHumanDeck = chosenBattle.playerDeck;
						}
						LevelManager.Instance.Player2HumanDeck = chosenBattle.enemyDeck;
					}

					// Uses the selected battle after the switch above, or the original one when
					// the server's choice was not found, and persists it with the start date.
					ScenarioManager.Instance.lastPhonecallPlayedId = ScenarioManager.Instance.SelectedBattle.id;
					SerializationManager.Instance.UpdatePhonecallsData(ScenarioManager.Instance.phonecallStartDate.ToString(), ScenarioManager.Instance.lastPhonecallPlayedId);
				}

				Statistics.SendEventStartBattle(startBattleResponse.missionUniqueId);

				action();
                
				CardGameLogic.Instance.battlePlayId = startBattleResponse.missionUniqueId;

                UICamera.Instance.fadeToBlack.StartUnfade();
			});
			RequestManagerPlayer.Instance.MakeRequest(request);
		}
		else
		{
            UICamera.Instance.fadeToBlack.StartFade(null,null);
			action();
			UICamera.Instance.fadeToBlack.StartUnfade();
			
		}
	}

	private static bool HasRewardOfType(List<Reward> rewards, RewardType rewardType)
    {
		return Util.TrueForAny(rewards, r => r.type == rewardType);
	}

	/// <summary>
	/// Reports a battle end and calls action when done. Without connection feedback the request
	/// shows the wifi widget with 3 extra seconds of delay. Local last-battle info is updated
	/// before the request is sent.
	/// </summary>
	public static void MakeRequestEndBattle(ExitGameState endState, Action action, bool useConnectionFeedback = false)
	{
		TutorialManager.canActivateTutorial = true;
		RequestEndBattle request = new RequestEndBattle(RequestManagerPlayer.Instance, endState);
		request.showConnectingFeedback = useConnectionFeedback;
		if (!useConnectionFeedback) {
			request.showWifiConnecting = true;
			request.wifiWidgetDelayInSeconds += 3f;
		}
		ScenarioManager.Instance.UpdateLastBattleInfo(endState, ScenarioManager.Instance.SelectedScenario.type);
		if (SystemSettings.EnableServerPart)
		{
			request.Init(RequestBase.MethodEnum.put, ScenarioManager.Instance.SelectedBattle.id);
			request.SetCallbacks((RequestBase r) => { 
				RequestEndBattle requestEndBattle = r as RequestEndBattle;
                string responsePayload = request.GetResponsePayload();
				
				if (CardGameLogic.Instance != null)
				{
					Statistics.SendEventEndBattle(CardGameLogic.Instance.battlePlayId, endState);
				}

				// Only a win changes local state; Lose and Abandon just call action.
				if (endState == ExitGameState.Win)
                {
					RequestEndBattle.HelperResponse battleEndResponse = new RequestEndBattle.HelperResponse();

					JsonUtility.FromJsonOverwrite(responsePayload, battleEndResponse);
					
					// sync new energy offset
					MelmeVio.UserEnergyManager.Instance.SyncEnergy(battleEndResponse.remainingEnergy);
					
					Util.Log("Remaining.Energy=" + MelmeVio.UserEnergyManager.Instance.GetEnergy);
					
					Instance.IsLevelUp = battleEndResponse.isLevelUp;
					
					int lastLevel = MelmeVio.User.User.Instance.Level;
					
					ScenarioBattle chosenBattle = ScenarioManager.Instance.SelectedBattle;
					
					Util.Log("LevelManager.MakeRequestStartBattle: chosenBattle=" + chosenBattle.id);
					
					// A battle still UNLOCKED has never been won, so this win is its first.
					if (chosenBattle.state == ScenarioState.UNLOCKED)
					{
						Instance.IsFirstBattleWin = true;
					}
					
					chosenBattle.state = ScenarioState.WON;
					// The win opens the scenario's next battle, as the server's progress does.
					int nextBattle = chosenBattle.scenario.battles.IndexOf(chosenBattle) + 1;
					// Example: battles A WON, B UNLOCKED, C LOCKED; winning B gives nextBattle 2,
					// so C becomes UNLOCKED, and the scenario stays unwon because C is not WON.
					if (nextBattle < chosenBattle.scenario.battles.Count && chosenBattle.scenario.battles[nextBattle].state == ScenarioState.LOCKED)
					{
						chosenBattle.scenario.battles[nextBattle].state = ScenarioState.UNLOCKED;
					}
					if (chosenBattle.scenario.state != ScenarioState.WON)
					{
						bool scenarioWon = chosenBattle.scenario.battles.TrueForAll(delegate (ScenarioBattle sb)
                        {
							return sb.state == ScenarioState.WON;
						});
						if (scenarioWon)
						{
							chosenBattle.scenario.state = ScenarioState.WON;
						}
					}

					// Captured before any reward below is given.
					Instance.xpBeforeEndBattle = MelmeVio.User.User.Instance.XP;
					bool getNewDecks = false;

					// Level-up entries are applied in order; each one queues its rewards if any is
					// presentable, grants them and sets the user's level, so the last entry's
					// level remains.
					for (int i = 0; i < battleEndResponse.levelUpReward.Count; ++i)
                    {
						RequestEndBattle.LevelUpReward levelUpReward = battleEndResponse.levelUpReward[i];
						List<Reward> clientLevelupRewards = levelUpReward.rewards.ConvertAll(sr => (Reward) sr);
                        if (Util.TrueForAny(clientLevelupRewards, brw => brw.IsPresentable(clientLevelupRewards)))
						{
							Instance.EnqueueShowReward(RewardPresentType.LEVELUP_REWARDS, clientLevelupRewards);
						}
						MelmeVio.User.User.Instance.GetInventory.GiveRewards(clientLevelupRewards);
						MelmeVio.User.User.Instance.Level = levelUpReward.level;
						getNewDecks = getNewDecks || HasRewardOfType(clientLevelupRewards, RewardType.DECK);
					}
					{
						// Battle rewards are applied after all level-up rewards, so in the queue
						// they follow the level-up groups.
						List<Reward> clientBattleRewards = battleEndResponse.battleReward.ConvertAll(sr => (Reward) sr);
						if (Util.TrueForAny(clientBattleRewards, brw => brw.IsPresentable(clientBattleRewards)))
						{
							Instance.EnqueueShowReward(RewardPresentType.BATTLE_REWARDS, clientBattleRewards);
						}
						MelmeVio.User.User.Instance.GetInventory.GiveRewards(clientBattleRewards);
						getNewDecks = getNewDecks || HasRewardOfType(clientBattleRewards, RewardType.DECK);
					}
					// lastLevel was read before the loop, so the event reports the level before
					// and after this win.
					if(Instance.IsLevelUp)
                    {
						int currentLevel = MelmeVio.User.User.Instance.Level;
						Statistics.SendEventLevelUp(lastLevel, currentLevel);
					}
					// When any reward was a deck, action waits until user decks are synced;
					// otherwise it runs straight away.
					if (getNewDecks)
					{
						CardMetaManager.Instance.SyncUserDecks(action);
					}
					else
					{
						action();
					}
				}
				else
				{
					action();
				}
            });
			RequestManagerPlayer.Instance.MakeRequest(request);
		}
		else
		{
			// Without the server part the selected battle's winReward is queued locally for
			// display.
			if (ScenarioManager.Instance.SelectedBattle != null)
			{
				Instance.EnqueueShowReward(RewardPresentType.BATTLE_REWARDS, ScenarioManager.Instance.SelectedBattle.winReward);
			}
			action();
		}
	}
	#endregion

	/// <summary>
	/// Raised by StartWinRequest and StartLoseRequest when their end-battle callback completes.
	/// </summary>
	public static UnityEvent endBattleRequestFinished = new UnityEvent();

	#region EXTRA DATA
	// Variables to keep track of the extra data

	private bool isLevelUp = false;
	/// <summary>
	/// Set from the server's win response and read back to decide whether to send the level-up
	/// statistics event.
	/// </summary>
	public bool IsLevelUp
	{
		get
		{
			return isLevelUp;
		} 
		set
		{
			isLevelUp = value;
		}
	}
	private bool isFirstBattleWin = false;
	public bool IsFirstBattleWin
	{
		get
		{
			return isFirstBattleWin;
		}
		set
		{
			isFirstBattleWin = value;
		}
	}
	#endregion

	#region REWARDS MANAGER
	public class RewardPresentData
    {
		public RewardPresentType rewardPresentType;
		public List<Reward> rewards;
	}
	/// <summary>
	/// Reward groups in queue order; each entry holds one list and the kind of screen it belongs
	/// to.
	/// </summary>
	List<RewardPresentData> rewardsList = new List<RewardPresentData>();
	public enum RewardPresentType
    {
		NONE = -1,
		BATTLE_REWARDS,
		LEVELUP_REWARDS
    }

	public void EnqueueShowReward(RewardPresentType presentType, List<Reward> rewards)
    {
		// Empty lists are dropped, so every queued group has at least one reward.
		if (rewards.Count > 0)
        {
			RewardPresentData rewardPresentData = new RewardPresentData();
			rewardPresentData.rewardPresentType = presentType;
			rewardPresentData.rewards = rewards;
			rewardsList.Add(rewardPresentData);
		}
	}
	public RewardPresentData DequeueRewards()
    {
		// Takes the oldest group; the list must not be empty, as index 0 on an empty list throws.
		RewardPresentData returnData = rewardsList[0];
		rewardsList.RemoveAt(0);
		return returnData;
	}
	public RewardPresentData DequeueRewards(RewardPresentType presentType)
    {
		// Removes the oldest group of the given kind, or returns null when none is queued.
		int idx = rewardsList.FindIndex(rpdd => rpdd.rewardPresentType == presentType);
		if (idx < 0)
        {
			return null;
        }

		RewardPresentData returnData = rewardsList[idx];
		rewardsList.RemoveAt(idx);
		return returnData;
	}

	public bool HasRewardsOfType(RewardPresentType presentType)
    {
		// Checks only the oldest group of this kind: true when at least one of its rewards is
		// presentable within that group.
		int idx = rewardsList.FindIndex(rpdd => rpdd.rewardPresentType == presentType);
		if (idx < 0)
        {
			return false;
        }

		List<Reward> rewards = rewardsList[idx].rewards;
		return idx >= 0 && rewards.FindAll(r => r.IsPresentable(rewards)).Count > 0;
	}

	public bool HasVisibleRewards()
    {
		// True when any queued group, of either kind, has a presentable reward.
		return Util.TrueForAny(rewardsList, rpd => rpd.rewards.FindAll(rw => rw.IsPresentable(rpd.rewards)).Count > 0);
	}

    public void GoToMenuAfterRewards(bool bExitGame)
    {
        QuestsManager.Instance.mustRequestQuests = true;

        if (bExitGame)
        {
            Instance.ExitGame();
        }

        // The menu follows the selected scenario type: phone calls open their menu while a call is
        // active, PvP opens its battle list, and every other case opens the saga battles menu.
        if (ScenarioManager.Instance.SelectedScenario.type == Scenario.Type.PHONECALLS)
        {
            if (ScenarioManager.Instance.IsPhoneCallActive())
            {
                WindowManager.Instance.OpenWindow("phonecallsMenu", true);
            }
            else
            {
                WindowManager.Instance.OpenSagaBattlesMenuAsync();
            }
        }
        else if (ScenarioManager.Instance.SelectedScenario.type == Scenario.Type.PVP)
        {
            WindowManager.Instance.OpenWindow("pvpBattlesMenu", true);
        }
        else
        {
            WindowManager.Instance.OpenSagaBattlesMenuAsync();
        }
    }
	#endregion

}
