/*
 * Drives one card game mode as a Unity component. It owns both sides and the game state machine,
 * sets them up in Setup and tears them down in Exit. Each frame, Update either advances the state
 * machine or, once a winner is stored, runs the game-end handlers. SetWinner starts the win or
 * lose request and plays a defeat animation on the losing side's first character. The winner is
 * stored only when that animation's callback runs, so the state machine keeps updating until then.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameTypeLogic : MonoBehaviour
{
    protected CardGameType type = CardGameType.NONE;

    public SideLogic player1;
    public SideLogic player2;
    /// <summary>
    /// Holds the current defeat animation. SetWinner destroys any earlier one before it creates a
    /// new one.
    /// </summary>
    private DefeatedChar defeatAnimObj;

    protected SideType winnerSide = SideType.NONE;

    public StateMachineInstance stateMachineInstanceGame;

    public CardGameType Type { get { return type; } }

    /// <summary>
    /// The selected scenario battle decides who starts, and without a scenario manager or battle
    /// player1 starts. RANDOM picks player1 when Random.value is below 0.5 and player2 otherwise.
    /// </summary>
    public virtual SideLogic ChooseFirstPlayer()
    {
        if (ScenarioManager.Instance != null && ScenarioManager.Instance.SelectedBattle != null)
        {
            switch (ScenarioManager.Instance.SelectedBattle.chooseFirstType)
            {
                case ScenarioBattleChooseFirstType.PLAYER_IS_SECOND:
                    return player2;
                case ScenarioBattleChooseFirstType.RANDOM:
                    return UnityEngine.Random.value < 0.5f ? player1 : player2;
                case ScenarioBattleChooseFirstType.PLAYER_IS_FIRST:
                default:
                    return player1;
            }
        }
        return player1;
    }

    public virtual void Setup(CardGameWidget widget)
    {
        Util.Log("Set CardGameType to " + type);
        // The winner and effects flag are reset so the game starts fresh. Both sides are set up
        // before the state machine and before the widget is built from their widgets.
        winnerSide = SideType.NONE;
        m_IsPlayingEffects = false;
        player1.Init();
        player2.Init();
        stateMachineInstanceGame.Init();
        widget.Setup(player1.Widget, player2.Widget);
        widget.Refresh(true);
    }

    public SideLogic SideLogic
    {
        get
        {
            // One side is expected to be current, and if neither is, the assert fires and null is
            // returned. player1 is checked first, so it is returned if both report current.
            if (player1.IsCurrent()) 
                return player1;
            if (player2.IsCurrent()) 
                return player2;
            Util.Assert(false);
            return null;
        }
    }

    public SideLogic SideLogicOther
    {
        get
        {
            if (player1.IsCurrent()) 
                return player2;
            if (player2.IsCurrent()) 
                return player1;
            Util.Assert(false);
            return null;
        }
    }

    public SideLogic GetSideLogic(SideType sideType)
    {
        // CURRENT and OTHER are resolved by whose turn it is. Any other value is matched against
        // each side's own SideType, and a value that matches no side warns and returns null.
        if (sideType == SideType.CURRENT)
            return SideLogic;
        if (sideType == SideType.OTHER)
            return SideLogicOther;
        if (player1.SideType == sideType)
            return player1;
        if (player2.SideType == sideType)
            return player2;
        Util.WarnIllegal();
        return null;
    }

    public SideLogic GetSideLogicOther(SideType sideType)
    {
        SideLogic sideLogic = GetSideLogic(sideType);
        Util.Assert(ReferenceEquals(sideLogic, player1) || ReferenceEquals(sideLogic, player2));
        // Returns the side that was not resolved. For example, OTHER resolves to the side not
        // taking its turn, so this returns the current side.
        return ReferenceEquals(sideLogic, player1) ? player2 : player1;
    }

    public void OnEnterIngameCard(CardInstance card, SideType sideOwner)
    {
        // Both sides see the card before the card's own enter hook runs. On exit the order is
        // reversed, with the card's hook first.
        player1.OnEnterIngameCard(card, sideOwner);
        player2.OnEnterIngameCard(card, sideOwner);
        card.OnEnterIngame();
    }

    public void OnExitIngameCard(CardInstance card, SideType sideOwner)
    {
        card.OnExitIngame();
        player1.OnExitIngameCard(card, sideOwner);
        player2.OnExitIngameCard(card, sideOwner);
    }

    public void OnChangeLocation(CardInstance oldLocation, CardInstance newLocation)
    {
        player1.OnChangeLocation(oldLocation, newLocation);
        player2.OnChangeLocation(oldLocation, newLocation);
    }

    public virtual void Update()
    {
        // Nothing runs unless this is the active game type, the game is running and the battle has
        // not finished.
        if (CardGameLogic.Instance.IsCurrent(this) == false || CardGameLogic.Instance.IsGameRunning() == false || CardGameLogic.Instance.IsBattleFinished())
            return;

        // Each debug flag leads to one SetWinner call and is then cleared.
        if (CardGameLogic.Instance.IsWinDebugBtnPressed())
        {
            SetWinnerForDebugButtons(true);
            CardGameLogic.Instance.SetWinDebugBtnPressed(false);
        }
        if (CardGameLogic.Instance.IsLoseDebugBtnPressed())
        {
            SetWinnerForDebugButtons(false);
            CardGameLogic.Instance.SetLoseDebugBtnPressed(false);
        }

		// winnerSide is set only in the defeat animation callback of SetWinner. From then on the
		// state machine stops and OnGameEnd runs on each frame that passes the checks above.
		if (winnerSide != SideType.NONE)
		{
			OnGameEnd();
		}else
		{
			stateMachineInstanceGame.UpdateState();
		}
    }

	protected virtual void OnGameEnd()
	{
		CardGameLogic.Instance.OnGameEnd();
		player1.OnGameEnd();
		player2.OnGameEnd();
	}

    public SideType GetWinner()
    {
        return winnerSide;
    }

    public void SetWinner(SideType winnerSide_)
    {
        // Both sides must be active components, and the winner must be a real side.
        Util.Assert(player1.isActiveAndEnabled && player2.isActiveAndEnabled);
        Util.Assert(winnerSide_ != SideType.NONE);
        CardGameWidget cgw = CardGameLogic.Instance.widget;

        cgw.pauseButton.gameObject.SetActive(false);
        cgw.SetSpeedUpBtn(false);
        cgw.canShowSettingsMenu = false;

        // The request depends on whether the resolved winner is player1. It runs as a coroutine on
        // this component.
        if (GetSideLogic(winnerSide_) == player1)
        {
            StartCoroutine(LevelManager.Instance.StartWinRequest());
        }
        else
        {
            StartCoroutine(LevelManager.Instance.StartLoseRequest());
        }

        cgw.EnableIngameDesaturationEffect(null);

        // An earlier defeat animation is detached and destroyed, so only one exists at a time.
        if (defeatAnimObj != null)
        {
            defeatAnimObj.transform.SetParent(null);
            Util.Destroy(defeatAnimObj.gameObject);
            defeatAnimObj = null;
        }

        defeatAnimObj = GameObject.Instantiate(cgw.charDefeatPrefab.Acquire()).GetComponent<DefeatedChar>();
        defeatAnimObj.transform.parent = cgw.charDefeatHolderRect.transform;
        cgw.charDefeatHolderRect.RefreshLayout();

        // The loser is the side other than the winner. Its first character's image fade-out is
        // started, and that character's rect is where the defeat animation plays.
        var charItem = CardGameLogic.Instance.GetSideLogicOther(winnerSide_).characters.ItemList[0] as CharacterListItem;
        var charView = charItem.GetComponent<CardViewSelector>().localView as CardViewCharacter;
        charView.cardImage.GetComponent<FadeInAndOutAnim>().onFadeOut.Invoke();

        Gfx2DRect charRect = CardGameLogic.Instance.GetSideLogicOther(winnerSide_).characters.ItemList[0].GetComponent<Gfx2DRect>();
        // This callback runs when the defeat animation finishes, and only then is winnerSide
        // stored, which lets Update move on to OnGameEnd. With a scenario battle selected, the win
        // or lose story is set first. Both branches then destroy the animation, release the prefab
        // and turn off desaturation.
        defeatAnimObj.SetDefeatedChar(charRect.GetRect(), () => {
            if (ScenarioManager.Instance.SelectedBattle != null)
            {
                if (GetSideLogic(winnerSide_) == player1)
                {
                    StoryManager.Instance.SetCurrentStory(ScenarioManager.Instance.SelectedBattle.WinBattleStoryId);
                }
                else
                {
                    StoryManager.Instance.SetCurrentStory(ScenarioManager.Instance.SelectedBattle.LoseBattleStoryId);
                }

                winnerSide = winnerSide_;

                Util.Destroy(defeatAnimObj.gameObject);
                cgw.charDefeatPrefab.Release(false);

                CardGameLogic.Instance.widget.DisableIngameDesaturationEffect();
            }
            else
            {
                winnerSide = winnerSide_;

                Util.Destroy(defeatAnimObj.gameObject);
                cgw.charDefeatPrefab.Release(false);

                CardGameLogic.Instance.widget.DisableIngameDesaturationEffect();
            }
        });
    }

    public void SetWinnerForDebugButtons(bool playerWin)
    {
        // A player win maps to CardGameLogic's player1 SideType and a loss to its player2
        // SideType.
        SetWinner(playerWin ? CardGameLogic.Instance.Player1.SideType : CardGameLogic.Instance.Player2.SideType);
    }

    public virtual void Exit()
    {
        Util.Log("Exit " + type);
        // The sides are destroyed and the state machine is reset, so Setup must run again before
        // this can be used.
        player1.Destroy();
        player2.Destroy();
        stateMachineInstanceGame.Reset();
    }

    public virtual List<CardInstance> CollectCorpses()
    {
        var cards = new List<CardInstance>();
        // player1's corpses come first in the list, followed by player2's.
        cards.AddRange(player1.CollectCorpses());
        cards.AddRange(player2.CollectCorpses());
        return cards;
    }

    public CardListItem FindCardWidget(CardInstance cardInst)
    {
        return cardInst.sideLogic.FindCardWidget(cardInst);
    }

    private bool m_IsPlayingEffects = false;
    public bool IsPlayingEffects
    {
        // Reports true if this component's own flag or either side is playing effects. The setter
        // changes only the local flag.
        get { return m_IsPlayingEffects || player1.IsPlayingEffects || player2.IsPlayingEffects; }
        set { m_IsPlayingEffects = value; }
    }

}
