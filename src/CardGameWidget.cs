using UnityEngine;

/// <summary>
/// The battle table. Setup links both sides' entities to their halves of the table (the lower half
/// is the human player's); the table also holds the card template, the location, the card details,
/// the drag pointer of abilities and attacks, and the buttons and effects of the battle.
/// </summary>
public class CardGameWidget : Gfx2DComponent
{
	public CardListItem cardTemplate;
	public Gfx2DRect locationHolder;
	public CardDetailsWidget cardDetails;
	public CardDetailsWidget cardDetailsEnemy;
	public CardAbilitySupport abilitySupport;

	public ResourceGeneric charDefeatPrefab = new ResourceGeneric();
	public Gfx2DRect charDefeatHolderRect;

	public Gfx2DRect pauseButton;
	public Gfx2DRect speedUpButton;
	public Gfx2DRect endTurnButton;
	public Gfx2DRect endTurnButtonHighlight;
	public ShowFPS showFPS;
	public PlayerTurnNotifier turnNotifier;
	public VisualLogCurrentActionLineWidget logLine;
	public VisualLogFullWidget log;
	public CardsPlayedWidget cardsPlayed;

	/// <summary>
	/// Layer the table takes while desaturated.
	/// </summary>
	public int desaturatedLayer;

	[System.NonSerialized] public bool canShowSettingsMenu = true;
	[System.NonSerialized] public Gfx2DRect deckCurrent;
	[System.NonSerialized] public CardHandListCtrl handCurrent;

	private SideWidget sideWidget1;
	private SideWidget sideWidget2;
	private int tableLayer;

	public void Setup(SideWidget sideWidget1_, SideWidget sideWidget2_)
	{
		sideWidget1 = sideWidget1_;
		sideWidget2 = sideWidget2_;
		sideWidget1.Setup(CardGameLogic.Instance.Player1);
		sideWidget2.Setup(CardGameLogic.Instance.Player2);

		SideWidget lower = sideWidget1.IsOnLowerTable() ? sideWidget1 : sideWidget2;
		deckCurrent = lower.Deck;
		handCurrent = lower.Hand;

		canShowSettingsMenu = true;
		tableLayer = gameObject.layer;
	}

	public void Refresh(bool bRefreshLayout)
	{
		sideWidget1.Refresh();
		sideWidget2.Refresh();
		if (bRefreshLayout)
			Rect2D.RefreshLayout();
	}

	/// <summary>
	/// When a side's turn starts or ends, both sides show again what can be played.
	/// </summary>
	public void OnBothSidesEnter()
	{
		CardGameLogic.Instance.Player1.RefreshHighlight();
		CardGameLogic.Instance.Player2.RefreshHighlight();
	}

	public void OnBothSidesExit()
	{
		ShowEndTurnButtonHighlight(false);
		OnBothSidesEnter();
	}

	public void OnPause()
	{
		pauseButton.gameObject.SetActive(false);
	}

	public void OnResume()
	{
		pauseButton.gameObject.SetActive(true);
	}

	public void ShowOnScreenDebug()
	{
		showFPS.gameObject.SetActive(CardGameLogic.Instance.CardGameAsset.showFPS);
	}

	public void SetSpeedUpBtn(bool bValue)
	{
		speedUpButton.gameObject.SetActive(bValue);
	}

	/// <summary>
	/// A line added to the battle's log (a card played, an attack): the log and the list of the
	/// cards played show it.
	/// </summary>
	public void OnLogLine()
	{
		logLine.Refresh();
		log.Refresh();
		cardsPlayed.Refresh();
	}

	/// <summary>
	/// The end-turn button: the person whose turn it is ends it once the move under way is over.
	/// </summary>
	public void OnEndTurnPressed()
	{
		SideLogic side = CardGameLogic.Instance.SideLogic;
		if (!side.IsBot())
			side.PlayerActionEventQueue.Enqueue(new ButtonPressEndTurn());
	}

	public void ShowEndTurnButtonHighlight(bool bValue)
	{
		endTurnButtonHighlight.gameObject.SetActive(bValue);
	}

	/// <summary>
	/// Greys the table out; the given rect, if any, keeps its colours.
	/// </summary>
	public void EnableIngameDesaturationEffect(Gfx2DRect keepColored)
	{
		MelmeVio.CameraEffectsManager.Instance.SetDesaturation(true);
		Util.UpdateLayerInChildren(Rect2D, desaturatedLayer);
		if (keepColored != null)
			Util.UpdateLayerInChildren(keepColored, tableLayer);
	}

	public void DisableIngameDesaturationEffect()
	{
		MelmeVio.CameraEffectsManager.Instance.SetDesaturation(false);
		Util.UpdateLayerInChildren(Rect2D, tableLayer);
	}

	/// <summary>
	/// Where a card played from the hand goes: an ally to the next free spot of its side's board,
	/// any other card over the middle of the enemy's board.
	/// </summary>
	public Vector2 FindFreeSpotFor(SideType sideType, CardInstance card, CardTarget target, Gfx2DRect cardRect)
	{
		SideLogic side = CardGameLogic.Instance.GetSideLogic(sideType);
		if (target == CardTarget.ENEMY)
		{
			Gfx2DRect enemyBoard = CardGameLogic.Instance.GetOtherPlayer(side).Widget.ingame.Rect2D;
			return enemyBoard.GetRect().center - cardRect.size / 2f;
		}

		// Board cards are 0.69 times as wide as the board is high, side by side.
		Gfx2DRect board = side.Widget.ingame.Rect2D;
		return board.position + new Vector2(side.ingame.Count * board.height * 0.69f, 0f);
	}
}
