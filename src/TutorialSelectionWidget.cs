/*
 * Shows tutorial hint graphics, such as hand gestures, arrows, highlight boxes and text boxes,
 * over the on-screen objects a tutorial stage points at, and fades them in and out. ShowFor
 * resolves the stage's targets into rectangles, fills the TutorialWidget lists that other code
 * reads, spawns one prefab per target through GetSelectionObject, and wraps the results in
 * SelEntry groups. Each frame, Update advances every SelEntry through its delay, fade-in, show and
 * fade-out states and drops those that reach DESTROYED. The static WasValidInputDone flag is read
 * by gesture entries during that pass and cleared after it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class TutorialSelectionWidget : MonoBehaviour
{
    public TutorialWidget tutorialWidget;
    public Gfx2DRect squareSupport;
    public Gfx2DRect squareDetailedObjectsSupport;
    public GameObject arrowPrefab;
    public GameObject handTap;
    public GameObject handTapFlipped;
    public GameObject handTapLeftPrefab;
    public GameObject handTapRightPrefab;
    public GameObject handTapHoldPrefab;
    public GameObject handDragAndDrop;
    public GameObject handDragAndDropContinous;
    public GameObject endTurnButtonPrefab;
    public GameObject highlightDetailTopRight;
    public GameObject highlightDetailTopLeft;
    public GameObject highlightDetailBottomRight;
    public GameObject highlightDetailBottomLeft;
    public GameObject highlightDetailBoxLeft;
    public GameObject highlightDetailBoxRight;
    public GameObject simpleTextLeftPrefab;
    public GameObject simpleTextRightPrefab;
    public Vector2 arrowWidgetSize; 

    /// <summary>
    /// Live hint groups owned by this widget; an entry stays here until Update sees it in the
    /// DESTROYED state, even after SetState(DESTROYED) has already removed its objects.
    /// </summary>
    List<SelEntry> entries;

    /// <summary>
    /// Static, so one flag is shared by every instance; Update clears it after all entries have
    /// read it, so a set value lasts until the end of the next Update.
    /// </summary>
    static bool wasValidInputDone = false;

    /// <summary>
    /// Is an action done that is valid for the tutorial during the animation (independend from current script )-> referenced by the tutorialentries to skip waiting and skip/destroy hint
    /// </summary>
    public static bool WasValidInputDone { get { return wasValidInputDone; } set { wasValidInputDone = value; } }

    void Awake()
    {
        // Guarded so a list that already exists is kept rather than replaced.
        if(entries == null)
            entries = new List<SelEntry>();
    }

    private void DestroySelEntries()
    {
        // Entering DESTROYED destroys each entry's objects and nulls its list; an entry that is
        // already destroyed skips the destroy step because of the null check in OnEnter.
        entries.ForEach(se => se.SetState(SelEntry.State.DESTROYED));
        entries.Clear();

    }

    /// <summary>
    /// Entries that have not become visible yet are dropped at once, while visible or canceled ones
    /// fade out; entries already in FADEOUT or DESTROYED are left alone.
    /// </summary>
    void FadeoutLast()
    {
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            SelEntry se = entries[i];
            // se is the same object as entries[i], so after this branch sets DESTROYED the next
            // check sees the new state and does not also start a fade-out.
            if (se.state == SelEntry.State.START_DELAY || se.state == SelEntry.State.FADEIN)
            {
                entries[i].SetState(SelEntry.State.DESTROYED);
            }
            if (se.state == SelEntry.State.SHOW || se.state == SelEntry.State.CANCELED)
            {
                entries[i].SetState(SelEntry.State.FADEOUT);
            }
        }
    }

    void OnDestroy()
    {
        DestroySelEntries();
    }

    void OnDisable()
    {
        DestroySelEntries();
    }




    /// <summary>
    /// Maps a selection type to a prefab and returns a new Gfx2DRect instance of it, or null when
    /// no prefab applies. Types with no case of their own, such as HIGHLIGHT and HIGHLIGHT_DETAILS,
    /// fall to the default and use arrowPrefab. The caller owns the instance and must parent or
    /// destroy it.
    /// </summary>
    public Gfx2DRect GetSelectionObject(TutorialBattle.SelectType selectType, TutorialWidget.SelectionTarget selTarget, TutorialBattle.DetailAnchor detAnchor, TutorialBattle.EntryType entryType = TutorialBattle.EntryType.DETAILED)
    {
        GameObject prefab = null;
        switch (selectType)
        {
            case TutorialBattle.SelectType.HAND_TAP_LEFT:
                prefab = handTapLeftPrefab;
                break;

            case TutorialBattle.SelectType.HAND_TAP_RIGHT:
                prefab = handTapRightPrefab;
                break;

            case TutorialBattle.SelectType.HAND_TAP_HOLD:
                prefab = handTapHoldPrefab;
                break;

            case TutorialBattle.SelectType.HAND_DRAG_AND_DROP:
                prefab = handDragAndDrop;
                break;

            case TutorialBattle.SelectType.HAND_DRAG_AND_DROP_CONTINUOUS:
                prefab = handDragAndDropContinous;
                break;

            case TutorialBattle.SelectType.HAND_TAP:
                prefab = handTap;
                break;

            case TutorialBattle.SelectType.NONE:
                prefab = null;
                break;

            case TutorialBattle.SelectType.DETAILED_TARGETS:
                {
                    // The box sits on the side opposite its anchor: a LEFT anchor takes the
                    // right-facing prefab and a RIGHT anchor the left-facing one. Only these two
                    // anchors honour EntryType.SIMPLE. Corner anchors always use a highlight
                    // prefab, and any anchor without a case here, such as NONE, leaves prefab
                    // null.
                    switch (detAnchor)
                    {
                        case TutorialBattle.DetailAnchor.LEFT:
                            prefab = entryType == TutorialBattle.EntryType.SIMPLE ? simpleTextRightPrefab : highlightDetailBoxRight;
                            break;
                        case TutorialBattle.DetailAnchor.RIGHT:
                            prefab = entryType == TutorialBattle.EntryType.SIMPLE ? simpleTextLeftPrefab : highlightDetailBoxLeft;
                            break;
                        case TutorialBattle.DetailAnchor.BOTTOM_LEFT:
                            prefab = highlightDetailBottomLeft;
                            break;

                        case TutorialBattle.DetailAnchor.BOTTOM_RIGHT:
                            prefab = highlightDetailBottomRight;
                            break;

                        case TutorialBattle.DetailAnchor.TOP_LEFT:
                            prefab = highlightDetailTopLeft;
                            break;

                        case TutorialBattle.DetailAnchor.TOP_RIGHT:
                            prefab = highlightDetailTopRight;
                            break;
                    }
                }
                break;

            case TutorialBattle.SelectType.HAND_TAP_FLIPPED:
                prefab = handTapFlipped;
                break;

            default:
                prefab = arrowPrefab;
                break;
        }

        Gfx2DRect go = (prefab == null) ? null : GameObject.Instantiate(prefab).GetComponent<Gfx2DRect>();

        return go;
    }


    /// <summary>
    /// Builds the hints for one stage and fills the TutorialWidget target lists. gos receives the
    /// rectangles the gesture points at, along with the angle and offset used to place it. The
    /// input, destination and misstep lists are filled with their own GetTargets calls, whose
    /// angle, offset and under-mouse outputs are overwritten and then ignored. Gestures and detail
    /// boxes become separate SelEntry groups, so they can have different delays, and only the
    /// gesture group reacts to valid input.
    /// </summary>
    public void ShowFor(TutorialBattle.Stage stage, TutorialBattle.SelectType selectType, List<TutorialBattle.DetailEntry> detailedTargets)
    {
        this.gameObject.SetActive(true);
        GetComponent<Gfx2DRect>().RefreshLayout();
        List<Gfx2DRect> gos = new List<Gfx2DRect>();
        float angle = 0.0f;
        Vector2 offset = Vector2.zero;
        bool isTargetUnderMouse = false;

        //Get Targets
        GetTargets(stage.selectTarget, selectType, gos, ref angle, ref offset, ref isTargetUnderMouse);

        //Standard radian true, we only need these outputs for selTarget
        float standardAngle = 0.0f;
        Vector2 standardOffset = Vector2.zero;
        bool standardUnderMouse = false;

        //GetInputTargets, TargetDest, and Misstep
        GetTargets(stage.inputTarget, selectType, tutorialWidget.targets, ref standardAngle, ref standardOffset, ref standardUnderMouse);
        // targetsDest is emptied even when the stage has no destination, so a destination from an
        // earlier stage cannot reach the drag setup below. targets is not emptied here; Hide
        // clears it.
        tutorialWidget.targetsDest.Clear();
        if (stage.inputTargetDest != TutorialWidget.SelectionTarget.NONE)
        {
            GetTargets(stage.inputTargetDest, selectType, tutorialWidget.targetsDest, ref standardAngle, ref standardOffset, ref standardUnderMouse);
        }

        tutorialWidget.targetsMisstep.Clear();
        if (stage.missteps.Count > 0)
        {
            foreach (TutorialBattle.MisstepEntry me in stage.missteps)
            {
                List<Gfx2DRect> targetMis = new List<Gfx2DRect>();
                // Misstep targets are resolved with SelectType.NONE, and a misstep is listed only
                // when at least one rectangle was found, each paired with its showError text.
                GetTargets(me.target, TutorialBattle.SelectType.NONE, targetMis, ref standardAngle, ref standardOffset, ref standardUnderMouse);
                if (targetMis.Count > 0)
                {
                    tutorialWidget.targetsMisstep.Add(new TutorialWidget.MisstepWidgetEntry(me.showError, targetMis));
                }
            }
        }
                     


        List<ActiveSelectionObject> activeSelectionObjects = new List<ActiveSelectionObject> { };

        for (int t = 0; t < gos.Count; t++)
        {
            Gfx2DRect cur = gos[t];
            // The type and target are the same on every pass, so each target rectangle gets its
            // own instance of the same prefab.
            Gfx2DRect goSelectionGfx = GetSelectionObject(selectType, stage.selectTarget, TutorialBattle.DetailAnchor.NONE, TutorialBattle.EntryType.DETAILED);
            if (goSelectionGfx == null)
                continue;
            Vector2 tempSize = goSelectionGfx.size;
            goSelectionGfx.gameObject.SetActive(true);
            goSelectionGfx.transform.SetParent(squareSupport.transform);
            // The shared squareSupport is moved onto each target in turn, and its position at that
            // moment is recorded below. startPos equals targetPos, so the fade-in of a gesture
            // does not slide it.
            squareSupport.position = cur.position + offset;
            squareSupport.RefreshLayout();
            // Only highlight-style graphics are rotated by the angle from GetTargets; hand
            // gestures keep the orientation of their prefab.
            if (selectType == TutorialBattle.SelectType.NONE || selectType == TutorialBattle.SelectType.HIGHLIGHT || selectType == TutorialBattle.SelectType.HIGHLIGHT_DETAILS) //highlight points south
            {
                goSelectionGfx.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
            }

            activeSelectionObjects.Add(
                new ActiveSelectionObject()
                {
                    activeSelObj = goSelectionGfx.gameObject,
                    startPos = squareSupport.position,
                    targetPos = squareSupport.position
                }
                );
        }

        // A continuous drag gesture is given its real endpoints: the first input target is the
        // source and the first destination target is the drop point. Either is null when its list
        // is empty, and only the first spawned gesture is set up.
        if(selectType == TutorialBattle.SelectType.HAND_DRAG_AND_DROP_CONTINUOUS && activeSelectionObjects.Count > 0)
        {
            TutorialDnDContinous tutorialDnDontinous = activeSelectionObjects[0].activeSelObj.GetComponent<TutorialDnDContinous>();
            Util.Assert(tutorialDnDontinous != null);
            if (tutorialDnDontinous != null)
            {
                Gfx2DRect sourceCardRect = tutorialWidget.targets.Count > 0 && selectType == TutorialBattle.SelectType.HAND_DRAG_AND_DROP_CONTINUOUS ? tutorialWidget.targets[0] : null;
                Gfx2DRect targetCardRect = tutorialWidget.targetsDest.Count > 0 && selectType == TutorialBattle.SelectType.HAND_DRAG_AND_DROP_CONTINUOUS ? tutorialWidget.targetsDest[0] : null;
                tutorialDnDontinous.Setup(sourceCardRect, targetCardRect);
            }
        }

        List<ActiveSelectionObject> activeDetailSelectionObjects = new List<ActiveSelectionObject>();
        if (detailedTargets != null && detailedTargets.Count > 0)
        {
            // Cleared only when detail entries exist, so with none the list keeps whatever it held
            // before.
            tutorialWidget.targetsDetailSelection.Clear();
            int index = 0;
            foreach (TutorialBattle.DetailEntry detailEntry in detailedTargets)
            {
                GetTargets(detailEntry.selectionTarget, selectType, tutorialWidget.targetsDetailSelection, ref standardAngle, ref standardOffset, ref standardUnderMouse);
                Gfx2DRect detailedObjectSelectionGfx = GetSelectionObject(TutorialBattle.SelectType.DETAILED_TARGETS, stage.selectTarget, detailEntry.anchor, detailEntry.entryType);
                Util.Assert(detailedObjectSelectionGfx != null);
                if (detailedObjectSelectionGfx == null)
                    continue;
                TutorialDetailTarget tutorialDetailTarget = detailedObjectSelectionGfx.GetComponent<TutorialDetailTarget>();
                tutorialDetailTarget.Setup(detailEntry);
                Vector2 tempSize = detailedObjectSelectionGfx.size;
                detailedObjectSelectionGfx.gameObject.SetActive(true);
                detailedObjectSelectionGfx.transform.SetParent(squareDetailedObjectsSupport.transform);
                detailedObjectSelectionGfx.transform.rotation = Quaternion.identity;

                // Uses offsetX and offsetY as fractions of the target's size, measured from its
                // pivot. For example, size (200,100), pivot (0.5,0.5) and offsets (1,0.5) give
                // (200*0.5, 100*0) = (100,0), the middle of the right edge.
                Vector2 pivotOffsetCalculated = new Vector2(tutorialWidget.targetsDetailSelection[index].size.x * (detailEntry.offsetX - tutorialWidget.targetsDetailSelection[index].pivot.x), tutorialWidget.targetsDetailSelection[index].size.y * (detailEntry.offsetY - tutorialWidget.targetsDetailSelection[index].pivot.y));
                // index pairs each detail entry with the rectangle at the same position in
                // targetsDetailSelection, so this relies on the GetTargets call above having
                // appended that entry's rectangle at that position.
                Vector2 targetPosition = tutorialWidget.targetsDetailSelection[index].position + pivotOffsetCalculated;
                float fadeInOffset = TutorialManager.Instance.tutorialAsset.tutorialPopupsFadeInOffsetX;
                // The box starts fadeInOffset to the left for a LEFT anchor and to the right
                // otherwise. FADEIN then slides its x from this start to targetPosition.
                detailedObjectSelectionGfx.position = targetPosition + new Vector2(detailEntry.anchor == TutorialBattle.DetailAnchor.LEFT ? -fadeInOffset : fadeInOffset, 0.0f);
                //buffer setSize of Arrows
                if (detailEntry.anchor == TutorialBattle.DetailAnchor.LEFT || detailEntry.anchor == TutorialBattle.DetailAnchor.RIGHT)
                {
                    detailedObjectSelectionGfx.size = this.arrowWidgetSize;
                }
                else //Highlight need the original size, since the layout is needed
                {
                    detailedObjectSelectionGfx.size = squareDetailedObjectsSupport.size;
                }
                detailedObjectSelectionGfx.RefreshLayout();
                activeDetailSelectionObjects.Add(
                    new ActiveSelectionObject()
                    {
                        activeSelObj = detailedObjectSelectionGfx.gameObject,
                        startPos = detailedObjectSelectionGfx.position,
                        targetPos = targetPosition
                    }
                    );
                index++;
            }   
        }

        if (activeSelectionObjects.Count > 0)
        {
            SelEntry selEntry = new SelEntry(stage.delay, activeSelectionObjects, SelEntry.Type.GESTURE);
            entries.Add(selEntry);
            // The constructor leaves the state at NONE; entering START_DELAY here hides the
            // objects and starts the delay clock.
            selEntry.SetState(SelEntry.State.START_DELAY);
        }

        if(activeDetailSelectionObjects.Count > 0)
        {
            SelEntry selDetailEntry = new SelEntry(stage.delayBox, activeDetailSelectionObjects, SelEntry.Type.INFO_BOX);
            entries.Add(selDetailEntry);
            selDetailEntry.SetState(SelEntry.State.START_DELAY);
        }

    

    }

    /// <summary>
    /// Clearing the shared lists right away means TutorialWidget.IsActive reports nothing active
    /// while the graphics are still fading out.
    /// </summary>
    public void Hide()
    {
            FadeoutLast();

            tutorialWidget.targets.Clear();
            tutorialWidget.targetsDest.Clear();
            tutorialWidget.targetsMisstep.Clear();
    }


    private void Update()
    {
        for (int i=0; i < entries.Count; i++)
        {
            SelEntry se = entries[i];
            se.Update();

            if (se.state == SelEntry.State.DESTROYED)
            {
                // Stepping i back after RemoveAt keeps the next entry from being skipped when the
                // list shifts down.
                entries.RemoveAt(i);
                i--;
            }
        }

       wasValidInputDone = false;

    }
    /// <summary>
    /// Pairs a spawned graphic with the positions used by the fade-in slide: x moves from startPos
    /// to targetPos, and y stays at targetPos.y.
    /// </summary>
    class ActiveSelectionObject
    {
        public GameObject activeSelObj;
        public Vector2 startPos;
        public Vector2 targetPos;

    }

    /// <summary>
    /// Drives one group of hint graphics through a timed state machine. START_DELAY hides them
    /// until delay has passed, FADEIN raises alpha from 0 to 1 over delayFade, SHOW holds them, and
    /// FADEOUT lowers alpha and then destroys them. A GESTURE group that sees valid input goes to
    /// CANCELED and then back to START_DELAY, which hides it and restarts its delay.
    /// </summary>
    class SelEntry
    {
        public enum State
        {
            NONE = -1,
            START_DELAY,
            FADEIN,
            SHOW,
            FADEOUT,
            DESTROYED,
            CANCELED,
        }

        public enum Type
        {
            NONE = -1,
            GESTURE,
            INFO_BOX,
        }

        public List<ActiveSelectionObject> activeSelectionObjects;
        public float timeline = 0.0f;

        public float deltaOffsetX = 0.5f; //for tweaking position animation
        public float delay = 0.0f;
        public float delayFade = 0.0f;
        public State state = State.NONE;
        public Type type;
 
        public SelEntry(float delay_, List<ActiveSelectionObject> activeSelectionObjects_, Type type_)
        {
            delay = delay_;
            // Fade-in and fade-out both last half a second, whatever delay was passed.
            delayFade = 0.5f;
            timeline = 0.0f;
            state = State.NONE;
            activeSelectionObjects = activeSelectionObjects_;
            type = type_;
        }

        /// <summary>
        /// Each transition runs OnEnter, which also resets timeline to zero, so every state times
        /// itself from the moment it was entered.
        /// </summary>
        public void SetState(State newState)
        {
            OnExit(state);
            state = newState;
            OnEnter(state);
        }

        public void OnEnter(State newState)
        {
            timeline = 0.0f;
            if (newState == State.DESTROYED)
            {
                if (activeSelectionObjects != null)
                {
                    activeSelectionObjects.ForEach(aso => Util.Destroy(aso.activeSelObj));
                    activeSelectionObjects.Clear();
                }
                // After this the list is null, so any state other than DESTROYED entered later
                // would fail on the null list; only DESTROYED re-entry is guarded.
                activeSelectionObjects = null;
            }
            else if (newState == State.START_DELAY)
            {
                activeSelectionObjects.ForEach(aso => aso.activeSelObj.SetActive(false));
                
            }
            else if (newState == State.FADEIN)
            {
                activeSelectionObjects.ForEach(aso => aso.activeSelObj.SetActive(true));
                activeSelectionObjects.ForEach(aso => Util.SetGfx2DMeshAlphaRec(aso.activeSelObj, 0.0f));
            }
            else if (newState == State.SHOW)
            {
                activeSelectionObjects.ForEach(aso => Util.SetGfx2DMeshAlphaRec(aso.activeSelObj, 1.0f));
            }

            else if (newState == State.CANCELED)
            {
                // A canceled group is shown fully at once; Update then moves it straight to
                // START_DELAY, which hides it again.
                activeSelectionObjects.ForEach(aso => aso.activeSelObj.SetActive(true));
                activeSelectionObjects.ForEach(aso => Util.SetGfx2DMeshAlphaRec(aso.activeSelObj, 1.0f));
            }
        }

        public void OnExit(State oldState)
        {
        }

        public void Update()
        {
            if (state == State.DESTROYED)
                return;

            timeline += Time.deltaTime;
            if (state == State.FADEIN || state == State.SHOW)
            {
                // Only gesture groups react to valid input; info boxes keep running their fade.
                if (type == Type.GESTURE && TutorialSelectionWidget.WasValidInputDone)
                {
                    SetState(State.CANCELED);
                }
            }

            if (state == State.START_DELAY)
            {
                // While valid input keeps arriving, a gesture group keeps re-entering START_DELAY,
                // which resets timeline, so its delay starts over.
                if (type == Type.GESTURE && TutorialSelectionWidget.WasValidInputDone)
                {
                    SetState(State.START_DELAY);
                }
                else
                {
                    // A delay of about zero fades in on the first Update, without waiting for
                    // timeline to pass it.
                    if (delay <= 0.001f || timeline >= delay)
                    {
                        SetState(State.FADEIN);
                    }
                }

            }

            else if (state == State.FADEIN)
            {
                // With delayFade 0.5 and timeline 0.25, alpha is 0.5 and the slide is halfway from
                // startPos.x to targetPos.x. The clamp holds both at 1 once timeline passes
                // delayFade.
                float alpha = Mathf.Max(0.0f, Mathf.Min(1.0f, timeline / delayFade));
                activeSelectionObjects.ForEach(aso => Util.SetGfx2DMeshAlphaRec(aso.activeSelObj, alpha));

                //Sliding Animation
                float factorX = Mathf.Max(0.0f, Mathf.Min(1.0f, timeline / delayFade));
                activeSelectionObjects.ForEach(aso => aso.activeSelObj.GetComponent<Gfx2DRect>().position = new Vector2((aso.startPos * (1.0f - factorX) + aso.targetPos * factorX).x, aso.targetPos.y));
                activeSelectionObjects.ForEach(aso => aso.activeSelObj.GetComponent<Gfx2DRect>().RefreshLayout());

                if (timeline >= delayFade)
                {
                    SetState(State.SHOW);
                }
            }
            else if (state == State.FADEOUT)
            {
                // Mirrors the fade-in: at timeline 0.25 alpha is 1 - 0.5 = 0.5, and at 0.5 or
                // later it is 0 and the group is destroyed.
                float alpha = Mathf.Max(0.0f, Mathf.Min(1.0f, 1.0f - timeline / delayFade));
                activeSelectionObjects.ForEach(aso => Util.SetGfx2DMeshAlphaRec(aso.activeSelObj, alpha));
                if (timeline >= delayFade)
                    SetState(State.DESTROYED);
            }

            else if (state == State.CANCELED)
            {
                // Reached in the same Update that set CANCELED, since the earlier branches do not
                // match it, so the canceled state lasts for less than a frame.
                SetState(State.START_DELAY);
            }
        }
    }
}
