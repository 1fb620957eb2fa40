/*
 * Ties a time-driven object to shared timer components by priority. initTimerObject fetches the
 * shared GameObject named by priorityListId and adds or fetches the timer components on it.
 * registerTimerCallbacks subscribes each enabled phase under priority or latePriority, using the
 * timer and lateTimer that initTimerObject set. dispose runs the collected unregister actions.
 */
namespace FennoBex.scheduler {

using System;
using SynoRel;
using UnityEngine;

/**
 * Low-level priority engine supporter
 */
public abstract class PrioritisedAbstractTimeDriven : AbstractTimeDriven {
    /// <summary>
    /// Each registration's unregister action is combined into this one delegate with +=, so
    /// invoking it removes every callback this object registered.
    /// </summary>
    private Action unregisterCallback;

    virtual protected string priorityListId {
        get { return string.Empty; }
    }

    virtual protected MonoTimePriority priority {
        get { return MonoTimePriority.Normal; }
    }

    virtual protected MonoTimePriority latePriority {
        get { return MonoTimePriority.Normal; }
    }

    override protected bool needTimerObject {
        // With the default empty priorityListId no timer object is fetched, so subclasses must
        // return an id to get one.
        get { return !string.IsNullOrEmpty(priorityListId) && base.needTimerObject; }
    }

    override protected void initTimerObject() {
        if (needTimerObject) {
            timerObject = MonoTimeDrivenFactory.instance.getSharedMonoTimerObject(priorityListId);

            if (needTimer) {
                timer = timerObject.addOrGetComponent<MonoTimeDriven>();
            }

            if (needLateTimer) {
                lateTimer = timerObject.addOrGetComponent<MonoLateTimeDriven>();
            }
        }
    }

    override protected void registerTimerCallbacks() {
        if (enableFixedTime) {
            unregisterCallback += timer.registerPrioritisedFixedTimeCallback(
                priority, () => { fixedTimeExecute(Time.fixedDeltaTime); }
            );
        }

        if (enableFrameTime) {
            unregisterCallback += timer.registerPrioritisedFrameTimeCallback(
                priority, () => { frameExecute(Time.deltaTime); }
            );
        }

        if (enableLateFixedTime) {
            unregisterCallback += lateTimer.registerPrioritisedFixedTimeCallback(
                latePriority, () => { lateFixedTimeExecute(Time.fixedDeltaTime); }
            );
        }

        if (enableLateFrameTime) {
            unregisterCallback += lateTimer.registerPrioritisedFrameTimeCallback(
                latePriority, () => { lateFrameExecute(Time.deltaTime); }
            );
        }
    }

    override protected void dispose() {
        if (unregisterCallback != null) {
            unregisterCallback.dispatch();
        }

        unregisterCallback = null;

        timerObject = null;
        timer = null;
        lateTimer = null;
    }
}

}
