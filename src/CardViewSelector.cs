/*
 * Builds and updates how a card is drawn while it is in use. CardViewSelector.SetCurrentView takes
 * the card's asset, asks CardViewManager for a config based on card type, owner, turned state and
 * table side, and then either reuses a fixed local view or creates a new view prefab inside a
 * holder. It then calls Setup, may add a rarity effect, and finishes with Refresh. After that, the
 * selector passes attribute, entity and refresh events to whichever view is current.
 * CardViewIngame turns attribute changes into text, colours and spawned effect objects, while
 * CardViewTurned shows the class card back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CardViewIngame : CardView
{
	public override void Setup( CardListItem cardListItem_, CardInstance cardInst_, CardAsset cardAsset_, EntityListItemData.OwnerType ownerType_ )
	{
		base.Setup( cardListItem_, cardInst_, cardAsset_, ownerType_ );
		
		if( stunnedEffectPrefab != null )
		{
			if( stunnedEffect != null )
			{
				// The earlier stun effect is destroyed before a new one is created, so repeated
				// Setup calls leave one instance per view.
				Util.Destroy( stunnedEffect );
				stunnedEffect = null;
			}
			stunnedEffect = Object.Instantiate( stunnedEffectPrefab );
			// The effect is bound to the card's STUN_TTL attribute, and both Refresh and
			// OnAttributeChanged later ask it to refresh itself.
			stunnedEffect.GetComponent<ThresholdAttCardFx>().Setup( cardTypeShape, CardTools.GetCardFromListItem( cardListItem ).FindAttribute( AttType.STUN_TTL ) );
			UpdateCameraEffectLayers( cardTypeShape );
		}
		
		if( specialEffectsView != null )
		{
			specialEffectsView.Setup( cardListItem_, cardInst_, cardAsset_ );
		}
	}

	/// <summary>
	/// Refreshes in a fixed order: base view, action cost and highlight, encounter charges,
	/// legendary badge, ally attack and health, stun effect, and finally special effects.
	/// </summary>
	public override void Refresh()
	{
		base.Refresh();

		RefreshNonAttributes();
		
		// charges
		if( cardAsset is CardEncounterAsset )
		{
			CardEncounterAsset encArgs = cardAsset as CardEncounterAsset;
			encounterWidget.gameObject.SetActive( true );
			// Passes consumeCharge as false, so a full refresh only sets the count.
			// Indestructibility comes from the asset here, but from cardInst.IsImmortal() in
			// OnAttributeChanged.
			encounterWidget.Refresh( cardInst.FindAttribute( AttType.CHARGES_ENC ).Value, encArgs.isIndestructible, false );
		}
		
		// The badge is turned off in every other case, so a view reused for another card does not
		// keep a stale badge.
		if( cardAsset is CardAllyAsset && cardAsset.rarity == Rarity.LEGENDARY && legendaryBadge != null )
		{
			legendaryBadge.gameObject.SetActive( true );
		}
		else if( legendaryBadge != null )
		{
			legendaryBadge.gameObject.SetActive( false );
		}
	
		if( cardAsset is CardAllyAsset )
		{
			CardAllyAsset allyCardAsset = cardAsset as CardAllyAsset;
			
			// attack
			AttributeInstance attInst = cardInst.FindAttribute( AttType.ATTACK );
			// The colour comes from the attribute instance and is used as both of the last two
			// SetColors arguments.
			Color colAttackFx = GetColorForEffect( attInst );

			allyFearSupport.gameObject.SetActive( true );
			allyFearCost.SetText( attInst.Value.ToString() );
			allyFearCost.SetColors( Color.black, colAttackFx, colAttackFx );
			
			// health
			AttributeInstance healthInst = cardInst.FindAttribute( AttType.HEALTH );
			Color colHealthFx = GetColorForEffect( healthInst );

			allyMoralSupport.gameObject.SetActive( true );
			allyMoralCost.SetText( healthInst.Value.ToString() );
			allyMoralCost.SetColors( Color.black, colHealthFx, colHealthFx );
		}
		
		if( cardAsset is CardAllyAsset && cardInst != null && stunnedEffect != null )
		{
			stunnedEffect.GetComponent<ThresholdAttCardFx>().Refresh();
		}

		if( specialEffectsView != null )
		{
			specialEffectsView.Refresh(true);
		}
	}

	/// <summary>
	/// Shows only the first action cost. The cost display is hidden when there is no instance or
	/// the cost list is empty. This is shared by Refresh and OnEntityChanged.
	/// </summary>
	private void RefreshNonAttributes()
	{
		// action cost
		if( pacifismSupport != null )
		{
			if( cardInst != null && cardInst.actionCosts.Count > 0 )
			{
				pacifismSupport.gameObject.SetActive( true );
				pacifismCost.SetText( cardInst.actionCosts[ 0 ].attValue.value.ToString() ); // only base costs for now
			}
			else
			{
				pacifismSupport.gameObject.SetActive( false );
			}
		}
		
		RefreshHighlight();
	}
	
	public override void OnEntityChanged()
	{
		base.OnEntityChanged();
	
		RefreshNonAttributes();
	}
	
	/// <summary>
	/// Each branch matches a single attribute type, so one call runs at most one branch, after the
	/// base handling.
	/// </summary>
	public override void OnAttributeChanged( AttributeInstance attrib, int delta, int oldValue, ModificationType modType )
	{
		base.OnAttributeChanged( attrib, delta, oldValue, modType );
	
		// update charges text
		if( attrib.type == AttType.CHARGES_ENC )
		{
			// Passes consumeCharge as true, unlike Refresh, because this path follows an actual
			// change to the charges.
			encounterWidget.Refresh( attrib.Value, cardInst.IsImmortal(), true );
		}
	
		// update attack text
		if( attrib.type == AttType.ATTACK )
		{
			Color colAttackFx = GetColorForEffect( attrib );
			
			allyFearCost.SetText( attrib.Value.ToString() );
			allyFearCost.SetColors( Color.black, colAttackFx, colAttackFx );

			if( allyFearIcon != null )
			{
				// A new overlay object is created on every attack change, parented under
				// cardImage, and given the change delta to display.
				SimpleCardAttributeFX attributeOverlayFx = Object.Instantiate( attribOverlayEffectPrefab ).GetComponent<SimpleCardAttributeFX>();
				attributeOverlayFx.transform.SetParent( cardImage.transform );
				attributeOverlayFx.Setup( cardImage.GetComponent<Gfx2DRect>(), allyFearIcon.GetSprite(), this.cardListItem, delta );
				UpdateCameraEffectLayers( cardImage.GetComponent<Gfx2DRect>() );
			}
		}
	
		// update health text
		if( attrib.type == AttType.HEALTH )
		{
			// For immortal cards, health changes update neither the text nor the effects.
			if( !cardInst.IsImmortal() )
			{
				Color colHealthFx = GetColorForEffect( attrib );
				
				allyMoralCost.SetText( attrib.Value.ToString() );
				allyMoralCost.SetColors( Color.black, colHealthFx, colHealthFx );
				
				// A negative delta selects the damage prefab, while zero or positive selects heal.
				// For example, health going from 5 to 3 gives a delta of -2, which spawns the
				// damage effect and also triggers the take-damage animation below.
				SimpleCardFX attributeFX = Object.Instantiate( delta < 0 ? takeDamageEffectPrefab : healEffectPrefab ).GetComponent<SimpleCardFX>();
				attributeFX.transform.SetParent( cardImage.transform );
				attributeFX.Setup( cardImage.GetComponent<Gfx2DRect>(), this.cardListItem, delta );
				UpdateCameraEffectLayers( cardImage.GetComponent<Gfx2DRect>() );
				
				if( delta < 0 )
				{
					this.cardListItem.GetComponent<UISelectable>().OnTakeDamageAnim();
				}
			}
		}
		
		// update stun
		if( attrib.type == AttType.STUN_TTL )
		{
			if( stunnedEffect != null )
			{
				stunnedEffect.GetComponent<ThresholdAttCardFx>().Refresh();
			}
			
			// A stun change can alter the highlight, so the highlight is re-evaluated here as well
			// as in RefreshNonAttributes.
			RefreshHighlight();
		}
		
		if( attrib.type == AttType.DRAIN || attrib.type == AttType.LETHAL || attrib.type == AttType.ARMOR )
		{
			if( specialEffectsView != null )
			{
				specialEffectsView.Refresh(true);
			}
		}
	}

	/// <summary>
	/// Reapplies the object's own layer to all its children, but only while any camera effect is
	/// active, so spawned effects match the layer of the card part they sit on.
	/// </summary>
	private void UpdateCameraEffectLayers( Gfx2DRect _objToUpdate )
	{
		if( MelmeVio.CameraEffectsManager.Instance.IsAnyEffectActive() )
			Util.UpdateLayerInChildren( _objToUpdate, _objToUpdate.gameObject.layer );
	}
	
	/// <summary>
	/// The stun effect is created without a parent in Setup, so it is not destroyed along with the
	/// view and must be removed here explicitly.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
	
		if( stunnedEffect != null )
		{
			Util.Destroy( stunnedEffect );
			stunnedEffect = null;
		}
	}
	
	/// <summary>
	/// Without an encounter widget the effect source is this object's own rect; otherwise it is the
	/// widget's charge icon rect.
	/// </summary>
	public override Gfx2DRect GetFXSource()
	{
		if( encounterWidget == null )
			return GetComponent<Gfx2DRect>();
		else
		{
			// will return last used charge or base charge icon if no charges were used
			return encounterWidget.GetLastUsedEncounterCharge();
		}
	}

	/// <summary>
	/// Applies only to allies whose rarity is RARE or higher in the Rarity enum order. Any earlier
	/// effect is replaced, and the new one is parented to this view so it is destroyed together
	/// with it.
	/// </summary>
	public void ShowRarityEffect()
	{
		if(	cardAsset is CardAllyAsset 
			&& cardAsset.rarity >= Rarity.RARE
			&& rarityEffectPrefab != null )
		{
			if( rarityEffect != null )
			{
				Util.Destroy( rarityEffect.gameObject );
				rarityEffect = null;
			}

			rarityEffect = Object.Instantiate( rarityEffectPrefab, this.gameObject.transform ).GetComponent<CardViewIngameRarity>();
			rarityEffect.gameObject.SetActive( true );
			rarityEffect.Init( cardAsset.rarity );
		}
	}

	public Gfx2DRect allyFearSupport;
	public Gfx2DMesh_Sprite allyFearIcon;
	public Gfx2DMesh_Text allyFearCost;

	public Gfx2DRect allyMoralSupport;
	public Gfx2DMesh_Sprite allyMoralIcon;
	public Gfx2DMesh_Text allyMoralCost;

	public EncounterChargesWidget encounterWidget;

	public Gfx2DRect pacifismSupport;
	public Gfx2DMesh_Text pacifismCost;

	public Animator encounterCostNotify;	// This is the X that replenishs some charges after a whisper attack

	public GameObject takeDamageEffectPrefab;
	public GameObject healEffectPrefab;
	public GameObject attribOverlayEffectPrefab;
	public GameObject stunnedEffectPrefab;
	/// <summary>
	/// The live stun effect instance, owned by this view and destroyed in Setup and OnDestroy.
	/// </summary>
	public GameObject stunnedEffect;

	public CardIngameSpecialEffectView specialEffectsView;
	
	public Gfx2DRect legendaryBadge;

	// -----------------------------------------------------------------

	public GameObject rarityEffectPrefab;
	private CardViewIngameRarity rarityEffect;
}

public class CardViewIngameRarity : Gfx2DComponent
{
	[System.Serializable]
	public class RarityItem
	{
	    public Rarity rarity;
	    public Gfx2DRect maskImage;
	}

	/// <summary>
	/// Activates only the mask whose rarity matches and turns the others off. If no item matches,
	/// or the list is empty, all masks stay as they were. With duplicate rarities, Find picks the
	/// first entry, so only that entry's mask is shown.
	/// </summary>
	public void Init( Rarity _rarity )
	{
		if( rarityItemsList != null && rarityItemsList.Count > 0 )
		{
			RarityItem ri = rarityItemsList.Find( x => x.rarity == _rarity );
			
			if( ri != null )
			{
				rarityItemsList.ForEach( x => x.maskImage.gameObject.SetActive( ri == x ) );
			}
		}
	}

	public List<RarityItem> rarityItemsList;
}

public class CardViewSelector : MonoBehaviour
{
	/// <summary>
	/// If the item carries CardListItemData, its instance's asset replaces the cardAsset argument.
	/// isLower stays true when there is no item or the card has no side logic.
	/// </summary>
	public void SetCurrentView( CardListItem cardItem, CardAsset cardAsset, EntityListItemData.OwnerType ownerType, bool bTurned )
	{
		CardListItemData cardListItemData = cardItem == null ? null : cardItem.data as CardListItemData;

		if( cardListItemData != null )
		{
			cardAsset = cardListItemData.cardInst.asset;
		}

		bool isLower = true;

		if( cardItem != null )
		{
			CardInstance cardInst = CardTools.GetCardFromListItem( cardItem );

			if( cardInst.sideLogic != null )
				isLower = cardInst.sideLogic.Widget.IsOnLowerTable();
		}

		CardViewConfig config = CardViewManager.Instance.GetCardViewConfig( cardAsset.cardType, ownerType, bTurned, isLower, false );

		// Cleared on every call so that non-character cards do not keep a previous special prefab.
		// For character-owned items it is recomputed with a config request whose last argument is
		// true.
		currentSelectedSpecialPrefab = null; // recompute special effect for char ability card
		
		if( cardListItemData != null && cardListItemData.ownerType == EntityListItemData.OwnerType.CHARACTER )
		{
			CardViewConfig config_abilitySpecialEffect = CardViewManager.Instance.GetCardViewConfig( cardAsset.cardType, ownerType, bTurned, isLower, true );
			currentSelectedSpecialPrefab = config_abilitySpecialEffect.cardSelectionPrefab;
		}

		// When there is no config, currentView becomes null, so the forwarding methods below do
		// nothing until the next successful call.
		if( config == null )
		{
			currentView = null;
			return;
		}

		// A local view assigned in the inspector is reused for every card and never recreated.
		if( localView != null )
		{
			currentView = localView;
			
			currentSelectedPrefab = config.cardSelectionPrefab;
		}
		else
		{
			// destroy old view
			Util.DestroyAllChildren( dynamicViewHolder.gameObject );
		
			// add new prefab
			Util.Assert( config != null );
			Util.Assert( config.cardViewPrefab != null );
			// The holder's earlier children are destroyed first, so each call leaves one
			// dynamically created view.
			currentView = Object.Instantiate( config.cardViewPrefab ).GetComponent<CardView>();
			currentSelectedPrefab = config.cardSelectionPrefab;
		}

		if( currentView != null )
		{
			// refresh new view
			currentView.Setup( cardItem, cardListItemData == null ? null : cardListItemData.cardInst, cardAsset, ownerType );
			currentView.gameObject.SetActive( true );

			if( localView == null )
			{
				// The holder copies its parent rect's position and size before the new view is
				// parented under it.
				Gfx2DRect holderRect = dynamicViewHolder.transform.parent.GetComponent<Gfx2DRect>();
				dynamicViewHolder.position = holderRect.position;
				dynamicViewHolder.size = holderRect.size;
				dynamicViewHolder.gameObject.SetActive( true );
				currentView.transform.SetParent( dynamicViewHolder.transform );

				// only update layout for non ingame/collection cardlist items, that should revert to default layout
				if( !EntityListItemData.IsCardOwnerOfTypeCollection( ownerType ) )
				{
					dynamicViewHolder.RefreshLayout();
					currentView.Rect2D.RefreshLayout();
				}
			}

			// The rarity effect is added only for allies in hand shown through a CardViewIngame,
			// and this happens before the final Refresh.
			if( cardAsset.cardType == CardType.ALLY
				&& currentView != null
				&& ownerType == EntityListItemData.OwnerType.CARD_IN_HAND )
			{
				CardViewIngame cardIngame = currentView as CardViewIngame;
				if( cardIngame != null )
				{
					cardIngame.ShowRarityEffect();
				}
			}

			currentView.Refresh();
		}
		else
		{
			Util.Assert( false );
		}
	}
	
	public GameObject GetSelectionPrefab()
	{
		return currentSelectedPrefab;
	}
	
	public GameObject GetSelectionSpecialPrefab()
	{
		return currentSelectedSpecialPrefab;
	}
	
	/// <summary>
	/// Updates only the highlight of the current view, without a full Refresh.
	/// </summary>
	public void RefreshLocked()
	{
		if( currentView != null )
		{
			currentView.RefreshHighlight();
		}
	}

	// -----------------------------------------------------------------

	public void OnAttributeChanged( AttributeInstance attrib, int delta, int oldValue, ModificationType modType )
	{
		if( currentView != null )
		{
			currentView.OnAttributeChanged( attrib, delta, oldValue, modType );
		}
	}
	
	public void OnEntityChanged()
	{
		if( currentView != null )
		{
			currentView.OnEntityChanged();
		}
	}

	// -----------------------------------------------------------------
	
	public void Refresh()
	{
		if( currentView != null )
		{
			currentView.Refresh();
		}
	}

	// -----------------------------------------------------------------

	private void OnDestroy()
	{
		// destroy local instance (the others are destroyed via disposable list)
		if( localView == null && currentView != null )
		{
			Util.Destroy( currentView.gameObject );
			currentView = null;
		}
	}

	/// <summary>
	/// When set, this view is used instead of dynamic instances, and OnDestroy leaves it alone.
	/// </summary>
	public CardView localView;
	public Gfx2DRect dynamicViewHolder;
	public CardView currentView;
	private GameObject currentSelectedPrefab;
	private GameObject currentSelectedSpecialPrefab;
}

[System.Serializable]
public class CardViewTurned : CardView
{
	/// <summary>
	/// For cards with side logic, the back material and sprite come from the class of that side's
	/// first character. Otherwise the back is hidden.
	/// </summary>
	public override void Refresh()
	{
		base.Refresh();
		
		if( cardInst != null && cardInst.sideLogic != null )
		{
			cardDeckBack.gameObject.SetActive( true );

			// character class card back
			cardDeckBack.SetMaterial( CardViewManager.Instance.cardInfoAsset.GetClassCardMaterial(cardInst.sideLogic.characters[0].asset.cardClass ));
			cardDeckBack.SetSprite(CardViewManager.Instance.cardInfoAsset.GetClassCardBack( cardInst.sideLogic.characters[0].asset.cardClass ));
		}
		else
		{
			cardDeckBack.gameObject.SetActive( false );
		}
	}

	// -----------------------------------------------------------------

	public Gfx2DMesh_Sprite cardDeckBack;
}

[System.Serializable]
public class EncounterChargesWidget : MonoBehaviour
{
	/// <summary>
	/// The count text is visible only below INFINITE_CHARGES. For example, 3 charges shows "3",
	/// while 100 or more hides the number. The text is set only when its object is active and
	/// enabled in the hierarchy, so a hidden count keeps its previous text.
	/// </summary>
	public void Refresh( int charges, bool isIndestructible, bool consumeCharge )
	{
		Gfx2DRect consumeChargeSprite = null;

		txtChargesNo.gameObject.SetActive( charges < INFINITE_CHARGES );
		if( txtChargesNo.isActiveAndEnabled )
		    txtChargesNo.SetText( charges.ToString() );
	
		// no more charges on anim feedback when immortal charges
		if( consumeChargeSprite != null )
		{
			SimpleCardFX feedback = Object.Instantiate( consumeChargePrefab ).GetComponent< SimpleCardFX >();
			Util.Assert( feedback != null );

				feedback.gameObject.SetActive( true );
				// Before using this widget for other cases but IBO, we need to change this hierarchy behaviour 
				feedback.transform.SetParent( GetComponent< Gfx2DRect >().gameObject.transform );
				Util.Assert( consumeChargeSprite.GetComponent< Gfx2DRect >() != null );

			Util.Assert( cardView.cardListItem != null );
			feedback.Setup( consumeChargeSprite.GetComponent<Gfx2DRect>(), cardView.cardListItem );
		}
	}
	
	/// <summary>
	/// Returns the charge icon's rect on every call.
	/// </summary>
	public Gfx2DRect GetLastUsedEncounterCharge() {
		
		return iconCharge.Rect2D;
	}

	public Gfx2DMesh_Sprite iconCharge;
	public Gfx2DMesh_Text txtChargesNo;
	public GameObject consumeChargePrefab;
	public CardViewIngame cardView; // whoever uses ibo widget is expected to assign this field
	
	private static float INFINITE_CHARGES = 100.0f;
}
