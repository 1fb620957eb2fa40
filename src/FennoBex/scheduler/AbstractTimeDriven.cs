namespace FennoBex.scheduler {

using System;
using UnityEngine;

/**
 * Base of the objects driven by a timer component: a subclass turns on the enable* flags it
 * needs and overrides the matching execute methods.
 */
public abstract class AbstractTimeDriven : IDisposable {
    protected GameObject timerObject;
    protected MonoTimeDriven timer;
    protected MonoLateTimeDriven lateTimer;

    protected AbstractTimeDriven() {
        initTimerObject();
        if (needTimerObject) {
            registerTimerCallbacks();
        }
    }

    virtual protected bool enableFixedTime {
        get { return false; }
    }

    virtual protected bool enableFrameTime {
        get { return false; }
    }

    virtual protected bool enableLateFixedTime {
        get { return false; }
    }

    virtual protected bool enableLateFrameTime {
        get { return false; }
    }

    virtual protected bool needTimer {
        get { return enableFixedTime || enableFrameTime; }
    }

    virtual protected bool needLateTimer {
        get { return enableLateFixedTime || enableLateFrameTime; }
    }

    virtual protected bool needTimerObject {
        get { return needTimer || needLateTimer; }
    }

    /// <summary>
    /// Its own timer object, kept across scene loads so the timing outlives the scene.
    /// </summary>
    virtual protected void initTimerObject() {
        if (needTimerObject) {
            timerObject = new GameObject(GetType().Name + " Timer");
            UnityEngine.Object.DontDestroyOnLoad(timerObject);

            if (needTimer) {
                timer = timerObject.AddComponent<MonoTimeDriven>();
            }

            if (needLateTimer) {
                lateTimer = timerObject.AddComponent<MonoLateTimeDriven>();
            }
        }
    }

    virtual protected void registerTimerCallbacks() {
        if (enableFixedTime) {
            timer.registerFixedTimeCallback(() => fixedTimeExecute(Time.fixedDeltaTime));
        }

        if (enableFrameTime) {
            timer.registerFrameTimeCallback(() => frameExecute(Time.deltaTime));
        }

        if (enableLateFixedTime) {
            lateTimer.registerFixedTimeCallback(() => lateFixedTimeExecute(Time.fixedDeltaTime));
        }

        if (enableLateFrameTime) {
            lateTimer.registerFrameTimeCallback(() => lateFrameExecute(Time.deltaTime));
        }
    }

    virtual protected void fixedTimeExecute(float deltaTime) { }

    virtual protected void frameExecute(float deltaTime) { }

    virtual protected void lateFixedTimeExecute(float deltaTime) { }

    virtual protected void lateFrameExecute(float deltaTime) { }

    /// <summary>
    /// Destroying the timer object drops every callback registered on it.
    /// </summary>
    virtual protected void dispose() {
        if (timerObject != null) {
            UnityEngine.Object.Destroy(timerObject);
        }

        timerObject = null;
        timer = null;
        lateTimer = null;
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// From a finalizer (disposing false) no other object is touched.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
        if (disposing) {
            dispose();
        }
    }
}

}
