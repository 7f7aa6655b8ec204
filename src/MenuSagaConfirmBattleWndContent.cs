/*
 * Fills in and runs the confirm window for the battle ScenarioManager has selected. OnOpen shows
 * the player's avatar (or first player-deck character) and the enemy's first character with their
 * class colors, plus the title, description and energy cost. OnOpenComplete decides whether the
 * deck-change section shows. Confirming checks energy: when short, it opens either the refill
 * popup, whose completion starts the battle, or a diamonds message. Otherwise it closes the
 * window, validates the repeat-start tutorial step and starts the battle, with EnterBattle setting
 * the game type and both decks on LevelManager before requesting the start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MelmeVio;
using MelmeVio.User;
using MelmeVio.Data;
using MelmeVio.UI;

public class MenuSagaConfirmBattleWndContent : MenuWindowContent
{
    public Gfx2DRect leftIconHolder;
    public Gfx2DMesh_Sprite leftDecoration;
    /// <summary>
    /// Instances created in OnOpen and destroyed by CloseConfirmBattle, kept here so they can be
    /// removed.
    /// </summary>
    Gfx2DRect leftIcon;

    public Gfx2DRect rightIconHolder;
    public Gfx2DMesh_Sprite rightDecoration;
    Gfx2DRect rightIcon;

    public Gfx2DMesh_Text battleTitle;
    public Gfx2DMesh_Text battleDescription;
    public LocalizedTextsComponent txtStart;

    public UserEnergyCost energyCost;

    public UnityEvent dismissCallback;

    ////////////////////////////
    /// Deck settings
    ////////////////////////////
    public Gfx2DRect changeDeckSection;
    public Gfx2DRect changeDeckPad;

    public Sprite spriteDeckAgency;
    public Sprite spriteDeckTheCult;
    public Sprite spriteDeckTheChurch;
    public Sprite spriteDeckUnit;
    public Sprite spriteDeckNeutral;

    public Gfx2DMesh_Sprite deckIcon;
    public Gfx2DMesh_Text   deckName;

    public Gfx2DRect popupVerticalLayout;
    //////////////////////////////

    private Scenario.Type currentScenarioType = Scenario.Type.ADVENTURE;

    public override void OnOpen()
    {
        base.OnOpen();

        // Without a selected battle nothing is filled in, and the scenario type keeps its previous
        // value or the ADVENTURE default.
        if (ScenarioManager.Instance.SelectedBattle == null)
        {
            return;
        }

        currentScenarioType = ScenarioManager.Instance.SelectedBattle.scenario.type;

        GameObject leftProd;
        ProductAsset avatarProd = MelmeVio.User.User.Instance.AvatarProduct;
        // The avatar's small prefab is used as is; otherwise the first player-deck character's
        // face is acquired. The decoration color below comes from that first deck character in
        // both cases.
        if (avatarProd != null && avatarProd.uiPrefabSmall != null)
        {
            leftProd = avatarProd.uiPrefabSmall;
        }
        else
        {
            leftProd = ScenarioManager.Instance.SelectedBattle.playerDeck.characters[0].faceResource.Acquire();
        }
            

        // Unity's bool conversion treats a missing or destroyed object as false, so no icon is
        // created when neither source gave a prefab.
        if (leftProd)
        {
            leftIcon = Instantiate(leftProd).GetComponent<Gfx2DRect>();
            leftIcon.GetComponent<Gfx2DRect>().SetParent(leftIconHolder.GetComponent<Gfx2DRect>());
            // Aspect ratio is kept and the sprite anchor is set to the horizontal middle for the
            // face inside its holder.
            leftIcon.GetComponent<Gfx2DMesh_Sprite>().keepAspectRatio = true;
            leftIcon.GetComponent<Gfx2DMesh_Sprite>().anchor.x = 0.5f;
            leftIcon.gameObject.SetActive(true);
            leftDecoration.SetColor(CardViewManager.Instance.cardInfoAsset.GetClassColor(ScenarioManager.Instance.SelectedBattle.playerDeck.characters[0].cardClass));
            leftIconHolder.RefreshLayout(false);
        }

        GameObject rightProd = ScenarioManager.Instance.SelectedBattle.enemyDeck.characters[0].faceResource.Acquire();
        if (rightProd != null)
        {
            rightIcon = Instantiate(rightProd).GetComponent<Gfx2DRect>();
            rightIcon.GetComponent<Gfx2DRect>().SetParent(rightIconHolder.GetComponent<Gfx2DRect>());
            rightIcon.GetComponent<Gfx2DMesh_Sprite>().keepAspectRatio = true;
            rightIcon.GetComponent<Gfx2DMesh_Sprite>().anchor.x = 0.5f;
            rightIcon.gameObject.SetActive(true);
            rightDecoration.SetColor(CardViewManager.Instance.cardInfoAsset.GetClassColor(ScenarioManager.Instance.SelectedBattle.enemyDeck.characters[0].cardClass));
            rightIconHolder.RefreshLayout(false);
        }

        battleTitle.SetText(ScenarioManager.Instance.SelectedBattle.name.ToUpper());
        battleDescription.SetText(ScenarioManager.Instance.SelectedBattle.description);
        energyCost.SetEnergyCost(ScenarioManager.Instance.SelectedBattle.GetEnergyCost(), MelmeVio.UserEnergyManager.Instance.GetEnergy);
        txtStart.gameObject.SetActive(true);
    }

    public override void OnOpenComplete()
    {
        Rect2D.RefreshLayout();
        popupVerticalLayout.RefreshLayout();

        // Deck switching shows only for battles with a selectable player deck; with the server
        // part on, the user also needs at least two custom decks. Example: server on and one
        // custom deck gives false, so the section is hidden.
        bool showChangeDeckSection = ScenarioManager.Instance.SelectedBattle.playerSelectableDeck && (!SystemSettings.EnableServerPart || CardMetaManager.Instance.customDecks.Count >= 2);

        changeDeckSection.gameObject.SetActive(showChangeDeckSection);

        if (SystemSettings.EnableServerPart && showChangeDeckSection)
        {
            // Icon, name color and name all come from the user's default deck: its first
            // character's class and its deck name.
            deckIcon.SetSprite(GetDeckIcon(User.Instance.GetDefaultDeck().characters[0].cardClass));
            deckName.edgeColor = CardViewManager.Instance.cardInfoAsset.GetClassColor(User.Instance.GetDefaultDeck().characters[0].cardClass);
            deckName.SetText(User.Instance.GetDefaultDeck().deckName);
        }
    }

    /// <summary>
    /// Maps a card class to its deck sprite; any class not listed returns null.
    /// </summary>
    private Sprite GetDeckIcon(CardClass cardClass)
    {
        switch (cardClass)
        {
            case CardClass.GUARDIANS:
                return this.spriteDeckAgency;

            case CardClass.CYBORGS:
                return this.spriteDeckTheCult;

            case CardClass.ALIEN_ALLIANCE:
                return this.spriteDeckTheChurch;

            case CardClass.NEUTRALS:
                return this.spriteDeckNeutral;

            case CardClass.UNIT:
                return this.spriteDeckUnit;
        }

        return null;
    }

    /// <summary>
    /// The back key takes the window's own close, which keeps it during the saga tutorial.
    /// </summary>
    public override void OnKeyBackPressed()
    {
        CloseWindow();
    }

    public void CloseWindow()
    {
        // While the repeat-start-battle tutorial step is active the window won't close, so the
        // player has to start the battle.
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.SAGA_TUT_REPEAT_START_BATTLE)
        {
            return;
        }

        WindowManager.Instance.CloseWindow();
    }

    /// <summary>
    /// Hides the window and destroys both instantiated icons, clearing the fields so the next
    /// OnOpen creates fresh ones; blocked in the same tutorial step as CloseWindow.
    /// </summary>
    public void CloseConfirmBattle()
    {
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.SAGA_TUT_REPEAT_START_BATTLE)
        {
            return;
        }
        gameObject.SetActive(false);
        if (leftIcon != null)
        {
            Util.Destroy(leftIcon.gameObject);
            leftIcon = null;
        }

        if (rightIcon != null)
        {
            Util.Destroy(rightIcon.gameObject);
            rightIcon = null;
        }
    }

    public void OnPlayBattleConfirmed()
    {
        OnEnterBattle();
    }

    public void OnEnterBattle()
    {
        Util.Assert(ScenarioManager.Instance.SelectedBattle != null);
        Util.Assert(ScenarioManager.Instance.SelectedScenario != null);

        // Example: energy 3 and cost 5 takes this branch. With the refill cost in the inventory,
        // the refill popup opens and its completion calls RealStartBattle, which skips the
        // tutorial validation below.
        if (UserEnergyManager.Instance.GetEnergy < ScenarioManager.Instance.SelectedBattle.GetEnergyCost())
        {
            if (User.Instance.GetInventory.HasItemsInInventory(SystemSettings.Instance.EnergyRefillCost))
            {
                MenuEnergyRefillContext wnd = new MenuEnergyRefillContext();
                wnd.onEnergyRefillComplete.AddListener(RealStartBattle);

                WindowManager.Instance.OpenWindow("energyRefillPopup", false, wnd);
                return;
            }
            else
            {
                WindowManager.Instance.ShowContinuePopup("You need more Diamonds. Visit the shop to get some more.", () =>
                {
                    WindowManager.Instance.OpenShopMenuAsync();
                });
                return;
            }
        }

        // Turns off tutorial activation before the window closes; the shop's OnOpenComplete checks
        // this flag before starting its tutorial stage.
        TutorialManager.canActivateTutorial = false;
        WindowManager.Instance.CloseWindow();

        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.SAGA_TUT_REPEAT_START_BATTLE)
        {
            // Completes the repeat-start step, raises the choose-battle step's show count and
            // reports the sequence validated, all before the battle request is made.
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.SAGA_TUT_REPEAT_START_BATTLE, false, true, true, false);
            TutorialManager.Instance.IncrementShowCount(TutorialMenuStep.SAGA_TUT_REPEAT_CHOOSE_BATTLE);
            TutorialManager.Instance.OnTutorialSequenceValidated();
        }

        RealStartBattle();
    }

    public void RealStartBattle()
    {
        EnterBattle();
    }

    public void EnterBattle()
    {
        //tutorial scenarios start a tutorial game, all others a game against the bot
        if (currentScenarioType == Scenario.Type.TUTORIAL)
        {
            LevelManager.Instance.GameType = CardGameType.TUTORIAL;
        }
        else
        {
            LevelManager.Instance.GameType = CardGameType.VSBOT;
        }       

        //set player deck and enemy deck!!! Here we must check is this custom deck in the battle
        if (ScenarioManager.Instance.SelectedBattle.playerSelectableDeck && User.Instance.HasDefaultDeck())
        {
            LevelManager.Instance.PlayerHumanDeck = User.Instance.GetDefaultDeck();
        }
        else
        {
            LevelManager.Instance.PlayerHumanDeck = ScenarioManager.Instance.SelectedBattle.playerDeck;
        }

        LevelManager.Instance.Player2HumanDeck = ScenarioManager.Instance.SelectedBattle.enemyDeck;

        //and start pve game
        LevelManager.MakeRequestStartBattle(() =>
        {
            // Runs as the start request's callback; a tutorial battle index other than -1 sends
            // the saga onboarding event with the index minus one, so index 3 reports 2.
            int battleIndex = TutorialManager.Instance.TutorialBattleIndex;
            if (battleIndex != -1)
            {
                Onboarding.SendEventStartAndEndBattleInSaga(battleIndex - 1);
            }

            WindowManager.Instance.CloseAllWindows();
            LevelManager.Instance.EnterGame();            
        });
    }

    public void OnBtnChangeDeck()
    {
        WindowManager.Instance.OpenWindow("deckSelectMenu");
    }
}
