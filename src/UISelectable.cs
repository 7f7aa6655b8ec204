/*
 * Selection state and highlight for the card list item on the same object. SetSelectable turns
 * selection on or off; when on, it picks a highlight context from the card's owner, an override,
 * or the nature of the card machine's current action. SetHighlight then builds a selection view
 * from the card's prefab under widget. OnSelect notifies the listener and, while selection is
 * active, adds the item's data to the card machine selection or makes its card the side's current
 * card, as target says.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnSelectListener : UnityEngine.Events.UnityEvent<UISelectable>
{
}

public class UISelectable : MonoBehaviour, UIIdentifiable {

	public const string CARD_SELECT_IDLE = "CardContent_IDLE";
	public const string CARD_SELECT_SELECT = "CardContent_SELECT";
	public const string CARD_SELECT_UNSELECT = "CardContent_UNSELECT";
	public const string CARD_SELECT_TAKE_DAMAGE = "CardContent_TAKE_DAMAGE";

	/// <summary>
	/// Decides what OnSelect does; NONE, or any other value, reaches the assert there.
	/// </summary>
	public enum Target {
		CARD_MACHINE_SELECTION = 0,
		CURRENT_CARD = 1,
		NONE = -1,
	}

	public Target target;

	/// <summary>
	/// Selection views are parented here; Reset destroys every child and hides it.
	/// </summary>
	public Gfx2DRect widget; // Used as a parent

	public int zOffset = 4;


	/// <summary>
	/// Set in Awake only when an input receiver is found on the object.
	/// </summary>
	private bool manualSelectionToggled;
	private Gfx2DInputReceiverGeneric inputReceiver;
	private Target defaultTarget;
	private Gfx2DRect selectView;
	
	public OnSelectListener listener;
	
	bool isSelectionActive;
	SelectionContextId lastSelectionContext;
	SelectionContextId prevSelectionContext;
	

	GameObject GetSelectionPrefab() {
        CardListItem cli = gameObject.GetComponent<CardListItem>();
        return cli.GetSelectionPrefab();
	}

	GameObject GetSelectionSpecialPrefab() {
		CardListItem cli = gameObject.GetComponent<CardListItem>();
		return cli.GetSelectionSpecialPrefab();
	}
	
	// Use this for initialization
	void Awake () 
	{
		lastSelectionContext = SelectionContextId.NONE;
		prevSelectionContext = SelectionContextId.NONE;
		isSelectionActive = false;

		defaultTarget = target;

		inputReceiver = gameObject.GetComponent<Gfx2DInputReceiverGeneric>();
		if (inputReceiver != null) {
			manualSelectionToggled = true;
		} 
		
		if (listener == null) {
			listener = new OnSelectListener();
		}
	}

	void OnDestroy() {
		Reset();
	}

	public void Reset() {
		lastSelectionContext = SelectionContextId.NONE;
		
		isSelectionActive = false;
		
		if(selectView != null) {
			Util.Destroy(selectView.gameObject);
			selectView = null;
		}

		// Reset also drops the listener, so OnSelect notifies no one until a new listener is
		// assigned.
		listener = null;
		
		// Get rid of the children
        Util.DestroyAllChildren(this.widget.gameObject);
        this.widget.gameObject.SetActive(false);
    }
	
	public void SetHighlight(SelectionContextId selCtxId) {

		// Highlight bot actions selection skipping
		if(CardGameLogic.Instance.CardGameAsset.highlightBotActions == false && CardGameLogic.Instance.IsBotCurrent()) {
			selCtxId = SelectionContextId.NONE;
		}
		
		// HAND followed by HAND keeps the existing view, while HAND followed by NONE destroys it,
		// rebuilds it below and then hides both the widget and the view.
		if (lastSelectionContext != selCtxId	
		    || selCtxId == SelectionContextId.NONE
		    ) {
			
			prevSelectionContext = lastSelectionContext;
		    lastSelectionContext = selCtxId;
			
			if(selectView != null) {
				Util.Destroy(selectView.gameObject);
				selectView = null;
			}
		}
		
		if(selectView == null) {
			// The two ABILITY_PLAYABLE contexts use the special prefab; every other context uses
			// the normal one.
			GameObject selectionPrefab = (selCtxId == SelectionContextId.ABILITY_PLAYABLE_DIRECTIONAL || selCtxId == SelectionContextId.ABILITY_PLAYABLE_NONDIRECTIONAL) ? GetSelectionSpecialPrefab() : GetSelectionPrefab();

			if(selectionPrefab != null) {
				selectView = Instantiate(selectionPrefab).GetComponent<Gfx2DRect>();
				selectView.gameObject.SetActive(true);
				selectView.transform.SetParent(widget.transform);
				selectView.position = widget.position;
				selectView.size = widget.size;
				selectView.currentZOffset = widget.currentZOffset + zOffset;

				MeshRenderer meshRenderer = selectView.GetComponent<MeshRenderer>();
				if(meshRenderer != null) {
					meshRenderer.enabled = false; // don't render this
				}

				selectView.RefreshLayout();

				// Apply camera effect layer
				if(MelmeVio.CameraEffectsManager.Instance.IsAnyEffectActive() == true) {
					Util.UpdateLayerInChildren(widget, widget.gameObject.layer);
				}
			}
			else { // No selection prefab = it's not a card but a card name!
				prevSelectionContext = SelectionContextId.NONE;
				lastSelectionContext = SelectionContextId.NONE;
			}
		}
		
		if(selectView != null) {
			// Widget and view are shown only for a context other than NONE; the view's color is
			// set in either case, so the prefab must carry CardViewColorSelection.
			widget.gameObject.SetActive(selCtxId != SelectionContextId.NONE);
			
			CardViewColorSelection sm = selectView.GetComponent<CardViewColorSelection>();
			sm.SetColor(selCtxId);
			
			selectView.gameObject.SetActive(selCtxId != SelectionContextId.NONE);
		}
		else {
			widget.gameObject.SetActive(false);
		}
	}
	
	CardInstance GetCardInstance() {
		CardListItem cli = gameObject.GetComponent<CardListItem>();
		CardListItemData data = cli.data as CardListItemData;
		CardInstance cardInst = data.cardInst;
	
		return cardInst;
	}
	
	public void SetSelectable(bool bValue, SelectionContextId overrideHighlight=SelectionContextId.NONE)
	{
		isSelectionActive = bValue;
		
		if (inputReceiver != null) {
			// Awake sets manualSelectionToggled exactly when it finds inputReceiver, so this
			// assigns true whenever it is reached.
			inputReceiver.enabled = bValue || manualSelectionToggled;
		}
		
		if (bValue) {
			CardListItem cli = gameObject.GetComponent<CardListItem>();
			CardListItemData data = cli.data as CardListItemData;
			CardInstance cardInst = data.cardInst;

			// Hand cards get ENEMY_HAND or HAND by side and ignore overrideHighlight; other cards
			// use the override if one is given, and otherwise the current action.
			if(data.ownerType == EntityListItemData.OwnerType.HAND) {
				bool isBot = cardInst.sideLogic.IsBot();
				SetHighlight(isBot ? SelectionContextId.ENEMY_HAND : SelectionContextId.HAND);
			}
			else if(overrideHighlight != SelectionContextId.NONE) {	// special cases for played card
				SetHighlight(overrideHighlight);
			}
			else {
				CardAction cardAction = CardMachineLogic.Current.IsPlaying() ? CardMachineLogic.Current.CurrentAction : null;
				
				// Assume we have a cardAction by now
				Util.Assert(cardAction != null);
				
				// HEALER and NEUTRAL natures mark the card as a helper target; every other nature
				// gives CURRENT_TARGET.
				ActionNature currentActionNature = (ActionNature)(cardAction == null ? (int)ActionNature.NONE : (int)cardAction.GetNature(cardInst));

				bool isHelper = (cardAction != null && (currentActionNature  == ActionNature.HEALER || currentActionNature  == ActionNature.NEUTRAL));
				SetHighlight(isHelper ? SelectionContextId.HELPER_TARGET : SelectionContextId.CURRENT_TARGET); 
			}
		}
		else { // No selection -> reset visuals
			// Turning selection off plays the idle state from its start and calls RefreshLocked on
			// the card; the highlight itself is left as it is.
			CardListItem cli = gameObject.GetComponent<CardListItem>();
			Animator animator = gameObject.GetComponent<Animator>();
			if(animator != null) {
				animator.Play(CARD_SELECT_IDLE, -1, 0);
			}

			cli.RefreshLocked();
		}
		
		if (!bValue) {
			// A target set through SetTargetType lasts only until selection is turned off.
			target = defaultTarget;
		}
	}
	
	public void SetTargetType(Target target_) {
		target = target_;
	}

	public void OnSelect() {
		// The listener hears every select, whether active or not, but the card machine or the
		// current card changes only while selection is active.
		if (listener != null) {
			listener.Invoke(this);
		}
		
		if (isSelectionActive) {
			Debug.Log("Selected " + this + " type=" + GetType().Name + " target=" + target);
			TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.MANUAL_SELECT);
	
			if (target == Target.CARD_MACHINE_SELECTION) {
				CardMachineLogic.Current.AddSelectionSingle(gameObject.GetComponent<Gfx2DListItem>().data);
			}	
			else if (target == Target.CURRENT_CARD) {
				CardGameLogic.Instance.SideLogic.CurrentCard = (gameObject.GetComponent<Gfx2DListItem>().data as CardListItemData).cardInst;
			}
			else {
				Util.Assert(false);
			}
		}
	}
	
	public T ItemData<T>() where T : Gfx2DListItemData {
		return gameObject.GetComponent<Gfx2DListItem>().data as T;
	}
	
	public string GetID() {
		Gfx2DListItem item = gameObject.GetComponent<Gfx2DListItem>();
		Util.Assert(item != null);

		UIIdentifiable id = item as UIIdentifiable;
		Util.Assert(id != null);
		
		return id.GetID();
	}

	public void OnShowAnimSelection() {
		if(isSelectionActive == false) {
			return;
		}

		Util.Log("OnShowSelection");
		// SELECTED_CONDIDATE replaces the current context, which moves the old context into
		// prevSelectionContext for the hide call.
		SetHighlight(SelectionContextId.SELECTED_CONDIDATE);

		// Second: Set CardContent anim
		Animator animator = gameObject.GetComponent<Animator>();
		if(animator != null) {
			animator.Play(CARD_SELECT_SELECT, -1, 0);
		}
	}

	public void OnHideAnimSelection() {
		if(isSelectionActive == false) {
			return;
		}

		Util.Log("OnHideSelection");
		// For example HELPER_TARGET, then show, then hide returns to HELPER_TARGET, leaving
		// SELECTED_CONDIDATE as the previous context.
		SetHighlight(prevSelectionContext);

		// Second: Set CardContent anim
		Animator animator = gameObject.GetComponent<Animator>();
		if(animator != null) {
			animator.Play(CARD_SELECT_UNSELECT, -1, 0);
		}
	}
	private bool ShouldShowAttackAnim() {
		// The damage animation is skipped only for the card that is the attacker in the side's
		// current attack event.
		return CardGameLogic.Instance.SideLogic.SideAttackEvent == null || CardGameLogic.Instance.SideLogic.SideAttackEvent.attacker != GetCardInstance();
	}

	public void OnTakeDamageAnim() {
		Animator animator = gameObject.GetComponent<Animator>();
		if(animator != null && ShouldShowAttackAnim()) {
			animator.Play(CARD_SELECT_TAKE_DAMAGE, -1, 0);
		}
	}
}
