/*
 * Holds the state and rules for one side of a card game: deck, hand, ally and encounter play
 * lists, discard pile, characters and pending effects. A subclass Init calls Init_Base to rebuild
 * the containers, then fills the deck. Enter and Exit bracket each turn: they make the side
 * current, resume or pause the state machine, reset per-turn state, and on exit pass turn-end to
 * characters, cards in play and the side instance. EnterIngame, ExitIngame, Discard and
 * ShuffleBack move cards and report play entry and exit to CardGameLogic. EvalCond and EvalStat
 * evaluate card-action conditions recursively.
 */
using System;
using System.Collections.Generic;
using MelmeVio;
using UnityEngine;

public class SideLogic : MonoBehaviour {
	/// <summary>
	/// Values are grouped by number: up to 7 for side-level checks, from 100 for card-action
	/// requirements, and 200 for start/end turn play. OK is the only playable result.
	/// </summary>
	public enum PlayCardStatus {
		NONE = -1,
		OK = 0,
		NO_INGAME_SLOTS = 1,
		NO_MANA = 2,
		NOT_ALLOWED_BY_ACTIONS = 3,
		STUNNED = 4,
		NO_INGAME_ENC_SLOTS = 5,
		ABILITY_DISABLED = 6,
		ALLY_ATTACK_ZERO = 7, // ally attacked move to encounter not allowed
		CARD_ACTION_CANNOT_PLAY_GENERIC = 100,
		CARD_ACTION_NOT_ENOUGH_WISDOM = 101,
		CARD_ACTION_NOT_ENOUGH_DEXTERITY = 102,
		CARD_ACTION_NOT_ENOUGH_STRENGTH = 103,
		CARD_ACTION_NOT_ENOUGH_ATTRIBUTES = 104,
		CARD_ACTION_NOT_ENOUGH_SKIP_LOCATION = 105,
		CARD_ACTION_NO_FRIENDLY_FOLLOWER = 106,
		CARD_ACTION_NO_ENEMY_FOLLOWER = 107,
		CARD_ACTION_NO_ENEMY_SUPPORT = 108,
		CARD_ACTION_NO_SUBCLASS_ENEMY_FOLLOWER = 109,
		// new play conditions for start/end turn cards
		NO_INGAME_START_OR_END_TURN = 200,
	}

	/// <summary>
	/// START_OR_END_TURN makes CanPlayCard skip the slot and ability checks; every other purpose
	/// runs them.
	/// </summary>
	public enum PlayCardPurpose {
		NONE = -1,
		GENERIC = 1,
		MANUAL_ATTACK = 2,
		START_OR_END_TURN = 3,
	}

	/// <summary>
	/// Held in CurrentActionPayStatus; Init_Base resets it to NONE.
	/// </summary>
	public enum ActionPayStatus 
	{
		NONE	=	-1,
		SUCCESS =	0,
		FAILED	=	1,
	}

	public StateMachineInstance stateMachineInstance;
	public CardMachineLogic cardMachineLogic;
	public Color logLineColor = Color.white;
	
	/// <summary>
	/// Ally slot limit. Init_Base sets it to -1, and CanPlayIngameCards treats any value of 0 or
	/// below as no limit.
	/// </summary>
	[NonSerialized]
	protected int m_MaxInGameCards;                                            
	/// <summary>
	/// Reset to 0 by Init_Base and again at every Enter.
	/// </summary>
	public int m_inputStateEntryIndex;
	/// <summary>
	/// Encounter slot limit, with the same rule as the ally limit: 0 or below means unlimited.
	/// </summary>
	[NonSerialized]
	protected int m_MaxInGameEncounterCards;

	[SerializeField] protected SideWidget sideWidget;
	/// <summary>
	/// Init_Base recreates hand, ingame, ingameEnc, discard and mulligan as new objects, but it
	/// does not create deck.
	/// </summary>
	[NonSerialized] public DeckEntity deck;
	[NonSerialized] public CardListEntity hand;
	[NonSerialized] public CardListEntity ingame;
	[NonSerialized] public CardListEntity ingameEnc;
	[NonSerialized] public CardPileEntity discard;
	[NonSerialized] public List<CardInstance> mulligan;
	[NonSerialized] public bool m_bMissedDrawCard;

	[NonSerialized] protected int m_cardsPlayPerTurn;

	/// <summary>
	/// Covers only the side's own playback; the IsPlayingEffects property adds characters, both
	/// play lists and pending effects.
	/// </summary>
	[NonSerialized] private bool m_IsPlayingEffects;
	/// <summary>
	/// Turn counter. Init_Base and OnStartRoundFirstTime set it to 0, OnStartRound adds 1, and
	/// EnterIngame stamps the value on cards entering play.
	/// </summary>
	[NonSerialized] private int m_nTurn;
	
	/* used by GUI as well */
	[NonSerialized] public int m_MaxInHandCards;
	/// <summary>
	/// Init_Base sets this, m_bInManualSelection and m_IsCurrentPlayerDone to false; Enter also
	/// clears m_IsCurrentPlayerDone.
	/// </summary>
	[NonSerialized] public bool m_bCanUseAbility;
	[NonSerialized] public bool m_bInManualSelection;
	[NonSerialized] public bool m_IsCurrentPlayerDone;
	[NonSerialized] public MulliganEntity m_ShowMulligan;
	[NonSerialized] public bool m_ShowNoOfCardsAvailableInDeck;

	/// <summary>
	/// True while anything on this side is still animating or has effects queued. The setter
	/// changes only the side's own flag, so after setting false a read can still return true, for
	/// example while currentEffects is non-empty.
	/// </summary>
	public bool IsPlayingEffects {
		get {
			return m_IsPlayingEffects
				|| characters.IsPlayingEffects
				|| ingame.IsPlayingEffects
				|| ingameEnc.IsPlayingEffects
				|| HasPendingEffects();
		}

		set { m_IsPlayingEffects = value; }
	}

	public int CurrentTurn {
		get { return m_nTurn; }
	}

	/// <summary>
	/// Serialized and never written by this code; the IsBot overrides assert against it.
	/// </summary>
	[SerializeField] protected SideType m_Type;
	public CharacterListEntity characters;
	/// <summary>
	/// Receives OnTurnEnd and RemoveEffects after the characters and cards in play.
	/// </summary>
	public SideInstance m_SideInst;
	public SideEntity sideEntity;
	/// <summary>
	/// Reset to 0 by Init_Base and at every Enter.
	/// </summary>
	public int m_summonCount;
	protected Deck deckData;
	/// <summary>
	/// Effects in progress. AddEffect ignores duplicates, Enter and Exit both clear the list, and a
	/// non-empty list makes IsPlayingEffects true.
	/// </summary>
	private List<EffectInstance> currentEffects;

	/// <summary>
	/// Scenario battle slot for this side. Init_Base sets None, and a subclass Init assigns
	/// Player_1 or Player_2 before asking the battle for a deck.
	/// </summary>
	private ScenarioBattlePlayer sbPlayer;

	public ScenarioBattlePlayer SBPlayer {
		get {
			return sbPlayer;
		}
		set {
			sbPlayer = value;
		}
	}

	private CardInstance currentPlayedCard;
	/// <summary>
	/// Null until the first Enter; Enter and Exit each replace it with a new empty list.
	/// </summary>
	private List<CardInstance> forcedTargets;

	/// <summary>
	/// Cleared to null by Init_Base.
	/// </summary>
	private AttackEvent m_attackEvent = null;
	public AttackEvent SideAttackEvent {
		get { return m_attackEvent; }
		set { m_attackEvent = value; }
	}

	private PlayerActionEventQueue m_playerActionEventQueue;

	public PlayerActionEventQueue PlayerActionEventQueue {
		get { return m_playerActionEventQueue; }
		set { m_playerActionEventQueue = value; }
	}
	
	private ActionPayStatus m_currentActionPayStatus = ActionPayStatus.NONE;

	public ActionPayStatus CurrentActionPayStatus {
		get { return m_currentActionPayStatus; }
		set { m_currentActionPayStatus = value; }
	}
	
	public SideLogic() : base() {
	}

	/// <summary>
	/// Resets all per-game state and builds new containers, so earlier references to hand, ingame
	/// or other lists point at discarded objects. The new lists are empty, so the deck has to be
	/// filled afterwards. cardMachineLogic is not created here and must already be assigned.
	/// </summary>
	protected void Init_Base() {
		sbPlayer = ScenarioBattlePlayer.None;
		deckData = null;
		m_currentActionPayStatus = SideLogic.ActionPayStatus.NONE;
		m_nTurn = 0;
		m_summonCount = 0;
		m_attackEvent = null;
		m_bMissedDrawCard = false;
		m_IsPlayingEffects = false;
		m_IsCurrentPlayerDone = false;
		m_bCanUseAbility = false;
		m_bInManualSelection = false;
		m_ShowMulligan = new MulliganEntity(this);
		m_MaxInGameCards = -1;
		m_MaxInGameEncounterCards = -1;
		
		// A fresh character list replaces any previous one.
		characters = new CharacterListEntity(this);

		m_inputStateEntryIndex = 0;
		
		m_ShowNoOfCardsAvailableInDeck = false;
		sideEntity = new SideEntity(this);
		hand = new CardListEntity(this, EntityListItemData.OwnerType.HAND);
		discard = new CardPileEntity(this);
		ingame = new CardListEntity(this, EntityListItemData.OwnerType.INGAME);
		ingameEnc = new CardListEntity(this, EntityListItemData.OwnerType.INGAME_ENC);
		mulligan = new List<CardInstance>();
		currentEffects = new List<EffectInstance>();
		m_playerActionEventQueue = new PlayerActionEventQueue(this);
		cardMachineLogic.Reset();
	}
	
	/// <summary>
	/// Base version only resets; subclasses replace it and call Init_Base themselves.
	/// </summary>
	public virtual void Init() {
		Init_Base();
	}

	/// <summary>
	/// Places a rule's starting cards directly into the hand and play lists; a null rule adds
	/// nothing. These cards bypass EnterIngame, so no enter notification is sent and no entry turn
	/// is stamped.
	/// </summary>
	protected void AddInitialCards(StartGameWithCardsRule initialCards)
	{
		if (initialCards == null)
			return;

		foreach (CardAsset cardAsset in initialCards.cardsInHandArray)
		{
			Util.Assert(cardAsset != null);
			CardInstance card = cardAsset.CreateInstance(this, -1);
			hand.Add(card);
		}

		foreach (CardAsset cardAsset in initialCards.cardsInPlayArray)
		{
			CardInstance card = cardAsset.CreateInstance(this, -1);
			// Only allies and encounters can start in play; any other type trips the assert and
			// goes into no list.
			switch (cardAsset.cardType)
			{
			case CardType.ALLY:
				ingame.Add(card);
				break;
			case CardType.ENCOUNTER:
				ingameEnc.Add(card);
				break;
			default:
				Util.Assert(false, "Untreated Card type " + cardAsset.cardType.ToString());
				break;
			}
		}
	}

	/// <summary>
	/// The setter logs the side and the new card's display name, or [NULL]. Enter and Exit clear
	/// the backing field directly, without logging.
	/// </summary>
	public CardInstance CurrentCard {
		get { return currentPlayedCard; }
		set {
			Util.Log("Side=" + SideType + " -> CURRENT=" + (value == null ? "[NULL]" : value.GetDisplayName()));
			currentPlayedCard = value;
		}
	}

	public List<CardInstance> CurrentForcedTargets {
		get { return forcedTargets; }
	}

	public SideType SideType {
		get { return m_Type; }
	}

	public SideWidget Widget {
		get { return sideWidget; }
	}

	/// <summary>
	/// Takes the card from wherever it is on this side. The play lists are tried first, which also
	/// sends the exit notification, then the hand, then the side entity. A card found in none of
	/// them is expected to be an action. It then goes onto the discard pile and its detail view is
	/// cancelled.
	/// </summary>
	public void Discard(CardInstance card) {
		Util.Assert(card != null);

		card.Reset();

		if (ExitIngame(card))
			/* pass */;
		else if (this.hand.Contains(card))
			this.hand.Remove(card);
		else if (this.sideEntity.Contains(card))
			this.sideEntity.Remove(card);
		else
			Util.Assert(card.asset.cardType == CardType.ACTION);

		this.discard.Add(card);

		CardGameLogic.Instance.widget.cardDetails.CancelDetailFor(card);
	}

	/// <summary>
	/// Puts a card back into a deck. Unlike Discard, both the play-list removal and the hand
	/// removal are attempted. The target deck belongs to the card's own side logic, which need not
	/// be this side.
	/// </summary>
	public void ShuffleBack(CardInstance cardInst) {
		Util.Assert(cardInst != null);

		cardInst.Reset();

		if (ExitIngame(cardInst))
			/* empty */;

		if (hand.Contains(cardInst))
			hand.Remove(cardInst);

		// With the flag fixed to false, AddRandom places the card and no full reshuffle is done.
		var isSimpleShuffle = false;
		if (isSimpleShuffle) {
			cardInst.sideLogic.deck.Add(cardInst);
			cardInst.sideLogic.deck.Shuffle();
		} else {
			cardInst.sideLogic.deck.AddRandom(cardInst);
		}
		CardGameLogic.Instance.widget.cardDetails.CancelDetailFor(cardInst);
	}

	// use by bot
	public virtual void PlayCard(CardInstance card) {
		Util.Assert(card != null);

		// Base version only takes the card out of the hand, and only when it is there.
		if (this.hand.Contains(card)) {
			this.hand.Remove(card);
		}
	}

	/// <summary>
	/// Example: a limit of 3 with 3 allies in play gives false, while a limit of -1 or 0 gives true
	/// whatever the count.
	/// </summary>
	public bool CanPlayIngameCards() {
		return ((m_MaxInGameCards <= 0)
		        || ((ingame.Count < m_MaxInGameCards)));
	}

	public bool CanPlayIngameEncounterCards() {
		return ((m_MaxInGameEncounterCards <= 0)
		        || ((ingameEnc.Count < m_MaxInGameEncounterCards)));
	}

	// Note: this does not apply for Opponent!
	public virtual SideLogic.PlayCardStatus CanPlayCard(CardInstance cardInst, SideLogic.PlayCardPurpose purpose = PlayCardPurpose.GENERIC) {
		Util.Assert(cardInst.sideLogic.SideType == this.SideType);

		// Start/end turn plays skip every check below and return OK.
		if( purpose != PlayCardPurpose.START_OR_END_TURN) {
			// An ally already in play is not blocked by a full board, so it can pass even when no
			// slot is free.
			if (cardInst.asset.cardType == CardType.ALLY && !CanPlayIngameCards() && !ingame.Contains(cardInst))
				return SideLogic.PlayCardStatus.NO_INGAME_SLOTS;

			if (cardInst.asset.cardType == CardType.ENCOUNTER && !CanPlayIngameEncounterCards() && !ingameEnc.Contains(cardInst))
				return SideLogic.PlayCardStatus.NO_INGAME_ENC_SLOTS;
		
			// In tutorial games, abilities stay locked until TutorialManager unlocks the player or
			// enemy ability feature for the card's side. Player1 and Player2 are told apart by
			// reference.
			if(cardInst.asset.cardType == CardType.ABILITY && CardGameLogic.Instance.GameType == CardGameType.TUTORIAL) {
				if(( cardInst.sideLogic == CardGameLogic.Instance.Player1 && !TutorialManager.Instance.IsTutorialFeatureUnlocked( TutorialManager.ProgressiveFeature.PLAYER_ABILITY))
				   ||
				   ( cardInst.sideLogic == CardGameLogic.Instance.Player2 && !TutorialManager.Instance.IsTutorialFeatureUnlocked( TutorialManager.ProgressiveFeature.ENEMY_ABILITY))
				)
					return SideLogic.PlayCardStatus.ABILITY_DISABLED;
			}
		}
		
		return SideLogic.PlayCardStatus.OK;
	}

	public virtual bool IsAlive() {
		return false;
	}

	public virtual bool IsBot() {
		return false;
	}

	/// <summary>
	/// Forwards game end to every character.
	/// </summary>
	public virtual void OnGameEnd() {
		var CMs = this.characters;
		Util.Assert(CMs != null);
		if (CMs != null) {
			CMs.ForEach(c =>
			{
				c.OnGameEnd();
			});
		}
	}

	/// <summary>
	/// Adds an ally to ingame or an encounter to ingameEnc, stamps the current turn on it and
	/// notifies CardGameLogic. Any other type does nothing beyond the assert, and a card already
	/// present fails the assert.
	/// </summary>
	public void EnterIngame(CardInstance card) {
		Util.Assert(card.asset.cardType == CardType.ENCOUNTER || card.asset.cardType == CardType.ALLY);
		if (card.asset.cardType == CardType.ENCOUNTER || card.asset.cardType == CardType.ALLY)	{
			if (card.asset.cardType == CardType.ALLY) {
				Util.Assert(!this.ingame.Contains(card));
				this.ingame.Add(card, false);
			} else if (card.asset.cardType == CardType.ENCOUNTER) {
				Util.Assert(!this.ingameEnc.Contains(card));
				this.ingameEnc.Add(card, false);
			} else {
				Util.Assert(false);
			}

			card.m_turnEnterIngame = m_nTurn;
			CardGameLogic.Instance.OnEnterIngameCard(card, this.SideType);
		}
	}

	/// <summary>
	/// Returns true, clears the entry turn to -1 and notifies only if the card was in a play list.
	/// The notification comes before removal, so the card is still listed when its exit is
	/// announced.
	/// </summary>
	public bool ExitIngame(CardInstance card) {
		if (this.ingame.Contains(card)) {
			card.m_turnEnterIngame = -1;
			CardGameLogic.Instance.OnExitIngameCard(card, this.SideType);
			this.ingame.Remove(card);
			return true;
		}

		if (this.ingameEnc.Contains(card)) {
			card.m_turnEnterIngame = -1;
			CardGameLogic.Instance.OnExitIngameCard(card, this.SideType);
			this.ingameEnc.Remove(card);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Relays to characters only; cards in play are not told.
	/// </summary>
	public void OnEnterIngameCard(CardInstance card, SideType sideOwner) {
		characters.ForEach(c => c.OnEnterIngameCard(card, sideOwner));
	}

	public void OnExitIngameCard(CardInstance card, SideType sideOwner) {
		characters.ForEach(c => c.OnExitIngameCard(card, sideOwner));
	}

	/// <summary>
	/// Relays a location change to characters and to cards in play and in hand; the deck and
	/// discard pile are not visited.
	/// </summary>
	public void OnChangeLocation(CardInstance oldLocation, CardInstance newLocation) {
		characters.ForEach(ch => ch.OnChangeLocation(oldLocation, newLocation));
		ingame.ForEach(cd => cd.OnChangeLocation(oldLocation, newLocation));
		ingameEnc.ForEach(cd => cd.OnChangeLocation(oldLocation, newLocation));
		hand.ForEach(cd => cd.OnChangeLocation(oldLocation, newLocation));
	}

	public void RefreshHighlight() {
		characters.RefreshHighlight();
		ingame.RefreshHighlight();
		ingameEnc.RefreshHighlight();
		hand.RefreshHighlight();
	}

	/// <summary>
	/// A random living character loses 1 health as an end-game-scoped change; if the random pick
	/// returns null, nothing happens.
	/// </summary>
	public void PunishCannotDrawCard() {
		var randomCharacter = RandomUtil.RandomElement<CharacterInstance>(characters.Items, c => c.IsAlive(), false);
		if (randomCharacter != null) {
			// KABOOM
			randomCharacter.AddAttrModfication(AttType.HEALTH, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -1);
		}
	}

	/// <summary>
	/// True unless every character is dead. With no characters, TrueForAll yields true, so this
	/// returns false.
	/// </summary>
	public bool IsAnyCharacterAlive() {
		return (characters.TrueForAll(c => !c.IsAlive()) == false);
	}

	/// <summary>
	/// Base version only reports a button press to the tutorial stage validation.
	/// </summary>
	public virtual void ManualEndTurn() {
		TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.PRESSED_BUTTON);
	}


	/// <summary>
	/// Every listed type counts, including both bot types; any other SideType value gives false.
	/// </summary>
	public bool IsPlayerType() {
		return (m_Type == SideType.PLAYER
			|| m_Type == SideType.PLAYER_SYM1
			|| m_Type == SideType.PLAYER_SYM2
			|| m_Type == SideType.PLAYER_VSB
			|| m_Type == SideType.BOT_VSB
			|| m_Type == SideType.PLAYER_TUT
			|| m_Type == SideType.BOT_TUT);
	}

	/// <summary>
	/// Passes if the first character can be played with generic purpose, or if any hand or in-game
	/// card is valid. characters[0] must exist.
	/// </summary>
	public bool CanPlayAnything() {
		return ((CanPlayCard(characters[0]) == PlayCardStatus.OK)
			|| hand.ValidItems.Count > 0
			|| ingame.ValidItems.Count > 0);
	}

	/// <summary>
	/// Base version reports unimplemented and collects nothing.
	/// </summary>
	public virtual void CollectSideTargets(CardActionSelection selection, EntityInstance relativeTo, CardTarget targetType, ChooseType chooseType, CardSubType cardSubType, bool excludeCurrent) {
		Util.Unimplemented();
	}

	/// <summary>
	/// Adds one turn per round start; OnStartRoundFirstTime sets the counter to 0 instead of
	/// incrementing.
	/// </summary>
	public virtual void OnStartRound() {
		m_nTurn++;
	}

	public virtual void OnStartRoundFirstTime() {
		m_nTurn = 0;
	}

	/// <summary>
	/// Duplicates are ignored, so a single RemoveEffect takes the effect out.
	/// </summary>
	public void AddEffect(EffectInstance effInst) {
		Util.Assert(effInst != null);
		if( ! currentEffects.Contains(effInst) ) {
			currentEffects.Add( effInst );
		}
	}

	/// <summary>
	/// Removing an effect that is not in the list does nothing.
	/// </summary>
	public void RemoveEffect(EffectInstance effInst) {
		Util.Assert(effInst != null);
		if( currentEffects.Contains(effInst) ) {
			currentEffects.Remove( effInst );
		}
	}

	public bool HasPendingEffects() {
		return currentEffects.Count > 0;
	}

	/// <summary>
	/// Searches the hand, ingame, ingameEnc, characters and side entity in that order and returns
	/// the first widget found, or null. A null container is skipped.
	/// </summary>
	public CardListItem FindCardWidget(CardInstance cardInst) {
		if (hand != null) {
			var widget = hand.FindCardWidget(cardInst);
			if (widget != null) {
				return widget;
			}
		}
	
		if (ingame != null) {
			var widget = ingame.FindCardWidget(cardInst);
			if (widget != null) {
				return widget;
			}
		}

		if (ingameEnc != null) {
			var widget =ingameEnc.FindCardWidget(cardInst);
			if (widget != null) {
				return widget;
			}
		}

		if (characters != null) {
			var widget = characters.FindCardWidget(cardInst);
			if (widget != null) {
				return widget;
			}
		}

		if (sideEntity != null) {
			var widget = sideEntity.FindCardWidget(cardInst);
			if (widget != null) {
				return widget;
			}
		}

		return null;
	}

	/// <summary>
	/// Filters the result of the virtual overload, dropping each selectable whose entity is the
	/// excluded one by reference. A null result or a null exclude passes through unchanged.
	/// </summary>
	public List<UISelectable> FindSelectableItems(CardTarget targetType, CardSubType cardSubType, EntityInstance excludeEntity) {
		var selectableEntities = FindSelectableItems(targetType, cardSubType);
		if (selectableEntities != null && excludeEntity != null) {
			selectableEntities.RemoveAll(uisel => ReferenceEquals(CardTools.GetEntityFromSelectable(uisel), excludeEntity));
		}
		return selectableEntities;
	}

	/// <summary>
	/// Base version warns and returns null.
	/// </summary>
	public virtual List<UISelectable> FindSelectableItems(CardTarget targetType, CardSubType cardSubType)	{
		Util.WarnIllegal();
		
		return null;
	}

	/// <summary>
	/// Gathers corpses from allies, then encounters; characters are not included.
	/// </summary>
	public virtual List<CardInstance> CollectCorpses() {
		List<CardInstance> resCardInstances = new List<CardInstance>();
		resCardInstances.AddRange(this.ingame.CollectCorpses());
		resCardInstances.AddRange(this.ingameEnc.CollectCorpses());
		return resCardInstances;
	}

	/// <summary>
	/// Starts this side's turn. It makes the side current, resets per-turn fields and effects, and
	/// resumes the state machine unless this is the mulligan screen.
	/// </summary>
	public virtual void Enter(bool isMulliganScreen = false) {
		forcedTargets = new List<CardInstance>();
		currentPlayedCard = null;

		CardGameLogic.Instance.SetCurrent(this);
		m_inputStateEntryIndex = 0;
		m_summonCount = 0;
		m_IsCurrentPlayerDone = false;

		if (!isMulliganScreen) {
			// Note: ideal thing to do will be to have the state machine full paused, however this breaks things as the end turn button is no more clickable
			stateMachineInstance.Resume();
		}
		currentEffects.Clear();

		cardMachineLogic.Reset();
		CardGameLogic.Instance.widget.OnBothSidesEnter();

		// The tutorial start-of-turn hook runs on normal turns. On the mulligan screen it runs
		// only when the tutorial battle lists the mulligan feature.
		if (!isMulliganScreen || (CardGameLogic.Instance.GameType == CardGameType.TUTORIAL
			&& TutorialManager.Instance.TutorialBattle != null
			&& TutorialManager.Instance.TutorialBattle.battleTutorialFeatures != null
			&& TutorialManager.Instance.TutorialBattle.battleTutorialFeatures.Contains(TutorialManager.ProgressiveFeature.MULLIGAN)))
		{
			TutorialManager.Instance.OnStartTurn(this);
		}
	}

	/// <summary>
	/// Resets both machines and drops the deck data; the card containers are kept.
	/// </summary>
	public virtual void Destroy() {
		cardMachineLogic.Reset();
		stateMachineInstance.Reset();
		deckData = null;
	}

	/// <summary>
	/// Ends the turn in a fixed order. Tutorial and widget hooks run first, then effects, targets,
	/// current card and action queue are cleared. Next come turn-end for characters, allies,
	/// encounters and the side instance, and finally no side is current.
	/// </summary>
	public virtual void Exit(bool isMulliganScreen = false) {
		TutorialManager.Instance.OnEndTurn(this);
		CardGameLogic.Instance.widget.OnBothSidesExit();
		if (!isMulliganScreen) {
			// Note: ideal thing to do will be to have the state machine full paused, however this breaks things as the end turn button is no more clickable
			stateMachineInstance.Pause();
		}
		currentEffects.Clear();

		forcedTargets = new List<CardInstance>();
		currentPlayedCard = null;

		this.PlayerActionEventQueue.Clear();
		characters.ForEach(character => character.OnTurnEnd());
		ingame.ForEach(card => card.OnTurnEnd());
		ingameEnc.ForEach(card => card.OnTurnEnd());
		m_SideInst.OnTurnEnd();
		cardMachineLogic.Reset();
		CardGameLogic.Instance.SetCurrent(null);
	}

	/// <summary>
	/// NONE or 0 is ignored. Otherwise effects of that scope are removed from characters, both play
	/// lists and the side instance; hand cards are not visited.
	/// </summary>
	public void RemoveEffects(TimeScope timeScope) {
		if (timeScope == TimeScope.NONE || timeScope == 0) {
			return;
		}

		characters.ForEach(character => character.RemoveEffects(timeScope));

		ingame.ForEach(card => card.RemoveEffects(timeScope));

		ingameEnc.ForEach(card => card.RemoveEffects(timeScope));

		m_SideInst.RemoveEffects(timeScope);
	}

	public bool IsCurrent() {
		return CardGameLogic.Instance.IsCurrent(this);
	}

	public bool IsFirst {
		get { return CardGameLogic.Instance.IsFirst(this); }
	}

	/// <summary>
	/// Both stats collect active in-game targets for the given side and subtype. ALLY_COUNT_NOW
	/// returns how many there are, and ALLY_SPAWNED_THIS_TURN counts those whose WasSpawnedThisTurn
	/// is true. Example: 3 active allies, 1 of them entered this turn, give 3 and 1. Any other stat
	/// warns and returns 0.
	/// </summary>
	public int EvalStat(EntityInstance relativeTo, SideType sideType, GameStatType stat, CardSubType carSubType)
	{
		switch(stat)
		{	
			case GameStatType.ALLY_COUNT_NOW:
			{
				var selection = new CardActionSelection();
				CardGameLogic.Instance.CollectTargets(selection, sideType, relativeTo, CardTarget.INGAME_ACTIVE, ChooseType.ALL, carSubType, false);
				return selection.Count;
			}
			
				
			case GameStatType.ALLY_SPAWNED_THIS_TURN:
			{
				var selection = new CardActionSelection();
				CardGameLogic.Instance.CollectTargets(selection, sideType, relativeTo, CardTarget.INGAME_ACTIVE, ChooseType.ALL, carSubType, false);
				
				return Util.CountAll(selection.targetCards, ci => ci.WasSpawnedThisTurn());
			}
		}
		
		Util.WarnUnimplemented();
		return 0;
	}

	/// <summary>
	/// Unpacks a GameStat into its side, stat id and subtype.
	/// </summary>
	public int EvalStat(EntityInstance relativeTo, GameStat gameStat)
	{
		return EvalStat(relativeTo, gameStat.sideTarget, gameStat.statId, gameStat.selectSubType);
	}

	/// <summary>
	/// A condition with children is a logic node. AND needs every child true, OR needs any, NOT
	/// inverts only the first child, and any other operator reports unimplemented and gives false.
	/// A leaf compares its stat value with refValue. Example: an AND over children giving true and
	/// false yields false, while OR over the same children yields true.
	/// </summary>
	public bool EvalCond(EntityInstance relativeTo, CardActionConditional.Cond cond)
	{
		if(cond.children.Count > 0) {
			switch(cond.operation) {
			case CardActionConditional.LogicOp.AND:
				return cond.children.TrueForAll(subCond => EvalCond(relativeTo, subCond));
			case CardActionConditional.LogicOp.OR:
				return Util.TrueForAny(cond.children, subCond => EvalCond(relativeTo, subCond));
			case CardActionConditional.LogicOp.NOT:
				return ! EvalCond(relativeTo, cond.children[0]);
			default:
				break;
			}
		
			Util.Unimplemented();
			return false;
		}
		
		return CardTools.Compare(EvalStat(relativeTo, cond.gameStat), cond.refValue, cond.compareType);
	}

}
