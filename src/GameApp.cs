using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.Data;
using MelmeVio.User;

/// <summary>
/// Starts the main scene: the managers' OnInit, then their OnPostInit, in priority order; then
/// the loading sequence on the loading screen (static data, cards and decks, player data and
/// progress); then UICamera ends the loading with the first window.
/// </summary>
public class GameApp : MonoBehaviour
{
    /// Requests sent plus answers received for the static data tables (one tick each).
    private const int StaticDataTicks = 42;

    private bool loadingDone;

    IEnumerator Start()
    {
        // The managers kept from the earlier scenes (analytics, local settings) were started there.
        List<ManagerComponent> managers = new List<ManagerComponent>(FindObjectsOfType<ManagerComponent>());
        managers.RemoveAll(m => m.gameObject.scene != gameObject.scene);
        managers.Sort((a, b) => a.priority.CompareTo(b.priority));
        managers.ForEach(m => m.OnInit());
        managers.ForEach(m => m.OnPostInit());
        // The post-inits run as coroutines (settings, saved phone calls): let them finish.
        yield return null;
        yield return null;

        LoadingScreen loadingScreen = FindObjectOfType<LoadingScreen>();
        LoadingSequence sequence = new LoadingSequence();
        sequence.AddStage(new LoadingSequence.LoadingStage(LoadStaticData, this, StaticDataTicks, 4f, "Loading data..."));
        sequence.AddStage(new LoadingSequence.LoadingStage(LoadPlayerData, this, 1, 1f, "Loading player..."));
        sequence.AddStage(new LoadingSequence.LoadingStage(LoadCardsAndProgress, this, 2, 1f, "Loading cards..."));
        loadingScreen.LoadSequence(sequence);
        yield return new WaitUntil(() => loadingDone);
        // The sequence ends its own coroutine in the frame after its last stage.
        yield return null;

        if (!loadingScreen.CanEnd())
        {
            yield break;
        }
        StartCoroutine(UICamera.Instance.EndLoading(null));
    }

    IEnumerator LoadStaticData(Action onProgress)
    {
        StaticDataManager staticData = StaticDataManager.Instance;
        staticData.Init(RequestManagerPlayer.Instance, onProgress);
        yield return new WaitUntil(() => staticData.IsInited());
    }

    IEnumerator LoadPlayerData(Action onProgress)
    {
        User.Instance.InitData();
        yield return new WaitUntil(() => User.Instance.HasData());
        onProgress();
    }

    /// Cards and decks need the player's inventory; the scenarios need the progress.
    IEnumerator LoadCardsAndProgress(Action onProgress)
    {
        CardManager.Instance.LoadCardsAndCharacters();
        CardMetaManager.Instance.LoadStaticDecks();
        onProgress();
        User.Instance.GetUserProgressFromServer();
        yield return new WaitUntil(() => User.Instance.HasBattleProgressDownload);
        ScenarioManager.Instance.LoadScenarios();
        onProgress();
        loadingDone = true;
    }
}
