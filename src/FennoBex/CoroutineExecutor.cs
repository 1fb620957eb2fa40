/*
 * Runs coroutines on one lazily created, scene-persistent component, adding completion callbacks
 * and retry loops on top of StartCoroutine. A retry loop drives the task's enumerator to its end,
 * then checks whether the task asked for a retry through the shared RetrySupportImpl. If it did,
 * the loop waits, bumps the attempt count and starts a fresh coroutine with the same support
 * object.
 */
using System.Collections;
using SynoRel;
using SynoRel.concurrent;
using UnityEngine;

namespace FennoBex {
    public class CoroutineExecutor : MonoBehaviour, ICoroutineExecutor {

        static CoroutineExecutor _instance;

        private void Awake()
        {
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Created on first access; the new component's Awake keeps its GameObject alive across
        /// scene loads.
        /// </summary>
        public static CoroutineExecutor instance {
            get {
                if (_instance == null) {
                    _instance = new GameObject("CoroutineExecutor").AddComponent<CoroutineExecutor>();
                }
            
                return _instance;
            }
        }

        /**
         * Execute a task multiple time until get satisfied
         * The retry attempt starts only after the previous task execution has completed
         */
        public void executeWithRetry(Function<RetrySupport, IEnumerator> task) {
            this.executeWithRetry(task, new RetrySupportImpl());
        }

        private void executeWithRetry(Function<RetrySupport, IEnumerator> task, RetrySupportImpl sup) {
            StartCoroutine(retrySupported(task, sup));
        }

        /// <summary>
        /// Forwarding each yielded value lets Unity wait on whatever the task yields. Example: a
        /// task that calls requestRetry(2f) on its first two runs sees retryCount 0, 1 and 2, with
        /// a two-second wait before each rerun.
        /// </summary>
        private IEnumerator retrySupported(Function<RetrySupport, IEnumerator> task, RetrySupportImpl sup) {
            IEnumerator etor = task(sup);

            while (etor.MoveNext()) {
                yield return etor.Current;
            }

            if (sup.needRetry) {
                yield return new WaitForSeconds(sup.retryWaitInterval);
                // Clears the request, so an attempt that does not call requestRetry again ends the
                // chain.
                sup.newAttempt();
                this.executeWithRetry(task, sup);
            }
        }

        private class RetrySupportImpl : RetrySupport {
            public bool needRetry { get; private set; }
            public float retryWaitInterval { get; private set; }

            public int retryCount { get; private set; }

            public void requestRetry(float after) {
                needRetry = true;
                retryWaitInterval = after;
            }

            public void newAttempt() {
                retryCount++;
                needRetry = false;
                retryWaitInterval = 0;
            }
        }

        public void execute(IEnumerator task) {
            StartCoroutine(task);
        }

        public void execute(IEnumerator task, Procedure onComplete) {
            StartCoroutine(executeWithCallback(task, onComplete));
        }

        public void execute(YieldInstruction task, Procedure onComplete) {
            StartCoroutine(executeWithCallback(toIEnumerator(task), onComplete));
        }

        private IEnumerator toIEnumerator(YieldInstruction task) {
            yield return task;
        }
        
        /// <summary>
        /// onComplete runs only after the task enumerates to its end; an exception from MoveNext
        /// ends the coroutine before it is reached.
        /// </summary>
        private IEnumerator executeWithCallback(IEnumerator task, Procedure onComplete) {
            while (task.MoveNext()) {
                yield return task.Current;
            }
            onComplete();
        }
    }
}
