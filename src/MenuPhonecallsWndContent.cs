/*
 * Runs the phone-calls battle menu. On a full open it picks a random battle from the first
 * PHONECALLS scenario, chooses the player deck, and sets up the energy display, deck details and
 * portrait. bAlreadyOpen limits that setup to once per open: a later OnOpenComplete before OnClose
 * only refreshes the deck info and the side container. Play compares energy with the selected
 * battle's cost, then opens a refill popup, shows a shop prompt or starts the battle directly.
 * RealStartBattle advances a pending tutorial step and requests a bot battle before entering the
 * game.
 */
using UnityEngine;

public class MenuPhonecallsWndContent : MainFrameTemplateWndContent
{
  [Header("Menu Phone Calls specific")]
  public Gfx2DRect holderBattle;

  public MelmeVio.UI.UserEnergyCost energyCost;
  public TimeLockedComponent counterComp;

  public MenuStandingPortrait userPortrait;
  public PVPCharacterDetails userDetails;

  public Gfx2DRect btnChangeDeck;

  /// <summary>
  /// Cleared by OnOpen and OnClose, and set at the end of the full setup in OnOpenComplete.
  /// </summary>
  private bool bAlreadyOpen = false;
  private CharacterAsset userAsset;


  public override void OnOpen()
  {
    base.OnOpen();
    bAlreadyOpen = false;
  }


  public override void OnClose()
  {
    base.OnClose();
    bAlreadyOpen = false;
  }

  public override void OnKeyBackPressed()
  {

    // The back key does nothing while a menu tutorial or the connecting feedback is on screen.
    // When this is the first window, back goes to the saga battles menu instead of closing.
    if (!TutorialManager.Instance.IsMenuTutorialOnScreen())
    {
      if (UIManager.Instance.IsConnectingFeedbackOnScreen())
      {
        // Do nothing because we can't cancel from this connection. (either loading scene or PvP game filding)
      }
      else if (WindowManager.Instance.IsWindowIdFirst("phonecallsMenu"))
      {
        WindowManager.Instance.OpenSagaBattlesMenuAsync();
      }
      else
      {
        WindowManager.Instance.CloseWindow(true);
      }
    }
  }

  public override void OnOpenComplete()
  {
    // Deck info is refreshed on every call, including the short path below.
    userDetails.UpdateDeckInfo(MelmeVio.User.User.Instance.GetDefaultDeck());

    if (bAlreadyOpen)
    {
      m_sideContainer.UpdateInterface();
      return;
    }

    Setup(MainMenuItemType.MenuPhonecalls);

    base.OnOpenComplete();

    if (counterComp != null)
    {
      counterComp.Init();
    }

    // The battle holder is shown only while the time-locked counter reports unlocked.
    holderBattle.gameObject.SetActive(!counterComp.IsLocked);

    Scenario scenario = ScenarioManager.Instance.FindFirstScenario(Scenario.Type.PHONECALLS);
    // The battle is stored on ScenarioManager, so OnPlayBtnPressed and the battle start read the
    // same choice.
    ScenarioManager.Instance.SelectedBattle = scenario.battles[Util.RandomRange(0, scenario.battles.Count)];

    // The change-deck button shows when the server part is off or there are at least two custom
    // decks. With the server part on and one custom deck, it is hidden.
    btnChangeDeck.gameObject.SetActive(!SystemSettings.EnableServerPart || CardMetaManager.Instance.customDecks.Count >= 2);

    // Battles that allow deck choice use the user's default deck. All others use the battle's
    // fixed player deck.
    if (ScenarioManager.Instance.SelectedBattle.playerSelectableDeck)
    {
      LevelManager.Instance.PlayerHumanDeck = MelmeVio.User.User.Instance.GetDefaultDeck();
    }
    else
    {
      LevelManager.Instance.PlayerHumanDeck = ScenarioManager.Instance.SelectedBattle.playerDeck;
    }

    if (holderBattle.gameObject.activeInHierarchy)
    {
      Scenario sp = ScenarioManager.Instance.FindFirstScenario(Scenario.Type.PHONECALLS);
      // The cost shown comes from the scenario's first battle and is paired with the current
      // energy.
      energyCost.SetEnergyCost(sp.battles[0].GetEnergyCost(), MelmeVio.UserEnergyManager.Instance.GetEnergy);
      
      holderBattle.RefreshLayout();
    }

    // The first character of the chosen deck feeds the details panel and the class portrait
    // fallback.
    userAsset = LevelManager.Instance.PlayerHumanDeck.characters[0];

    userDetails.gameObject.SetActive(true);
    userDetails.Setup(userAsset, PVPCharacterDetails.PVPCharacterType.PLAYER);

    // An avatar product with a UI prefab takes priority. Without one, the portrait falls back to
    // the character's class resource.
    if (MelmeVio.User.User.Instance.AvatarProduct != null && MelmeVio.User.User.Instance.AvatarProduct.uiPrefabRes != null)
    {
      var cloneObject = MelmeVio.User.User.Instance.AvatarProduct.uiPrefabRes.Acquire();
      if (cloneObject != null)
      {
        userPortrait.InitStandingPortrait(cloneObject, MenuStandingPortrait.StandingPortraitType.TYPE_AVATAR);
      }
    }
    else
    {
      // Set portrait to User class.
      ResourceSelectDecksHeroes selectDeckResource = CardViewManager.Instance.cardInfoAsset.GetClassSelectDeckHero(userAsset.cardClass);
      if (selectDeckResource != null)
        userPortrait.InitStandingPortrait(selectDeckResource.Acquire(), MenuStandingPortrait.StandingPortraitType.TYPE_CLASS);
    }

    bAlreadyOpen = true;
  }


  public void OnSelectDeckBtnPressed()
  {
    WindowManager.Instance.OpenWindow("deckSelectMenu", false, null);
  }

  public void OnPlayBtnPressed()
  {
    Util.Assert(ScenarioManager.Instance.SelectedBattle != null);
    Util.Assert(ScenarioManager.Instance.SelectedScenario != null);

    // Check end of ticket, energy selected for this battle.
    if (MelmeVio.UserEnergyManager.Instance.GetEnergy < ScenarioManager.Instance.SelectedBattle.GetEnergyCost())
    {
      if (MelmeVio.User.User.Instance.GetInventory.HasItemsInInventory(SystemSettings.Instance.EnergyRefillCost))
      {
        // Open refill menu with diamonds.
        MenuEnergyRefillContext ctx = new MenuEnergyRefillContext();

        // A successful refill starts the battle through the same RealStartBattle path.
        ctx.onEnergyRefillComplete.AddListener(RealStartBattle);
        WindowManager.Instance.OpenWindow("energyRefillPopup", false, ctx);
      }
      else
      {
        // Open Popup to Diamond shop
        WindowManager.Instance.ShowContinuePopup("You need more Diamonds. Visit the shop to get some more.", () =>
          {
            WindowManager.Instance.OpenShopMenuAsync();
          });
      }
    }
    else
    {
      WindowManager.Instance.CloseWindow(true);
      RealStartBattle();
    }
  }

  public void RealStartBattle()
  {
    // If the player is on the phone-calls battle tutorial step, that step is validated and its
    // sequence is forced to end before the battle starts.
    if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.PHONECALLS_TUT_BATTLE_BTN)
    {
      TutorialManager.Instance.ValidateStep(TutorialMenuStep.PHONECALLS_TUT_BATTLE_BTN);

      // Force by-pass of sequnece to leave
      TutorialManager.Instance.OnTutorialSequenceValidated();
    }

    LevelManager.Instance.GameType = CardGameType.VSBOT;
    // Windows close and the game is entered only after the start-battle request completes.
    LevelManager.MakeRequestStartBattle(delegate
    {
      WindowManager.Instance.CloseAllWindows();

      LevelManager.Instance.EnterGame();
    });
  }

  /// <summary>
  /// Checks the lock again with the same holder and cost logic as OnOpenComplete, so the menu can
  /// react when the counter changes.
  /// </summary>
  public void UpdateTimeLockedComponent()
  {
    if (counterComp != null)
    {
      var isLocked = counterComp.IsLocked;
      holderBattle.gameObject.SetActive(!isLocked);

      if (holderBattle.gameObject.activeInHierarchy)
      {
        Scenario sp = ScenarioManager.Instance.FindFirstScenario(Scenario.Type.PHONECALLS);
        energyCost.SetEnergyCost(sp.battles[0].GetEnergyCost(), MelmeVio.UserEnergyManager.Instance.GetEnergy);

        holderBattle.RefreshLayout();
      }
    }
  }
}
