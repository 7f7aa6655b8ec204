using System;
using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;

/// <summary>
/// The game's analytics entry points. Each Send* call becomes an AnalyticsEvent in the
/// AnalyticsManager's collector (OpDate, the client time, is always its first value), which hands
/// it on to the transports (DeltaDNA, file). Adjust events go straight to Adjust. Nothing is sent
/// before the AnalyticsManager exists.
/// </summary>
public static class Statistics
{
    /// <summary>
    /// The game's local database (general settings, decks, phone calls), under persistentDataPath.
    /// </summary>
    public static string databaseFileName { get { return "statistics.db"; } }

    /// <summary>
    /// The member name is the event name the services receive.
    /// </summary>
    public enum EventOpType
    {
        newPlayer,
        gameStarted,
        sessionStarted,
        sessionEnded,
        missionStarted,
        missionCompleted,
        missionStepBeforeRedraw,
        missionStepRedrawCompleted,
        cardDrawn,
        levelUp,
        deckEdit,
        dailyReward,
        serverError,
        iapError,
        // Onboarding steps: built by Onboarding and sent with SendEventToDDNA.
        expozitionStart,
        expozitionEnd
    }

    public enum AdjustEventType
    {
        AppLaunch,
        EULAAccepted,
        Login,
        ShopVisit,
        Purchase,
        TutorialCompleted
    }

    /// <summary>
    /// Revenue of a purchase sent with an Adjust event.
    /// </summary>
    public class AdjustPrice
    {
        public double amount;
        public string currency;
    }

    /// <summary>
    /// The value names of every event that goes through the collector, in the order the Send*
    /// methods pass them.
    /// </summary>
    public static List<AnalyticsEventDeclaration> GetEventDeclarations()
    {
        int all = AnalyticsEvent.UseAll;
        return new List<AnalyticsEventDeclaration>()
        {
            new AnalyticsEventDeclaration(EventOpType.newPlayer, all, "OpDate", "userCountry", "platform"),
            new AnalyticsEventDeclaration(EventOpType.gameStarted, all, "OpDate", "userLevel"),
            new AnalyticsEventDeclaration(EventOpType.sessionStarted, all, "OpDate", "deviceType", "operatingSystemVersion"),
            new AnalyticsEventDeclaration(EventOpType.sessionEnded, all, "OpDate"),
            new AnalyticsEventDeclaration(EventOpType.missionStarted, all, "OpDate", "missionID"),
            new AnalyticsEventDeclaration(EventOpType.missionCompleted, all, "OpDate", "missionID", "result"),
            new AnalyticsEventDeclaration(EventOpType.missionStepBeforeRedraw, all, "OpDate", "missionID", "cards"),
            new AnalyticsEventDeclaration(EventOpType.missionStepRedrawCompleted, all, "OpDate", "missionID", "cards"),
            new AnalyticsEventDeclaration(EventOpType.cardDrawn, all, "OpDate", "cardName", "cardType", "humanPlayer", "fromCardAction", "turn"),
            new AnalyticsEventDeclaration(EventOpType.levelUp, all, "OpDate", "previousLevel", "userLevel"),
            new AnalyticsEventDeclaration(EventOpType.deckEdit, all, "OpDate", "deckID", "deckName", "cardsCount"),
            new AnalyticsEventDeclaration(EventOpType.dailyReward, all, "OpDate", "day", "rewardType", "rewardReferenceID", "rewardCount"),
            new AnalyticsEventDeclaration(EventOpType.serverError, all, "OpDate", "errorCode", "errorMessage", "resource", "requestType"),
            new AnalyticsEventDeclaration(EventOpType.iapError, all, "OpDate", "productID", "error"),
        };
    }

    static void Send(EventOpType eventType, params object[] values)
    {
        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.AddEvent(eventType, values);
        }
    }

    public static void SendNewPlayerEvent()
    {
        Send(EventOpType.newPlayer, CollectInfo.CountryCode, CollectInfo.Platform);
    }

    public static void SendGameStartedEvent()
    {
        Send(EventOpType.gameStarted, MelmeVio.User.User.Instance.Level);
    }

    /// <summary>
    /// DeltaDNA starts a session: on start and when the game comes back from a pause.
    /// </summary>
    public static void SendStartSessionEvent()
    {
        Send(EventOpType.sessionStarted, CollectInfo.DeviceType, CollectInfo.OperatingSystemVersion);
    }

    public static void SendEndSessionEvent()
    {
        Send(EventOpType.sessionEnded);
    }

    public static void SendEventStartBattle(ulong missionUniqueId)
    {
        Send(EventOpType.missionStarted, missionUniqueId.ToString());
    }

    public static void SendEventEndBattle(ulong battlePlayId, LevelManager.ExitGameState endState)
    {
        Send(EventOpType.missionCompleted, battlePlayId.ToString(), endState.ToString());
    }

    /// <summary>
    /// eventType is missionStepBeforeRedraw (the cards offered) or missionStepRedrawCompleted
    /// (the cards replaced).
    /// </summary>
    public static void SendMulliganWindowEvent(EventOpType eventType, ulong battlePlayId, IEnumerable<CardInstance> cards)
    {
        List<string> names = new List<string>();
        foreach (CardInstance card in cards)
        {
            names.Add(card.GetDisplayName());
        }
        Send(eventType, battlePlayId.ToString(), string.Join(",", names.ToArray()));
    }

    /// <summary>
    /// turn is -1 for the cards in hand when the mulligan ends.
    /// </summary>
    public static void SendDrawCardEvent(CardInstance card, bool humanPlayer, bool fromCardAction, int turn)
    {
        Send(EventOpType.cardDrawn, card.GetDisplayName(), card.asset.cardType.ToString(), humanPlayer, fromCardAction, turn);
    }

    public static void SendEventLevelUp(int previousLevel, int currentLevel)
    {
        Send(EventOpType.levelUp, previousLevel, currentLevel);
    }

    public static void OnDeckEdit(Deck deck)
    {
        Send(EventOpType.deckEdit, deck.id, deck.deckName, deck.deckCards.Count);
    }

    public static void SendDailyRewardsEvent(int day, MelmeVio.Data.ServerReward reward)
    {
        Send(EventOpType.dailyReward, day, reward.type.ToString(), reward.referenceId, reward.count);
    }

    public static void SendServerErrorEvent(ErrorHandler.ErrorPayload payload)
    {
        Send(EventOpType.serverError, payload.code, payload.message, payload.resource, payload.requestType);
    }

    public static void SendIapError(string productId, string error)
    {
        Send(EventOpType.iapError, productId, error);
    }

    /// <summary>
    /// For events built whole by the caller (the onboarding steps).
    /// </summary>
    public static void SendEventToDDNA(DeltaDNA.GameEvent gameEvent)
    {
        if (AnalyticsManager.Instance != null)
        {
            DeltaDNA.DDNA.Instance.RecordEvent(gameEvent);
        }
    }

    /// <summary>
    /// The event token is the type's name; a purchase carries its revenue.
    /// </summary>
    public static void SendEventAdjust(AdjustEventType eventType, AdjustPrice price = null)
    {
        AdjustEvent adjustEvent = new AdjustEvent(eventType.ToString());
        if (price != null)
        {
            adjustEvent.setRevenue(price.amount, price.currency);
        }
        Adjust.trackEvent(adjustEvent);
    }
}
