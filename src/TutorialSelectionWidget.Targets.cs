/*
 * Finds the on-screen rects a tutorial hint should point at for a given selection target.
 * GetTargets switches on the target and hands off to static helpers. These read the player's and
 * enemy's hands, boards, heroes, detail widgets or mulligan row, and append the matching rects to
 * the caller's list. Afterwards GetTargets derives the hint's angle and centring offset from the
 * first rect it added, and checks the pointer against every rect it added. The helpers only
 * append, never clear, so rects already in the list are kept and ignored by the later steps.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rest of TutorialSelectionWidget: finding on the table the rects a tutorial stage points at.
/// </summary>
public partial class TutorialSelectionWidget
{
    /// <summary>
    /// Adds to targets the rects of selTarget. angle turns the hint towards the enemy's half of the
    /// table (180) or the player's (0), offset moves it from a target's position to its centre, and
    /// isTargetUnderMouse tells whether the pointer is on one of the targets.
    /// </summary>
    void GetTargets(TutorialWidget.SelectionTarget selTarget, TutorialBattle.SelectType selectType, List<Gfx2DRect> targets, ref float angle, ref Vector2 offset, ref bool isTargetUnderMouse)
    {
        // Marks where this call's rects begin, since targets may already hold rects from earlier
        // calls; the angle, offset and pointer steps below read only from this index on.
        int firstNew = targets.Count;
        // Player1 is treated as the player and Player2 as the enemy in every case of the switch.
        SideLogic player = CardGameLogic.Instance.Player1;
        SideLogic enemy = CardGameLogic.Instance.Player2;
        CardGameWidget widget = CardGameLogic.Instance.widget;

        switch (selTarget)
        {
            case TutorialWidget.SelectionTarget.END_TURN_BUTTON: targets.Add(widget.endTurnButton); break;

            // Only hand cards that CanPlayCard reports as OK right now are pointed at, not every
            // card in the hand.
            case TutorialWidget.SelectionTarget.PLAYER_HAND_CARD: AddCards(targets, player.hand.ItemList, c => player.CanPlayCard(c) == SideLogic.PlayCardStatus.OK); break;
            case TutorialWidget.SelectionTarget.ENEMY_HAND_CARD: AddCards(targets, enemy.hand.ItemList, c => true); break;
            case TutorialWidget.SelectionTarget.PLAYER_HAND_ACTION_CARD: AddCards(targets, player.hand.ItemList, c => c.asset.cardType == CardType.ACTION); break;
            case TutorialWidget.SelectionTarget.ENEMY_HAND_ACTION_CARD: AddCards(targets, enemy.hand.ItemList, c => c.asset.cardType == CardType.ACTION); break;
            case TutorialWidget.SelectionTarget.PLAYER_HAND_ENCOUNTER_CARD: AddCards(targets, player.hand.ItemList, c => c.asset.cardType == CardType.ENCOUNTER); break;
            case TutorialWidget.SelectionTarget.PLAYER_HAND_ALLY_CARD: AddCards(targets, player.hand.ItemList, c => c.asset.cardType == CardType.ALLY); break;
            // A retreat card here means one whose asset has a WHEN_DESTROYED action point; the
            // board case below uses the same test.
            case TutorialWidget.SelectionTarget.PLAYER_HAND_RETREAT: AddCards(targets, player.hand.ItemList, c => c.asset.HasActionPoint(ActionPoint.WHEN_DESTROYED)); break;
            // The last argument picks the end of the hand's list order: false takes the earliest
            // matching card, true the latest.
            case TutorialWidget.SelectionTarget.PLAYER_HAND_ENCOUNTER_FIRST_DRAWN: AddFirst(targets, player.hand.ItemList, c => c.asset.cardType == CardType.ENCOUNTER, false); break;
            case TutorialWidget.SelectionTarget.PLAYER_HAND_ENCOUNTER_LAST_DRAWN: AddFirst(targets, player.hand.ItemList, c => c.asset.cardType == CardType.ENCOUNTER, true); break;
            case TutorialWidget.SelectionTarget.PLAYER_HAND_ACTION_FIRST_DRAWN: AddFirst(targets, player.hand.ItemList, c => c.asset.cardType == CardType.ACTION, false); break;
            case TutorialWidget.SelectionTarget.PLAYER_CARD_FIRST_CARD: AddFirst(targets, player.hand.ItemList, c => true, false); break;

            case TutorialWidget.SelectionTarget.PLAYER_HERO: AddCards(targets, player.characters.ItemList, c => true); break;
            case TutorialWidget.SelectionTarget.ENEMY_HERO: AddCards(targets, enemy.characters.ItemList, c => true); break;
            case TutorialWidget.SelectionTarget.PLAYER_HERO_STAT_DEX: AddHeroStat(targets, player, AttType.DEXTERITY); break;
            case TutorialWidget.SelectionTarget.PLAYER_HERO_STAT_STR: AddHeroStat(targets, player, AttType.STRENGTH); break;
            case TutorialWidget.SelectionTarget.PLAYER_HERO_STAT_WIS: AddHeroStat(targets, player, AttType.WISDOM); break;
            case TutorialWidget.SelectionTarget.PLAYER_HERO_MORALE: AddHeroStat(targets, player, AttType.HEALTH); break;
            case TutorialWidget.SelectionTarget.PLAYER_ABILITY: AddAbility(targets, player); break;
            case TutorialWidget.SelectionTarget.ENEMY_ABILITY: AddAbility(targets, enemy); break;
            // Takes the rect of whatever card the details widget currently holds.
            case TutorialWidget.SelectionTarget.PLAYER_ABILITY_DETAIL: targets.Add(widget.cardDetails.GetCard.Rect2D); break;

            case TutorialWidget.SelectionTarget.PLAYER_INGAME:
            // Both targets share this case and point at every card on the player's board.
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_NO_RESTRICTION: AddCards(targets, player.ingame.ItemList, c => true); break;
            case TutorialWidget.SelectionTarget.ENEMY_INGAME: AddCards(targets, enemy.ingame.ItemList, c => true); break;
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_ENCOUNTER: AddCards(targets, player.ingameEnc.ItemList, c => true); break;
            case TutorialWidget.SelectionTarget.ENEMY_INGAME_ENCOUNTER: AddCards(targets, enemy.ingameEnc.ItemList, c => true); break;
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_RETREAT: AddCards(targets, player.ingame.ItemList, c => c.asset.HasActionPoint(ActionPoint.WHEN_DESTROYED)); break;
            // Fear is read from the ATTACK attribute and morale from HEALTH; false asks for the
            // lowest value, true for the highest.
            case TutorialWidget.SelectionTarget.ENEMY_INGAME_LOWEST_FEAR: AddExtreme(targets, enemy, AttType.ATTACK, false); break;
            case TutorialWidget.SelectionTarget.ENEMY_INGAME_HIGHEST_FEAR: AddExtreme(targets, enemy, AttType.ATTACK, true); break;
            case TutorialWidget.SelectionTarget.ENEMY_INGAME_LOWEST_MORAL: AddExtreme(targets, enemy, AttType.HEALTH, false); break;
            case TutorialWidget.SelectionTarget.ENEMY_INGAME_HIGHEST_MORAL: AddExtreme(targets, enemy, AttType.HEALTH, true); break;
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_LOWEST_FEAR: AddExtreme(targets, player, AttType.ATTACK, false); break;
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_HIGHEST_FEAR: AddExtreme(targets, player, AttType.ATTACK, true); break;
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_LOWEST_MORAL: AddExtreme(targets, player, AttType.HEALTH, false); break;
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_HIGHEST_MORAL: AddExtreme(targets, player, AttType.HEALTH, true); break;
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_ALLY_ATTACK: AddAllyPart(targets, player, view => view.allyFearSupport); break;
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_ALLY_HEALTH: AddAllyPart(targets, player, view => view.allyMoralSupport); break;
            // A sleeping ally is marked by its stunnedEffect object; without one the lambda gives
            // null, and AddAllyPart then falls back to the whole card's rect.
            case TutorialWidget.SelectionTarget.PLAYER_INGAME_ALLY_SLEEP: AddAllyPart(targets, player, view => view.stunnedEffect == null ? null : view.stunnedEffect.GetComponent<Gfx2DRect>()); break;

            case TutorialWidget.SelectionTarget.PLAYER_MANA: targets.Add(player.Widget.mana); break;
            case TutorialWidget.SelectionTarget.ENEMY_MANA: targets.Add(enemy.Widget.mana); break;
            case TutorialWidget.SelectionTarget.PLAYER_DECK: targets.Add(player.Widget.Deck); break;
            case TutorialWidget.SelectionTarget.ENEMY_DECK: targets.Add(enemy.Widget.Deck); break;

            case TutorialWidget.SelectionTarget.PLAYER_CARD_DETAIL_ENERGY: AddDetailPart(targets, widget.cardDetails, view => view.manaCost); break;
            case TutorialWidget.SelectionTarget.PLAYER_CARD_DETAIL_FEAR: AddDetailPart(targets, widget.cardDetails, view => view.allyFearCost); break;
            case TutorialWidget.SelectionTarget.PLAYER_CARD_DETAIL_MORALE: AddDetailPart(targets, widget.cardDetails, view => view.allyMoralCost); break;
            case TutorialWidget.SelectionTarget.ENEMY_BOT_DETAIL_ALLY_FEAR: AddDetailPart(targets, widget.cardDetailsEnemy, view => view.allyFearCost); break;
            case TutorialWidget.SelectionTarget.ENEMY_BOT_DETAIL_ALLY_MORAL: AddDetailPart(targets, widget.cardDetailsEnemy, view => view.allyMoralCost); break;

            // -1 takes the whole mulligan row, while 0 to 2 pick a single card by position.
            case TutorialWidget.SelectionTarget.MULLIGAN_CARD: AddMulligan(targets, player, -1); break;
            case TutorialWidget.SelectionTarget.MULLIGAN_CARD_1: AddMulligan(targets, player, 0); break;
            case TutorialWidget.SelectionTarget.MULLIGAN_CARD_2: AddMulligan(targets, player, 1); break;
            case TutorialWidget.SelectionTarget.MULLIGAN_CARD_3: AddMulligan(targets, player, 2); break;
            case TutorialWidget.SelectionTarget.MULLIGAN_CONFIRM_BUTTON: targets.Add(player.Widget.mulligan.GetComponent<MulliganWidget>().buttonContinue); break;

            default: break;
        }

        // When nothing was added, angle, offset and isTargetUnderMouse keep the values the caller
        // passed in.
        if (targets.Count <= firstNew)
            return;

        Gfx2DRect first = targets[firstNew];
        // The side is read from the enum name itself. ENEMY_BOT_DETAIL_ALLY_FEAR gives 180
        // degrees, while MULLIGAN_CARD or PLAYER_DECK give 0.
        bool onEnemyHalf = selTarget.ToString().StartsWith("ENEMY_");
        angle = onEnemyHalf ? 180.0f : 0.0f;
        // Moves from the pivot to the centre of the first added rect. For example, size (100, 140)
        // with pivot (0, 1) gives (100 * 0.5, 140 * -0.5) = (50, -70). When several rects are
        // added, only the first one's size and pivot are used.
        offset = new Vector2(first.size.x * (0.5f - first.pivot.x), first.size.y * (0.5f - first.pivot.y));

        // With no input manager, or no active input on channel 0, the loop below does not run and
        // isTargetUnderMouse is left as it was.
        Gfx2DInputManager.InputChannel input = Gfx2DInputManager.Instance == null ? null : Gfx2DInputManager.Instance.GetActiveInput(0);
        for (int i = firstNew; input != null && i < targets.Count; i++)
        {
            // OR-assigning means a true from the caller or from an earlier rect is never reset to
            // false.
            isTargetUnderMouse |= targets[i].GetRect().Contains(input.position);
        }
    }

    /// <summary>
    /// Walks the items in list order, turns each into its CardInstance through the CardListItem
    /// cast, and appends the item's Rect2D when match accepts it. Targets therefore follow the
    /// list's order.
    /// </summary>
    static void AddCards(List<Gfx2DRect> targets, List<Gfx2DListItem> items, System.Predicate<CardInstance> match)
    {
        foreach (Gfx2DListItem item in items)
        {
            if (match(CardTools.GetCardFromListItem(item as CardListItem)))
                targets.Add(item.Rect2D);
        }
    }

    /// <summary>
    /// Lists keep the order cards arrived in, so the first match is the first drawn.
    /// </summary>
    static void AddFirst(List<Gfx2DRect> targets, List<Gfx2DListItem> items, System.Predicate<CardInstance> match, bool last)
    {
        // Matches are gathered in a separate list so that at most one rect reaches targets. With
        // matches at positions 1, 3 and 4, last false adds position 1 and last true adds position
        // 4.
        List<Gfx2DRect> found = new List<Gfx2DRect>();
        AddCards(found, items, match);
        if (found.Count > 0)
            targets.Add(last ? found[found.Count - 1] : found[0]);
    }

    /// <summary>
    /// The ally on the side's board with the lowest or highest value of the attribute; the first
    /// one wins a tie.
    /// </summary>
    static void AddExtreme(List<Gfx2DRect> targets, SideLogic side, AttType attType, bool highest)
    {
        Gfx2DListItem best = null;
        // The starting 0 is never compared against, because best == null forces the first card
        // that has the attribute to be taken.
        float bestValue = 0.0f;
        foreach (Gfx2DListItem item in side.ingame.ItemList)
        {
            AttributeInstance att = CardTools.GetCardFromListItem(item as CardListItem).FindAttribute(attType);
            // Cards without the attribute are skipped; if no card has it, nothing is added.
            if (att == null)
                continue;
            // The comparison is strict, so a later equal value never replaces the current pick.
            // With values 3, 1, 1 and highest false, the second card is chosen.
            if (best == null || (highest ? att.Value > bestValue : att.Value < bestValue))
            {
                best = item;
                bestValue = att.Value;
            }
        }
        if (best != null)
            targets.Add(best.Rect2D);
    }

    static void AddHeroStat(List<Gfx2DRect> targets, SideLogic side, AttType attType)
    {
        foreach (Gfx2DListItem item in side.characters.ItemList)
        {
            // Each hero item is cast to CharacterListItem, and every hero with a rect for this
            // stat adds one; heroes without it are skipped.
            Gfx2DRect statRect = (item as CharacterListItem).GetStatRect(attType);
            if (statRect != null)
                targets.Add(statRect);
        }
    }

    static void AddAbility(List<Gfx2DRect> targets, SideLogic side)
    {
        foreach (Gfx2DListItem item in side.characters.ItemList)
        {
            // Every hero with a CardAbility adds its rect; heroes with none are skipped.
            CardAbility cardAbility = (item as CharacterListItem).cardAbility;
            if (cardAbility != null)
                targets.Add(cardAbility.Rect2D);
        }
    }

    /// <summary>
    /// A part of the view of the first ally on the side's board.
    /// </summary>
    static void AddAllyPart(List<Gfx2DRect> targets, SideLogic side, System.Func<CardViewIngame, Gfx2DRect> part)
    {
        foreach (Gfx2DListItem item in side.ingame.ItemList)
        {
            // Only allies count: an item whose current view is not a CardViewIngame, or whose
            // asset is not a CardAllyAsset, is passed over.
            CardViewIngame view = item.GetComponent<CardViewSelector>().currentView as CardViewIngame;
            if (view == null || !(view.cardAsset is CardAllyAsset))
                continue;
            Gfx2DRect rect = part(view);
            // Falls back to the whole card's rect when the requested part is missing, then
            // returns, so at most one rect is added for the first ally found.
            targets.Add(rect != null ? rect : item.Rect2D);
            return;
        }
    }

    static void AddDetailPart(List<Gfx2DRect> targets, CardDetailsWidget details, System.Func<CardViewDetail, Gfx2DMesh_Text> part)
    {
        // If the detail card's current view is not a CardViewDetail, or the chosen text part is
        // null, nothing is added.
        CardViewDetail view = details.GetCard.cardViewSelector.currentView as CardViewDetail;
        Gfx2DMesh_Text text = view == null ? null : part(view);
        if (text != null)
            targets.Add(text.GetComponent<Gfx2DRect>());
    }

    /// <summary>
    /// A negative index takes every card of the mulligan row.
    /// </summary>
    static void AddMulligan(List<Gfx2DRect> targets, SideLogic side, int index)
    {
        // A null row adds nothing.
        List<MulliganCardItem> row = side.Widget.mulligan.GetComponent<MulliganWidget>().mulliganCardItemsList;
        for (int i = 0; row != null && i < row.Count; i++)
        {
            // An index at or past the row's end matches no slot and adds nothing, and null slots
            // are skipped. Index 1 with three cards adds only row[1].
            if ((index < 0 || index == i) && row[i] != null)
                targets.Add(row[i].mulliganCard.Rect2D);
        }
    }
}
