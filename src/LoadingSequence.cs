/*
 * Runs weighted loading stages one after another and reports the overall percent. Each stage's
 * delegate runs on its own coroutine handler and calls OnProgressTick once per unit of work.
 * Progress combines the weights of the finished stages with the fraction of the current stage.
 * Errors reported through ErrorHandler while the sequence runs are counted for HadErrors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingSequence
{
    public class LoadingStage
    {
        /// <summary>
        /// The delegate receives the tick callback and returns the coroutine that does the stage's
        /// work.
        /// </summary>
        public delegate IEnumerator Start(System.Action _onProg);
        protected Start start;

        public MonoBehaviour coroutineHandler;
        public int totalTicks;
        public int currentTicks;
        public string text;
        public float progressValue;

        public LoadingStage(Start _start, MonoBehaviour _coroutineHandler, int _totalTicks, float _progressValue, string _text)
        {
            start = _start;
            coroutineHandler = _coroutineHandler;
            totalTicks = _totalTicks;
            progressValue = _progressValue;
            text = _text;
        }

        public IEnumerator OnLoad()
        {
            yield return coroutineHandler.StartCoroutine(start(OnProgressTick));
        }
        public void OnProgressTick()
        {
            currentTicks++;
            // Counting continues past the total, so Progress can exceed 1 after this warning.
            if (currentTicks > totalTicks)
            {
                Debug.LogWarning("Current Progress > Total Progress, please check values\n" + currentTicks + "  /  " + totalTicks);
            }
        }
        public float Progress()
        {
            // totalTicks must be above zero for this ratio to be defined.
            return currentTicks / (float)totalTicks;
        }
    }

    List<LoadingStage> m_stageList = new List<LoadingStage>();
    float totalProgress;
    float currentProgress;
    LoadingStage currentStage;

    int errorCount;

    public void AddStage(LoadingStage _stage)
    {
        // progressValue is the stage's weight in the overall bar. Stages must be added before
        // SequenceFunction starts iterating the list.
        totalProgress += _stage.progressValue;
        m_stageList.Add(_stage);
    }

    public IEnumerator SequenceFunction(LoadingScreen loadingScreen)
    {
        // Unsubscribing happens only when every stage has finished, so errors are counted for the
        // whole run.
        ErrorHandler.Subscribe(OnError);

        foreach (var stage in m_stageList)
        {
            currentStage = stage;
            // Shows the percent completed when the stage starts (0..100, as Progress); Progress
            // refines it while the stage runs.
            loadingScreen.SetVisual(currentProgress / totalProgress * 100, stage.text);
            yield return loadingScreen.StartCoroutine(currentStage.OnLoad());
            // The stage's weight is added only after its coroutine completes.
            currentProgress += stage.progressValue;
        }

        ErrorHandler.Unsubscribe(OnError);
        currentStage = null;
    }

    public float Progress()
    {
        if (currentStage != null)
        {
            float currentStageProg = currentStage.Progress();
            // Stages weighted 1 and 3 give a total of 4. Halfway through the second stage the
            // result is (1 + 0.5 × 3) / 4 × 100 = 62.5.
            float ret = ((currentProgress + (currentStageProg * currentStage.progressValue)) / totalProgress) * 100;
            return ret;
        }

        // 100 is returned both before the first stage starts and after the last one ends.
        return 100;
    }

    void OnError(RequestBase _req)
    {
        errorCount++;
    }

    public bool HadErrors()
    {
        return errorCount != 0;
    }
}
