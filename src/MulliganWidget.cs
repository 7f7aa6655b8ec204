/*
 * Runs the mulligan screen as a state machine that deals the local player's opening cards, lets
 * them pick cards to swap, and then moves every card into the hand. Enabling the widget deals the
 * player's mulligan cards from the deck with transport animations and then flips a coin. If the
 * player goes first, the opponent draws one extra card, which leads to a spacing pass; otherwise
 * the player draws one more mulligan card. Both paths end in IDLE, where cards become selectable.
 * A redraw sends the selected cards back to the deck and deals replacements, and then all cards
 * fly to the hand. mulliganCardItemsList must stay index-aligned with the player's mulligan list,
 * and the deck rect's zOffset is lowered on enable and restored on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;



public class MulliganWidget : Gfx2DComponent
{
    /// <summary>
    /// Flow states for the mulligan. NONE is -1 and DRAW_CARDS is 1, so the remaining members run 2
    /// to 8 in declaration order.
    /// </summary>
    private enum MulliganState {
		NONE = -1,
        DRAW_CARDS = 1,
        FLIP_COIN,
		DRAW_LAST_CARD,
		REPOSITION_CARDS,
        IDLE,
        REDRAW_CARDS,
        PUT_CARDS_IN_HAND,
        DRAW_BOT_LAST_CARD
    }

    public Gfx2DRect titleSection;
    public Gfx2DRect buttonContinue;
    public Gfx2DMesh_Text buttonText;
    public GameObject mulliganDrawCardPrefab;
    public GameObject drawCardTransportPrefab;
    public MulliganCard templateItem;
    public Gfx2DRect cardSizeRect;
    public Gfx2DRect transportTargetRect;
    public List<MulliganCardItem> mulliganCardItemsList;
    public Gfx2DRect coinAnimHolder;
    public Gfx2DRect mulliganCardsHolder;
    public List<Gfx2DRect> cardsSlotsRect;
    public CountDownTimer countDownTimer;
    public List<Gfx2DMesh_Text> counterTexts;

    public GameObject coinFXPrefab;
    public GameObject coinReverseFXPrefab;
    public Gfx2DMesh_Text txtCoinAnim;
    public string localizedYouGo1st;
    public string localizedYouGo2nd;
    public Animator bkgAnimator;

    /// <summary>
    /// Subtracted from the deck rect's zOffset while the widget is enabled and added back in
    /// OnDisable.
    /// </summary>
    public float zOffsetForDeck = 90.0f;
    public float moveSpeed = 10.0f;
    /// <summary>
    /// Delay between consecutive card animations. The coin text waits three times this value.
    /// </summary>
    public float timeBetweenAnims = 0.5f;
    public float showCoinAnimAndTextTime = 3.0f;
    public float destroyCoinAnimTime = 1.25f;
    public float zOffsetForTransportAnims = 20.0f;

    public UnityEvent onDrawCardsFinished;
    public UnityEvent onRedrawCards;
    public UnityEvent onMoveCardsInHand;

    public PadCollectorComponent padCollector;

    /// <summary>
    /// Assigned in Refresh but never read within this class.
    /// </summary>
    private Gfx2DRect templateItemRect;
    /// <summary>
    /// Set by REPOSITION_CARDS and cleared by Update once the eased spacing reaches its target.
    /// </summary>
    private bool resizeSpacing = false;
    private float targetSpacing = 0.0f;
    private float currentSpacingX = 0.0f;

    /// <summary>
    /// Starts at 0, which matches no member, so the first SetMulliganState call always registers a
    /// change and logs it.
    /// </summary>
    private MulliganState m_state;
    private Gfx2DRect coinAnimObj;
    /// <summary>
    /// The current widget's deck rect. Cards fly from just below it and return to it, and its
    /// zOffset is shifted while the widget is enabled.
    /// </summary>
    private Gfx2DRect sourceRect;
    /// <summary>
    /// Returns early when the object is inactive in the hierarchy. Otherwise it pushes the deck
    /// back in depth, hides the template, refreshes layout and starts DRAW_CARDS. The countdown is
    /// hidden here and shown again only in IDLE for PVP.
    /// </summary>
    void OnEnable()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        padCollector.Apply();
        bkgAnimator.enabled = true;
        sourceRect = CardGameLogic.Instance.widget.deckCurrent;
        sourceRect.zOffset -= zOffsetForDeck;
        titleSection.gameObject.SetActive(true);
        templateItem.gameObject.SetActive(false);
		Rect2D.RefreshLayout();
        SetMulliganState(MulliganState.DRAW_CARDS);
        countDownTimer.gameObject.SetActive(false);

    }

    /// <summary>
    /// Runs only during REPOSITION_CARDS and eases the gap between cards toward targetSpacing. Each
    /// frame moves a fraction of the remaining distance: with target 40, current 0, moveSpeed 10
    /// and deltaTime 0.016, delta is 6.4.
    /// </summary>
    private void Update()
    {
        if (m_state != MulliganState.REPOSITION_CARDS)
        {
            return;
        }
        if (resizeSpacing)
        {
            float delta = (targetSpacing - currentSpacingX) * moveSpeed * Time.deltaTime;
            currentSpacingX += delta;
            if (mulliganCardItemsList != null && mulliganCardItemsList.Count >= 2)
            {
                // Card i shifts by delta times i, so card 0 stays put and every neighbouring gap
                // grows by delta. The transport's square, its end point and drawFromDeckTargetRect
                // all move, so later redraw and hand moves start from the spread positions.
                for (int i = 1; i < mulliganCardItemsList.Count; i++)
                {      
                        mulliganCardItemsList[i].transportAnim.square.position = new Vector2(
                            mulliganCardItemsList[i].transportAnim.square.position.x + (delta * i), 
                            mulliganCardItemsList[i].transportAnim.square.position.y);
                        mulliganCardItemsList[i].transportAnim.square.UpdateFromElement();

                        mulliganCardItemsList[i].transportAnim.end.position = new Vector2(
                            mulliganCardItemsList[i].transportAnim.end.position.x + (delta * i),
                             mulliganCardItemsList[i].transportAnim.end.position.y);
                        mulliganCardItemsList[i].transportAnim.end.UpdateFromElement();

                        mulliganCardItemsList[i].drawFromDeckTargetRect.x += (delta * i);
                }
            }           
            // Stops when the spacing is within 2 units of the target or has passed it. With a
            // negative target, the first step already leaves current above target, so only one
            // frame is applied.
            if (currentSpacingX > targetSpacing || Mathf.Abs(currentSpacingX - targetSpacing) < 2.0f)
            {
                resizeSpacing = false;
                SetMulliganState(MulliganState.IDLE);
            }
        }
    }

    /// <summary>
    /// Reverses the zOffset change made in OnEnable and destroys the transports and the coin.
    /// </summary>
    private void OnDisable()
    {
        sourceRect.zOffset += zOffsetForDeck;
        sourceRect.RefreshLayout();
        CleanUp();
    }

    /// <summary>
    /// The switch sits outside the change check, so setting the same state again reruns that
    /// state's action. Leaving IDLE turns card highlights off.
    /// </summary>
    private void SetMulliganState(MulliganState _state)
    {
        if(m_state != _state)
        {
            if(m_state == MulliganState.IDLE)
            { 
                SetHighlight(mulliganCardItemsList, false);
            }
            m_state = _state;
            Util.Log("Mulligan: state=" + m_state);
        }
        switch (m_state)
        {
            case MulliganState.DRAW_CARDS:
                buttonContinue.gameObject.SetActive(false);
                Refresh();
                break;
            case MulliganState.FLIP_COIN:
                FlipCoin();
                break;
            case MulliganState.DRAW_LAST_CARD:
                StartCoroutine(DrawLastCard());
                break;
            case MulliganState.DRAW_BOT_LAST_CARD:
                // Gives the opponent, Player2 cast to PlayerLogic, its extra card. The card is
                // random when the game is not a tutorial and decks shuffle at start; otherwise it
                // comes from the top of the deck.
                SideLogic sl = CardGameLogic.Instance.Player2;
                PlayerLogic pl = sl as PlayerLogic;
                CardInstance botMulliganCard = (CardGameLogic.Instance.GameType != CardGameType.TUTORIAL && CardGameLogic.Instance.CardGameAsset.shuffleDecksAtStart) ? pl.deck.TakeRandom(): pl.deck.PopTop();
                pl.hand.Add(botMulliganCard, true);
                Gfx2DRect botCardRect = sl.FindCardWidget(botMulliganCard).GetComponent<Gfx2DRect>();
                DrawCardTransport botDrawCardTransport = Instantiate(drawCardTransportPrefab, CardGameLogic.Instance.widget.transform).GetComponent<DrawCardTransport>();
                botDrawCardTransport.gameObject.SetActive(true);
                botDrawCardTransport.hasShow = false;
                Gfx2DRect botCardsRect = pl.Widget.Hand.GetComponent<Gfx2DRect>();
                // Target slot width is hand height × 0.69, placed after the opponent's existing
                // mulligan cards. With a hand height of 100 and 3 mulligan cards, the width is 69
                // and the x offset is 69 × 4 = 276.
                Rect startTarget = new Rect(new Vector2(botCardsRect.position.x + botCardsRect.size.y * 0.69f * (pl.mulligan.Count + 1), pl.Widget.Hand.contentRect.position.y + botCardsRect.size.y),
                                                            new Vector2(botCardsRect.size.y * 0.69f, botCardsRect.size.y));
                botDrawCardTransport.GetComponent<Gfx2DRect>().RefreshLayout();
                botDrawCardTransport.StartTransport(botCardRect, GetDeckCardSourceSpot(sl.Widget.Deck), null, target: startTarget, callback: () => {

                    // The spacing pass begins only once the opponent's card has landed, and then
                    // the temporary transport is removed.
                    SetMulliganState(MulliganState.REPOSITION_CARDS);
                    Util.Destroy(botDrawCardTransport.gameObject);
                }, true);
                break;
			case MulliganState.REPOSITION_CARDS:				   			
				if (mulliganCardItemsList.Count >= 2) {
					float itemSpacing = templateItem.Rect2D.size.x;
						// Free width is the target width minus n slot widths minus twice the left
						// margin (slot 0 x minus target x), split over n − 1 gaps, minus the
						// existing gap between slots 0 and 1. For width 1000, slot 150, n 4 and
						// margin 50: (1000 − 600 − 100) / 3 = 100, and with an existing gap of 20
						// the target is 80.
						targetSpacing = ((transportTargetRect.size.x - (cardsSlotsRect [0].size.x * mulliganCardItemsList.Count) - 2 * (cardsSlotsRect [0].position.x - transportTargetRect.position.x)) / (mulliganCardItemsList.Count - 1)) -
						(cardsSlotsRect [1].position.x - cardsSlotsRect [0].position.x - cardsSlotsRect [1].size.x);					 
						currentSpacingX = 0.0f;
						resizeSpacing = true;
				}
			break;
            case MulliganState.REDRAW_CARDS:
                // Locks out selection visuals, hides the timer and counters, and then sends
                // selected cards back through RedrawMulligan.
                SetHighlight(mulliganCardItemsList, false);
                if(CardGameLogic.Instance.GameType == CardGameType.TUTORIAL)
                {
                    TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.PRESS_BUTTON_MULLIGAN_CONFIRM);
                }
                SetActiveCounterTexts(false);
                countDownTimer.gameObject.SetActive(false);
                RedrawMulligan();
                break;
            case MulliganState.PUT_CARDS_IN_HAND:
                SetActiveCounterTexts(false);
                countDownTimer.gameObject.SetActive(false);
                MoveCardsInHand();
                break;
	        // Reached after the last player card or after the spacing pass. It fires
	        // onDrawCardsFinished, highlights the cards, starts the countdown only in PVP
	        // scenarios and makes every card selectable.
	        case MulliganState.IDLE:
                onDrawCardsFinished.Invoke();
                SetHighlight(mulliganCardItemsList, true);
                if (ScenarioManager.Instance.SelectedScenario != null && ScenarioManager.Instance.SelectedScenario.type == Scenario.Type.PVP)
                { 
                    countDownTimer.gameObject.SetActive(true);
                    countDownTimer.InitCounters(SystemSettings.Instance.mulliganTotalWaitingTimeInSec, SystemSettings.Instance.mulliganSecToShowCountDown);
                }
                for (int i = 0; i < mulliganCardItemsList.Count; i++)
                {
                    mulliganCardItemsList[i].mulliganCard.isSelectable = true;
                }
                if(CardGameLogic.Instance.GameType == CardGameType.TUTORIAL)
                {
                    TutorialManager.Instance.OnStageEvent(TutorialBattle.Trigger.ON_DRAW_CARD_MULLIGAN, CardGameLogic.Instance.SideLogic);
                }
	        	break;
           	}
    }

    /// <summary>
    /// Builds the card items from the player's mulligan list and deals them. flipCoin is true, so
    /// FLIP_COIN follows the last card.
    /// </summary>
    private void Refresh()
    {
        templateItemRect = cardSizeRect;
        SetupMulliganCardItemsList();
        StartCoroutine(DrawCards(mulliganCardItemsList, hasDelay: true, repositionCards: true, flipCoin: true, isLastCard: false));
    }

    /// <summary>
    /// Reuses the list object and fills it with one item per mulligan card, placed in slot i.
    /// cardsSlotsRect needs at least as many entries as there are mulligan cards.
    /// </summary>
    private void SetupMulliganCardItemsList()
    {       
        PlayerLogic playerLogic = CardGameLogic.Instance.SideLogicPlayer;
        if (mulliganCardItemsList == null)
        {
            mulliganCardItemsList = new List<MulliganCardItem>();
        }
        else
        {
            mulliganCardItemsList.Clear();
        }        
        int playerMulliganCount = playerLogic.mulligan.Count;
        int index = 0;
        if (playerMulliganCount > 0)
        {
            for (int i = 0; i < playerMulliganCount; i++)
            {
                   SetupMulliganCardItem(cardsSlotsRect[index], playerLogic.mulligan[i]);
                   index++;    
            }
	    }
    }

    /// <summary>
    /// Creates a transport for one card and stores the slot's rect, shifted by its own size, as the
    /// card's flight target. For a slot at (100,200) with size (150,210), the target is (250,410).
    /// The slot object itself is moved, so repeated calls on the same slot keep shifting it.
    /// </summary>
    private void SetupMulliganCardItem(Gfx2DRect itemPos, CardInstance playerMulliganCard)
    {
        DrawCardTransport anim = Instantiate(mulliganDrawCardPrefab, transportTargetRect.transform).GetComponent<DrawCardTransport>();
        anim.gameObject.SetActive(true);
        anim.Rect2D.RefreshLayout();
        itemPos.position += itemPos.size;
        MulliganCardItem itemTemplate = CreateMulliganCard(anim, playerMulliganCard, itemPos.GetRect(), false, true);
        itemTemplate.mulliganCard.isSelectable = false;
        mulliganCardItemsList.Add(itemTemplate);
        anim.hasShow = false;
        anim.reverse = false;
    }

    /// <summary>
    /// Builds two copies of the card from the same data. The front copy goes under the transport's
    /// card and is the only one linked to this widget and given selectability; the back copy goes
    /// under the reverse card. Returns null when no transport is given.
    /// </summary>
    private MulliganCardItem CreateMulliganCard(DrawCardTransport anim, CardInstance playerMulliganCard, Rect cardTargetRect, bool redrawCard = false, bool _isSelectable = true)
    {
        if (anim != null)
        {
            MulliganCard mc = Instantiate(templateItem, transportTargetRect.transform);
            mc.parentWidget = this;
            mc.gameObject.SetActive(true);
            mc.Rect2D.size = transportTargetRect.size;
            mc.Rect2D.RefreshLayout();
            mc.SetItem(new MulliganCardData(playerMulliganCard, EntityListItemData.OwnerType.MULLIGAN));
            mc.isSelectable = _isSelectable;
            MulliganCard mcReverse = Instantiate(templateItem, transportTargetRect.transform);
            mcReverse.gameObject.SetActive(true);
            mcReverse.Rect2D.size = transportTargetRect.size;
            mcReverse.Rect2D.RefreshLayout();
            mcReverse.SetItem(new MulliganCardData(playerMulliganCard, EntityListItemData.OwnerType.MULLIGAN));
            mc.transform.SetParent(anim.card.transform);
            mcReverse.transform.SetParent(anim.reverseCard.transform);
            return new MulliganCardItem(anim, mc, cardTargetRect, redrawCard);
        }
        return null;
    }

    /// <summary>
    /// Launches each card's flight in turn, timeBetweenAnims apart, after an optional initial
    /// delay. isLastCard waits one extra frame, and the chosen follow-up state is FLIP_COIN or
    /// IDLE.
    /// </summary>
    private IEnumerator DrawCards(List<MulliganCardItem> mcil, bool hasDelay = false, bool repositionCards = false, bool flipCoin = false, bool isLastCard = false)
    {
        if (hasDelay)
        {
            yield return new WaitForSeconds(timeBetweenAnims);
        }
        foreach (MulliganCardItem mci in mcil)
        {
            DrawMulliganCardFromDeck(mci);
            yield return new WaitForSeconds(timeBetweenAnims);
        }
        if(isLastCard)
        {
            yield return null;
        }
        if(flipCoin)
        {
            SetMulliganState(MulliganState.FLIP_COIN);
        }
        else
        {
            SetMulliganState(MulliganState.IDLE);
        }
    }

    /// <summary>
    /// Replaces any previous coin. The prefab depends on whether the local player moves first, and
    /// the text and next state follow in PlayCoinAnim.
    /// </summary>
    private void FlipCoin()
    {
        bool isFirst = CardGameLogic.Instance.IsFirst(CardGameLogic.Instance.SideLogicPlayer);
        if (coinAnimObj != null)
        {
            coinAnimObj.transform.SetParent(null);
            Util.Destroy(coinAnimObj.gameObject);
            coinAnimObj = null;
        }
        if (coinAnimObj == null)
        {
            coinAnimObj = Instantiate(isFirst ? coinFXPrefab : coinReverseFXPrefab, coinAnimHolder.transform).GetComponent<Gfx2DRect>();
        }
        coinAnimHolder.gameObject.SetActive(true);
        coinAnimHolder.RefreshLayout();
        StartCoroutine(PlayCoinAnim(isFirst));
    }

    /// <summary>
    /// Returns true only when the selected battle belongs to the tutorial scenario and an earlier
    /// battle in the first tutorial scenario lists the MULLIGAN feature. Tutorial battles are
    /// matched to scenario battles by index. An unfound battle gives index -1, so the loop does not
    /// run.
    /// </summary>
    private bool IsMulliganPreviouslyUnlocked()
    {
        var scenarioType = Scenario.Type.TUTORIAL;
        Scenario tutorialScenario = ScenarioManager.Instance.FindFirstScenario(scenarioType);
        ScenarioBattle currentBattle = ScenarioManager.Instance.SelectedBattle;
        if (currentBattle == null || currentBattle.scenario.type != scenarioType)
            return false;

        TutorialAsset tutorialAsset = TutorialManager.Instance.tutorialAsset;
        Util.Assert(tutorialAsset.tutorialBattles.Count == tutorialScenario.battles.Count);

        int battleIndex = tutorialScenario.battles.FindIndex(b => ReferenceEquals(b, currentBattle));
        for (int i = 0; i < battleIndex; ++i)
        {
            if (tutorialAsset.tutorialBattles[i].battleTutorialFeatures.FindIndex(tf => tf == TutorialManager.ProgressiveFeature.MULLIGAN) != -1)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the localized turn-order text after 3 × timeBetweenAnims (1.5 s with the defaults),
    /// keeps it up for showCoinAnimAndTextTime, and then gives the extra card to the side that goes
    /// second.
    /// </summary>
    private IEnumerator PlayCoinAnim(bool _isFirst)
    {
        yield return new WaitForSeconds(3 * timeBetweenAnims);
        txtCoinAnim.gameObject.SetActive(true);
        txtCoinAnim.SetText(LocalizedTextsManager.Instance.GetLocalizedText( _isFirst ? localizedYouGo1st : localizedYouGo2nd));
        txtCoinAnim.GetComponent<FadeInAndOutAnim>().onFadeIn.Invoke();
        yield return new WaitForSeconds(showCoinAnimAndTextTime);
        SetMulliganState(_isFirst ? MulliganState.DRAW_BOT_LAST_CARD : MulliganState.DRAW_LAST_CARD);
    }

    /// <summary>
    /// Fades out the coin and its text, then gives a bonus card to whichever of Player1 and Player2
    /// is not first. The bonus card is shown at the coin holder and flown to the end of that
    /// player's hand.
    /// </summary>
    private IEnumerator AddBonusCard(CardAsset bonusCard)
    {
        coinAnimObj.GetComponent<FadeInAndOutAnim>().onFadeOut.Invoke();
        txtCoinAnim.GetComponent<FadeInAndOutAnim>().onFadeOut.Invoke();
        yield return new WaitForSeconds(destroyCoinAnimTime);
        PlayerLogic secondPlayer = CardGameLogic.Instance.IsFirst(CardGameLogic.Instance.Player1) ? CardGameLogic.Instance.Player2 as PlayerLogic : CardGameLogic.Instance.Player1 as PlayerLogic;
        CardInstance cardInst = bonusCard.CreateInstance(secondPlayer, -10);
        MulliganCard cardItem = Instantiate(templateItem, coinAnimHolder.transform);
        cardItem.transform.position = coinAnimHolder.transform.position;
        cardItem.SetItem(new MulliganCardData(cardInst, EntityListItemData.OwnerType.MULLIGAN));
        cardItem.gameObject.SetActive(true);
		cardItem.isSelectable = false;
        mulliganCardsHolder.RefreshLayout();
        DrawCardTransport transportAnim = Instantiate(mulliganDrawCardPrefab, transportTargetRect.transform).GetComponent<DrawCardTransport>();
        transportAnim.hasShow = false;
        transportAnim.reverse = false;
        transportAnim.startAngle = 0;
        yield return new WaitForSeconds(timeBetweenAnims);
		MulliganCard duplicateCardItem = Instantiate(cardItem, transportAnim.card.transform);
		Rect destinationRect = new Rect();
        Gfx2DRect cardsList = secondPlayer.Widget.Hand.contentRect;
        Rect startRect = new Rect(coinAnimHolder.position + coinAnimHolder.size, coinAnimHolder.size);
        destinationRect = new Rect(cardsList.position, new Vector2((float)(cardsList.size.y * 0.69), cardsList.size.y));
        Gfx2DRect cardGameWidgetRect = secondPlayer.Widget.Hand.GetComponent<Gfx2DRect>();
        // The slot index adds 2 when Player1 goes first, because the second player is then Player2
        // and already holds its extra card; otherwise it adds 1. With height 100, 4 mulligan cards
        // and Player1 first, the x offset is 69 × 6 = 414.
        Rect templateTarget = new Rect(new Vector2(cardGameWidgetRect.position.x + cardGameWidgetRect.size.y * 0.69f * (secondPlayer.mulligan.Count + (CardGameLogic.Instance.IsFirst(CardGameLogic.Instance.Player1) ? 2 : 1)), cardGameWidgetRect.position.y + cardGameWidgetRect.size.y),
                                                           new Vector2(cardGameWidgetRect.size.y * 0.69f, cardGameWidgetRect.size.y));
        // When the flight ends, Player1's mulligan cards and the bonus card join their hands and
        // the mulligan is closed.
        transportAnim.StartTransport(transportTargetRect, startRect, null, target: templateTarget, callback: () => {
            CardGameLogic.Instance.Player1.hand.AddAll(CardGameLogic.Instance.Player1.mulligan);
            secondPlayer.hand.Add(cardInst, true);
            ExitMulligan();
        }, true);
        // The duplicate under the transport does the flying, so the original shown at the coin
        // holder is hidden.
        cardItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Draws one more card into the player's mulligan list and builds its item in the next slot.
    /// The Assert requires the deck to yield a card. Only that item is dealt, and the sequence ends
    /// in IDLE.
    /// </summary>
    private IEnumerator DrawLastCard()
    {
        PlayerLogic playerLogic = CardGameLogic.Instance.SideLogicPlayer;
        CardInstance lastMulliganCard = (CardGameLogic.Instance.GameType != CardGameType.TUTORIAL && CardGameLogic.Instance.CardGameAsset.shuffleDecksAtStart) ? playerLogic.deck.TakeRandom() : playerLogic.deck.PopTop();
        Util.Assert(lastMulliganCard != null);
        playerLogic.mulligan.Add(lastMulliganCard);
        SetupMulliganCardItem(cardsSlotsRect[playerLogic.mulligan.Count - 1], playerLogic.mulligan[playerLogic.mulligan.Count - 1]);
        List<MulliganCardItem> ml = new List<MulliganCardItem>();
        ml.Add(mulliganCardItemsList[mulliganCardItemsList.Count - 1]);
        StartCoroutine(DrawCards(ml, hasDelay: false, repositionCards: false, flipCoin: false, isLastCard: true));
        yield return new WaitForSeconds(timeBetweenAnims);
    }

    /// <summary>
    /// Requires the mulligan to be shown and both lists to be the same length, because items and
    /// cards are paired by index. Every card is locked, and selected ones are deselected and marked
    /// for redraw. With no selection, the cards go straight to the hand.
    /// </summary>
    private void RedrawMulligan()
    {
        PlayerLogic playerLogic = CardGameLogic.Instance.SideLogicPlayer;
        Util.Assert(playerLogic.m_ShowMulligan.Value);
        Util.Assert(playerLogic.mulligan.Count == mulliganCardItemsList.Count);
        bool redraw = false;
        for (int i = 0; i < mulliganCardItemsList.Count; i++)
        {
            MulliganCardData data = mulliganCardItemsList[i].mulliganCard.data as MulliganCardData;
            Util.Assert(data != null);
            mulliganCardItemsList[i].mulliganCard.isSelectable = false;
            if (!data.isSelected)
            {
                continue;
            }
            redraw = true;

            mulliganCardItemsList[i].mulliganCard.OnPress();
            mulliganCardItemsList[i].mulliganCard.SetActiveSelectionHightlight(false);
            data.isSelected = false;
            mulliganCardItemsList[i].redrawCard = true;
        }
        if (redraw)
        {
            StartCoroutine(RedrawCards());
        }
        else
        {
            SetMulliganState(MulliganState.PUT_CARDS_IN_HAND);
        }
    }

    /// <summary>
    /// Public way to jump directly to moving the cards into the hand.
    /// </summary>
    public void FadeOutAnimFinished()
    {
        SetMulliganState(MulliganState.PUT_CARDS_IN_HAND);
    }

    /// <summary>
    /// Each marked item is rebuilt at the same index with a new card, reusing its transport and
    /// target rect. The new item carries the redraw flag, so RedrawCards flies it out.
    /// </summary>
    private void ReplaceSelectedCards()
    {
        PlayerLogic playerLogic = CardGameLogic.Instance.SideLogicPlayer;
        for (int i = 0; i < mulliganCardItemsList.Count; i++)
        {
            if (mulliganCardItemsList[i] != null && mulliganCardItemsList[i].redrawCard)
            {
                MulliganCardItem mci = mulliganCardItemsList[i];
                mulliganCardItemsList.RemoveAt(i);
                DrawCardTransport anim = mci.transportAnim;
                // Overwrites the player's mulligan entry at the same index, keeping both lists
                // aligned.
                playerLogic.mulligan[i] = (CardGameLogic.Instance.GameType != CardGameType.TUTORIAL && CardGameLogic.Instance.CardGameAsset.shuffleDecksAtStart) ? playerLogic.deck.TakeRandom() : playerLogic.deck.PopTop();
                mulliganCardItemsList.Insert(i, CreateMulliganCard(anim, playerLogic.mulligan[i], mci.drawFromDeckTargetRect, true, false));
                if(CardGameLogic.Instance.GameType != CardGameType.TUTORIAL)
                { 
                    // Outside tutorials, the returned card goes back into the deck at a random
                    // position only after its replacement has been drawn.
                    playerLogic.deck.AddRandom((mci.mulliganCard.data as MulliganCardData).cardInst);
                }
                foreach (Transform t in anim.card.gameObject.transform)
                {
                    t.parent = null;
                    Util.Destroy(t.gameObject);
                }
                foreach (Transform t in anim.reverseCard.gameObject.transform)
                {
                    t.parent = null;
                    Util.Destroy(t.gameObject);
                }
                Util.Destroy(mci.mulliganCard.gameObject);
                mci = null;
            }
        }
    }

    /// <summary>
    /// Runs in three phases. Marked cards fly back to the deck one by one, the cards are swapped
    /// after 1 s, and the new cards fly out raised by zOffsetForTransportAnims. The flag is cleared
    /// per card before all cards move to the hand.
    /// </summary>
    private IEnumerator RedrawCards()
    {
        foreach (MulliganCardItem mci in mulliganCardItemsList)
        {
            if (mci != null && mci.redrawCard)
            {
                PutBackMulliganCardInDeck(mci);
                yield return new WaitForSeconds(timeBetweenAnims);                
            }
        }
        yield return new WaitForSeconds(1.0f);
        ReplaceSelectedCards();
        foreach (MulliganCardItem mci in mulliganCardItemsList)
        {
            if (mci != null && mci.redrawCard)
            {
                DrawMulliganCardFromDeck(mci, zOffsetForTransportAnims);
                mci.redrawCard = false;
                yield return new WaitForSeconds(timeBetweenAnims);
            }
        }
        SetHighlight(mulliganCardItemsList, false);
        yield return new WaitForSeconds(timeBetweenAnims);
        SetMulliganState(MulliganState.PUT_CARDS_IN_HAND);
    }

    /// <summary>
    /// Moves the rect down by its own height. A deck at (10,20) with size (60,90) gives (10,110).
    /// </summary>
    private Rect GetDeckCardSourceSpot(Gfx2DRect sourceRect)
    {
        Rect deckCardsSourceSpot = sourceRect.GetRect();
        deckCardsSourceSpot.position += new Vector2(0, sourceRect.size.y);
        return deckCardsSourceSpot;
    }

    /// <summary>
    /// Raises the transport's depth for the flight only; the completion callback subtracts the same
    /// amount again.
    /// </summary>
    private void DrawMulliganCardFromDeck(MulliganCardItem mci, float _zOffset = 0.0f)
    {
        mci.transportAnim.reverse = false;
        mci.transportAnim.hasShow = false;
        mci.transportAnim.GetComponent<Gfx2DRect>().zOffset += _zOffset;
        mci.transportAnim.GetComponent<Gfx2DRect>().RefreshLayout();
        mci.transportAnim.StartTransport(transportTargetRect, GetDeckCardSourceSpot(sourceRect), null, target: mci.drawFromDeckTargetRect, callback: () => {
            mci.transportAnim.GetComponent<Gfx2DRect>().zOffset -= _zOffset;
        }, true);
    }

    /// <summary>
    /// Plays the flight in reverse from the card's current end rect back to the deck spot.
    /// </summary>
    private void PutBackMulliganCardInDeck(MulliganCardItem mci)
    {
        mci.transportAnim.hasShow = false;
        mci.transportAnim.reverse = true;
        mci.transportAnim.StartTransport(transportTargetRect, mci.transportAnim.end.GetRect(), null, target: GetDeckCardSourceSpot(sourceRect), callback: () => {
        }, true);
    }

    /// <summary>
    /// Starts from the card's stored target rect, not from mciSource.
    /// </summary>
    private void MoveCardInHand(MulliganCardItem mci, Rect mciSource, Rect mciTarget)
    {
        mci.transportAnim.reverse = false;
        mci.transportAnim.hasShow = false;
        mci.transportAnim.startAngle = 0.0f;
        mci.transportAnim.StartTransport(transportTargetRect, mci.drawFromDeckTargetRect, null, target: mciTarget, callback: () => {
        }, false);
    }

    /// <summary>
    /// Slots are hand height × 0.69 wide. The first target sits one slot in, plus one slot for each
    /// card already in hand, and each next card moves one slot further. With height 100 and 2 cards
    /// in hand, the first card lands at x + 207 and the second at x + 276.
    /// </summary>
    private void MoveCardsInHand()
    {
        CardGameWidget widget = CardGameLogic.Instance.widget;
        Gfx2DRect widgetCardsList = widget.handCurrent.GetComponent<Gfx2DRect>();
        Rect targetRect = new Rect(new Vector2(widgetCardsList.position.x + widgetCardsList.size.y * 0.69f, widgetCardsList.position.y + widgetCardsList.size.y), new Vector2(widgetCardsList.size.y * 0.69f, widgetCardsList.size.y));
        targetRect.position += new Vector2(widgetCardsList.size.y * 0.69f * CardGameLogic.Instance.SideLogicPlayer.hand.Count, 0);
        onMoveCardsInHand.Invoke();
        for (int i = 0; i < mulliganCardItemsList.Count; i++)
        {
            MoveCardInHand(mulliganCardItemsList[i], mulliganCardItemsList[i].transportAnim.card.GetRect(), targetRect);
            targetRect.position += new Vector2(widgetCardsList.size.y * 0.69f, 0);
        }
    }

    /// <summary>
    /// Null entries are skipped.
    /// </summary>
    private void SetHighlight(List<MulliganCardItem> mcil, bool isActive)
    {
        foreach (MulliganCardItem mci in mcil)
        {
            if (mci != null)
            { 
                mci.mulliganCard.SetActiveSelectionHightlight(isActive);
            }
        }
    }

    /// <summary>
    /// Destroys each item's transport together with the card copies parented under it, then the
    /// coin, and empties the list.
    /// </summary>
    private void CleanUp()
    {
        if (mulliganCardItemsList != null && mulliganCardItemsList.Count > 0)
        {
            foreach (MulliganCardItem mci in mulliganCardItemsList)
            {
                if (mci != null)
                {
                    Util.Destroy(mci.transportAnim.gameObject);
                    mci.transportAnim = null;
                }
            }
            mulliganCardItemsList.Clear();
        }
        if (coinAnimObj != null)
        {
            Util.Destroy(coinAnimObj.gameObject);
            coinAnimObj = null;
        }
     }

    void OnDestroy()
    {
        CleanUp();
    }

    /// <summary>
    /// Acts only in IDLE, so a redraw request during dealing or animation is ignored.
    /// </summary>
    public void OnMulliganRedraw()
    {
        if (m_state == MulliganState.IDLE)
        {
			onRedrawCards.Invoke();
            SetMulliganState(MulliganState.REDRAW_CARDS);
        }
    }

    public void DisableAnimator()
    {
        // Always uses the first entry of MulliganBonusCards.
        StartCoroutine(AddBonusCard(CardManager.Instance.cardManagerAsset.MulliganBonusCards[0]));
    }

    /// <summary>
    /// Clearing m_ShowMulligan and IsPlayingEffects hands control back to the game.
    /// </summary>
    public void ExitMulligan()
    {
        CardGameLogic.Instance.SideLogicPlayer.m_ShowMulligan.Value = false;
        CardGameLogic.Instance.GameTypeObject.IsPlayingEffects = false;
    }

    public void EnableCounterTexts()
    {
        SetActiveCounterTexts(true);
    }

    /// <summary>
    /// Skips the redraw step and moves cards into the hand from any state.
    /// </summary>
    public void DisableCounter()
    {
        SetActiveCounterTexts(false);
        countDownTimer.gameObject.SetActive(false);
        SetMulliganState(MulliganState.PUT_CARDS_IN_HAND);
    }

    /// <summary>
    /// Rebuilds each counter's mesh after toggling it.
    /// </summary>
    private void SetActiveCounterTexts(bool isActive)
    {
        foreach(Gfx2DMesh_Text counter in counterTexts)
        {
            counter.gameObject.SetActive(isActive);
            counter.CreateMesh();
        }
    }

    /// <summary>
    /// In tutorials, the button is interactive only if the mulligan feature was unlocked
    /// previously; otherwise it is always interactive when shown.
    /// </summary>
    public void SetBtnConfirmActive(bool _isActive)
    {
        buttonContinue.gameObject.SetActive(_isActive);
        if (_isActive)
        {
            if (CardGameLogic.Instance.GameType == CardGameType.TUTORIAL)
            {
                var tm = TutorialManager.Instance;
                bool preUnlocked = tm.IsProgressiveFeaturePreviouslyUnlocked(TutorialManager.ProgressiveFeature.MULLIGAN);
                buttonContinue.GetComponent<Gfx2DWindowButton>().SetInteractive(preUnlocked);
            }
            else
            {
                buttonContinue.GetComponent<Gfx2DWindowButton>().SetInteractive(true);
            }
            buttonContinue.RefreshLayout();
        }
    }
}
