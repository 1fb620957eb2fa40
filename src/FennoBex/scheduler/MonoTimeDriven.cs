/*
 * Keeps lists of callbacks that run on every FixedUpdate and Update, either in plain lists or in
 * one list per MonoTimePriority value, run in ascending index order. The in-use flags let the
 * update methods skip lists that were never created or have emptied. Prioritised registrations
 * return an unregister action, and once every list is empty checkShouldDestroy asks
 * MonoTimeDrivenFactory to drop the shared timer object by this GameObject's name.
 */
namespace FennoBex.scheduler {

using System;
using System.Collections.Generic;
using SynoRel;
using UnityEngine;

/**
 * Timer component driving callbacks on fixed time and frame time
 */
public class MonoTimeDriven : MonoBehaviour {

    private bool fixedTimeInUse = false;
    private bool frameTimeInUse = false;

    private List<Action> fixedTimeActions;
    private List<Action> frameTimeActions;

    /**
     * A few features locked behind priority concept
     */
    private bool priorityInUse = false;

    private bool pFixedTimeInUse = false;
    private bool pFrameTimeInUse = false;

    private List<List<Action>> pFixedTimeActions;
    private List<List<Action>> pFrameTimeActions;

    /**
     * register callback used to setup timer, not use in other case
     */
    public void registerFixedTimeCallback(Action a) {
        // The list is created on first use, and again after checkShouldDestroy has found it empty
        // and cleared the flag.
        if (!fixedTimeInUse) {
            fixedTimeActions = new List<Action>();
        }
        fixedTimeInUse = true;
        fixedTimeActions.Add(a);
    }

    public void registerFrameTimeCallback(Action a) {
        if (!frameTimeInUse) {
            frameTimeActions = new List<Action>();
        }
        frameTimeInUse = true;
        frameTimeActions.Add(a);
    }

    private void ensureInitPriorityList() {
        if (!priorityInUse) {
            // There is one list per enum value, indexed by the value cast to int, so each
            // priority's int value must lie between 0 and the count minus one.
            MonoTimePriority[] priorities = typeof(MonoTimePriority).getValuesAs<MonoTimePriority>();
            pFixedTimeActions = new List<List<Action>>(priorities.Length);
            pFrameTimeActions = new List<List<Action>>(priorities.Length);

            for (int i = 0; i < priorities.Length; i++) {
                pFixedTimeActions.Add(new List<Action>());
                pFrameTimeActions.Add(new List<Action>());
            }

            priorityInUse = true;
        }
    }

    /**
     * Register a callback execute on fixed time under a certain priority
     */
    public Action registerPrioritisedFixedTimeCallback(MonoTimePriority priority, Action a) {
        ensureInitPriorityList();
        pFixedTimeInUse = true;
        int ordinal = (int) priority;
        pFixedTimeActions[ordinal].Add(a);
        // The returned action captures the ordinal and the delegate, so calling it removes that
        // callback and may release the shared timer object.
        return () => {
            pFixedTimeActions[ordinal].Remove(a);
            checkShouldDestroy();
        };
    }

    /**
     * Register a callback execute on frame time under a certain priority
     */
    public Action registerPrioritisedFrameTimeCallback(MonoTimePriority priority, Action a) {
        ensureInitPriorityList();
        pFrameTimeInUse = true;
        int ordinal = (int) priority;
        pFrameTimeActions[ordinal].Add(a);
        return () => {
            pFrameTimeActions[ordinal].Remove(a);
            checkShouldDestroy();
        };
    }

    /// <summary>
    /// Lists run by ascending index, so a priority with a lower int value runs before a higher one
    /// in the same tick.
    /// </summary>
    private void execute(List<List<Action>> actions) {
        for (int i = 0; i < actions.Count; i++) {
            execute(actions[i]);
        }
    }

    /// <summary>
    /// Example: with [a, b, c], if a removes itself at i = 0 the list becomes [b, c] and actions[0]
    /// is b. i drops to -1, and the loop's increment brings it back to 0, so b still runs. Removing
    /// a later entry needs no adjustment.
    /// </summary>
    private void execute(List<Action> actions) {
        for (int i = 0; i < actions.Count; i++) {
            Action action = actions[i];
            action.dispatch();
            // A callback that removed itself or an earlier one shifted the rest back by one.
            if (i < actions.Count && actions[i] != action) i--;
        }
    }

    private bool isNullOrEmpty(List<Action> actions) {
        return actions == null || actions.Count == 0;
    }

    /// <summary>
    /// True for null, or when every inner list is empty.
    /// </summary>
    private bool isNullOrEmpty(List<List<Action>> actions) {
        if (actions != null) {
            for (int i = 0; i < actions.Count; i++) {
                if (actions[i].Count > 0) {
                    return false;
                }
            }
        }

        return true;
    }

    /**
     * After remove registered callback, we don't need this object anymore
     */
    private void checkShouldDestroy() {
        // Flags are recomputed from list contents, so a null or empty list reads as not in use.
        fixedTimeInUse = !isNullOrEmpty(fixedTimeActions);
        frameTimeInUse = !isNullOrEmpty(frameTimeActions);

        pFixedTimeInUse = !isNullOrEmpty(pFixedTimeActions);
        pFrameTimeInUse = !isNullOrEmpty(pFrameTimeActions);

        if (!fixedTimeInUse && !frameTimeInUse && !pFixedTimeInUse && !pFrameTimeInUse) {
            // Instead of destroying object, to avoid game object creation every time
            MonoTimeDrivenFactory.instance.removeSharedMonoTimerObject(gameObject.name);
        }
    }

    void FixedUpdate () {
        if (fixedTimeInUse) {
            execute(fixedTimeActions);
        }

        if (pFixedTimeInUse) {
            execute(pFixedTimeActions);
        }
    }

    void Update () {
        if (frameTimeInUse) {
            execute(frameTimeActions);
        }

        if (pFrameTimeInUse) {
            execute(pFrameTimeActions);
        }
    }

    private void OnDestroy() {
        fixedTimeInUse = false;
        frameTimeInUse = false;
        pFixedTimeInUse = false;
        pFrameTimeInUse = false;

        priorityInUse = false;

        fixedTimeActions = null;
        frameTimeActions = null;

        pFixedTimeActions = null;
        pFrameTimeActions = null;
    }
}

}
