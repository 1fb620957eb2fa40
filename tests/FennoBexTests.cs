using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FennoBex;
using FennoBex.loader;
using FennoBex.scheduler;
using SynoRel.concurrent;
using SynoRel.observable;
using SynoRel.scheduler;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class FennoBexTests
    {
        /// <summary>
        /// Empty component type; the hierarchy test searches the tree for it.
        /// </summary>
        public class Marker : MonoBehaviour { }

        /// <summary>
        /// Minimal prioritised subscriber that logs its priority and the delta it was given on each
        /// frame, so the order of calls and the value passed can both be checked.
        /// </summary>
        class Ticker(string id, MonoTimePriority p, List<string> log) : PrioritisedAbstractTimeDriven
        {
            readonly string listId = id;
            readonly MonoTimePriority prio = p;
            readonly List<string> seen = log;
            protected override string priorityListId => listId;
            protected override MonoTimePriority priority => prio;
            protected override bool enableFrameTime => true;
            protected override void frameExecute(float deltaTime) => seen.Add(prio + " " + deltaTime);
            /// <summary>
            /// Exposes the protected timer object so the test can compare it with the one the
            /// factory hands out.
            /// </summary>
            public GameObject shared => timerObject;
        }

        // Awake reads Namespace, so it is set on a template before the clone wakes under parent.
        static AGNamespaceScope PlayerScope(Transform parent)
        {
            var template = new GameObject("player").AddComponent<AGNamespaceScope>();
            template.Namespace = "player";
            // The stub's Instantiate attaches the copied tree under parent before sending Awake,
            // so the clone wakes with the copied Namespace already set and its parent chain in
            // place.
            var clone = Object.Instantiate(template.gameObject, parent).GetComponent<AGNamespaceScope>();
            // Outside a frame the stub destroys the template at once, which leaves only the clone
            // live.
            Object.Destroy(template.gameObject);
            return clone;
        }

        [Fact]
        public void SchedulerRunsFixedTimeFrameTimeAndFrameNumberTasksOnFrames()
        {
            // Both are static and another test may have changed them.
            Time.timeScale = 1f;
            SchedulerFactory.setConstructor(() => new Scheduler());
            var s = (Scheduler)SchedulerFactory.getScheduler();
            var log = new List<string>();
            s.addFixTimeSchedule(0.25f, () => log.Add("fixed"));
            s.addFrameTimeSchedule(0.15f, () => log.Add("frameTime"));
            s.addFrameNumberSchedule(3, () => log.Add("frame3"));
            NextFrame.execute(() => log.Add("next"));
            // A zero delay runs the task during the call and returns null, so "now" is logged
            // before any frame runs.
            var now = s.addFixTimeImmediate(0f, () => log.Add("now"));
            Assert.Null(now);
            now.dispatch(); // null-safe
            // Even a 0.05 delay gives a handle and waits for a frame.
            Assert.NotNull(s.addFixTimeImmediate(0.05f, () => log.Add("soon")));
            Assert.Equal("now", string.Join(" ", log));

            // Frame 1 (0.1 elapsed) runs the 0.05 task and the next-frame action. Frame 2 (0.2)
            // passes 0.15. Frame 3 (0.3) passes 0.25 and reaches frame number 3, and the fixed
            // task is logged first.
            Application.RunFrame(0.1f);
            Assert.Equal("now soon next", string.Join(" ", log));
            Application.RunFrame(0.1f);
            Assert.Equal("now soon next frameTime", string.Join(" ", log));
            Application.RunFrame(0.1f);
            Assert.Equal("now soon next frameTime fixed frame3", string.Join(" ", log));

            // clearAll must drop all three kinds of pending task.
            s.addFixTimeSchedule(0.05f, () => log.Add("cleared"));
            s.addFrameTimeSchedule(0.05f, () => log.Add("cleared"));
            s.addFrameNumberSchedule(1, () => log.Add("cleared"));
            s.clearAll();
            // A disposed scheduler must not run its task either, so after one more frame the log
            // still holds its six entries.
            var disposed = (Scheduler)SchedulerFactory.makeScheduler();
            disposed.addFixTimeSchedule(0.05f, () => log.Add("disposed"));
            disposed.Dispose();
            Application.RunFrame(0.1f);
            Assert.Equal(6, log.Count);
        }

        [Fact]
        public void SchedulerPauseDropsTimeAndCancelStopsOneShotAndRepeatedTasks()
        {
            Time.timeScale = 1f;
            SchedulerFactory.setConstructor(() => new Scheduler());
            var s = (Scheduler)SchedulerFactory.makeScheduler();
            int due = 0, cancelled = 0, fixedRepeats = 0, frameRepeats = 0;
            s.addFixTimeSchedule(0.25f, () => due++);
            // Dispatching the handle at once cancels the task, so cancelled stays 0 in every
            // expect call.
            s.addFixTimeSchedule(0.05f, () => cancelled++).dispatch();
            // The trace below fits a first run after 0.05 and then one every 0.1, and a frame task
            // first after 1 frame and then every 2.
            var stopFixed = s.addRepeatedFixTimeSchedule(0.05f, 0.1f, () => fixedRepeats++);
            var stopFrames = s.addRepeatedFrameNumberSchedule(1, 2, () => frameRepeats++);
            Action<int, int, int> expect = (d, f, n) => Assert.Equal((d, f, n, 0), (due, fixedRepeats, frameRepeats, cancelled));

            Application.RunFrame(0.1f);
            expect(0, 1, 1);
            // Paused frames add neither time nor frame count.
            s.pause();
            for (int i = 0; i < 3; i++) Application.RunFrame(0.1f);
            expect(0, 1, 1);
            s.resume();
            Application.RunFrame(0.1f); // 0.2 of unpaused time: the 0.25 task still waits
            expect(0, 2, 1);
            // Unpaused time reaches 0.3, so the 0.25 task and the repeat due at 0.25 fire, and the
            // third unpaused frame gives the frame task its second run.
            Application.RunFrame(0.1f);
            expect(1, 3, 2);

            // Dispatching the handles of repeating tasks stops them.
            stopFixed.dispatch();
            stopFrames.dispatch();
            for (int i = 0; i < 3; i++) Application.RunFrame(0.1f);
            expect(1, 3, 2);
            s.Dispose();
        }

        [Fact]
        public void MonoTimeDrivenRunsPlainThenPrioritisedCallbacksInPriorityOrder()
        {
            var timer = new GameObject("FennoBexTests timer").AddComponent<MonoTimeDriven>();
            var log = new List<string>();
            timer.registerFrameTimeCallback(() => log.Add("plain"));
            var removeLow = timer.registerPrioritisedFrameTimeCallback(MonoTimePriority.Low, () => log.Add("low"));
            timer.registerPrioritisedFrameTimeCallback(MonoTimePriority.High, () => log.Add("high"));
            timer.registerPrioritisedFrameTimeCallback(MonoTimePriority.Normal, () => log.Add("normal"));
            var removeFixed = timer.registerPrioritisedFixedTimeCallback(MonoTimePriority.Low, () => log.Add("fixed"));
            timer.registerFixedTimeCallback(() => log.Add("plainFixed"));
            Action removeOnce = null;
            // This High callback removes itself while the High callbacks are running, and high2,
            // registered after it, must still run in that frame.
            removeOnce = timer.registerPrioritisedFrameTimeCallback(MonoTimePriority.High, () => removeOnce());
            timer.registerPrioritisedFrameTimeCallback(MonoTimePriority.High, () => log.Add("high2"));

            // Fixed callbacks come before frame callbacks, and plain ones before prioritised ones.
            // Then come High, Normal and Low, with equal priorities in the order they were
            // registered.
            Application.RunFrame();
            Assert.Equal("plainFixed fixed plain high high2 normal low", string.Join(" ", log));

            log.Clear();
            // The removers returned at registration take effect from the next frame.
            removeLow();
            removeFixed();
            Application.RunFrame();
            Assert.Equal("plainFixed plain high high2 normal", string.Join(" ", log));
            Object.Destroy(timer.gameObject);
        }

        [Fact]
        public void PrioritisedTimeDrivenShareTheTimerObjectUntilTheLastCallbackIsRemoved()
        {
            const string id = "FennoBexTests shared timer";
            var log = new List<string>();
            var low = new Ticker(id, MonoTimePriority.Low, log);
            var high = new Ticker(id, MonoTimePriority.High, log);
            // The factory must return the very object both Tickers use for this id.
            var shared = MonoTimeDrivenFactory.instance.getSharedMonoTimerObject(id);
            Assert.Same(shared, low.shared);
            Assert.Same(shared, high.shared);

            Application.RunFrame(0.1f);
            // High runs first although Low was created first, and each gets the 0.1 delta.
            Assert.Equal(new[] { "High 0.1", "Low 0.1" }, log);

            log.Clear();
            low.Dispose();
            Application.RunFrame(0.1f);
            Assert.Equal(new[] { "High 0.1" }, log);
            // Under Unity null rules the object still counts as live while one Ticker uses it.
            Assert.True(shared != null);

            high.Dispose();
            // Disposing the last user destroys it, so it now compares equal to null.
            Assert.True(shared == null);
            log.Clear();
            Application.RunFrame(0.1f);
            Assert.Empty(log);
            // The next request builds a new object, which is then removed again for the tests that
            // follow.
            var fresh = MonoTimeDrivenFactory.instance.getSharedMonoTimerObject(id);
            Assert.NotSame(shared, fresh);
            MonoTimeDrivenFactory.instance.removeSharedMonoTimerObject(id);
        }

        [Fact]
        public void ScopesShowMapAndAdaptorValuesToWatchersAndPrefixNamespaces()
        {
            var root = new GameObject("FennoBexTests ui");
            var scope = root.AddComponent<AGScope>();
            var player = PlayerScope(root.transform);
            var map = new MutableMap<string, object>();
            map.add("hp", 10);
            var seen = new List<object>();
            Action<object> onHp = seen.Add;
            // hp has no value yet, so registering the watcher calls nothing.
            scope.monitorProperty("hp", onHp);
            scope.monitorProperty("mp", seen.Add);
            Assert.Empty(seen);

            // Binding the map reports the current hp, 10, and then each change made through the
            // map: 7 on assignment and 3 when mp is added.
            scope.setProperty(map);
            map["hp"] = 7;
            map.add("mp", 3);
            Assert.Equal(new object[] { 10, 7, 3 }, seen);
            Assert.Equal(3, scope.getProperty("mp"));

            // A callback is stored as an ordinary property and read back with getCallback.
            OnElementCallback click = v => seen.Add("click " + v);
            scope.setProperty("title", "Bex");
            scope.setProperty("onClick", click);
            Assert.Equal("Bex", scope.getProperty("title"));
            scope.getCallback("onClick")(1);
            Assert.Equal("click 1", seen.Last());

            // Removing the same delegate instance stops map changes reaching it, so 1 never
            // appears.
            scope.stopMonitoring("hp", onHp);
            map["hp"] = 1;
            Assert.DoesNotContain(1, seen);
            Action<object> once = null;
            // once unsubscribes itself during notification, and the second lv watcher must still
            // receive 4.
            once = v => scope.stopMonitoring("lv", once);
            scope.monitorProperty("lv", once);
            scope.monitorProperty("lv", v => seen.Add("lv " + v));
            scope.setProperty("lv", 4);
            Assert.Equal("lv 4", seen.Last());
            scope.removeProperty("title");
            Assert.False(scope.contains("title"));

            var score = new List<object>();
            player.setProperty("score", 5);
            // Unlike hp above, score already has a value, so watching it reports 5 at once.
            player.monitorProperty("score", score.Add);
            player.setProperty("score", 6);
            // The parent sees the value under the "player." prefix, while the namespace scope
            // stores and lists it unprefixed.
            Assert.Equal(6, scope.getProperty("player.score"));
            Assert.Equal(6, player.getProperty("score"));
            Assert.Equal(new object[] { 5, 6 }, score);
            Assert.Equal(new[] { "score" }, player.getKeys());

            scope.setProperty("hp", 2);
            var stats = new MutableMap<string, object>();
            stats.add("str", 14);
            stats.add("hp", 9);
            // A map bound through the namespace lands under "player." only, so its hp of 9 must
            // not replace the root hp of 2.
            player.setProperty(stats);
            Assert.Equal(14, scope.getProperty("player.str"));
            Assert.False(scope.contains("str"));
            Assert.Null(scope.getProperty("str"));
            Assert.Equal(2, scope.getProperty("hp"));
            Object.Destroy(root);
        }

        [Fact]
        public void NamespaceScopeQueuesCallsUntilStartFindsAParentScope()
        {
            var root = new GameObject("FennoBexTests panel");
            var player = PlayerScope(root.transform);
            var seen = new List<object>();
            player.setProperty("hp", 5);
            player.monitorProperty("hp", seen.Add);

            // The parent scope is added only after the namespace scope has already taken a value
            // and a watcher.
            var scope = root.AddComponent<AGScope>();
            Assert.False(scope.contains("player.hp"));
            // After one frame the queued calls must have reached the parent, and the watcher must
            // have seen 5 exactly once.
            Application.RunFrame();
            Assert.Equal(5, scope.getProperty("player.hp"));
            Assert.Equal(new object[] { 5 }, seen);
            Object.Destroy(root);

            var orphan = PlayerScope(new GameObject("FennoBexTests no scope").transform);
            orphan.setProperty("hp", 1);
            // The frame runs on a worker with a 5 s limit, so a frame that never ends fails the
            // test instead of hanging it. The hp set on the orphan never becomes readable.
            Assert.True(System.Threading.Tasks.Task.Run(() => Application.RunFrame()).Wait(5000));
            Assert.Null(orphan.getProperty("hp"));
            Object.Destroy(orphan.transform.parent.gameObject);
        }

        [Fact]
        public void ThreadUtilSettlesWorkerResultsOnTheMainThreadAfterAFrame()
        {
            MainThreadExecutor.create();
            int main = Environment.CurrentManagedThreadId, worker = main, resolvedOn = 0;
            ManualResetEventSlim gate = new(), handed = new(), failed = new();
            // The worker blocks on gate so that outer and both handlers are attached before inner
            // completes.
            var inner = ThreadUtil.executeInThreadWithFuture(() => { worker = Environment.CurrentManagedThreadId; gate.Wait(5000); });
            var outer = inner.currentThreadResolve();
            outer.onSuccess(_ => resolvedOn = Environment.CurrentManagedThreadId);
            inner.onSuccess(_ => handed.Set());
            gate.Set();
            // handed shows only that inner succeeded on the worker. outer must stay pending until
            // a frame runs.
            Assert.True(handed.Wait(5000));
            Assert.NotEqual(main, worker);
            Assert.False(outer.isDone);
            // The frame runs on the test thread, so outer settles there and resolvedOn equals
            // main.
            Application.RunFrame();
            Assert.True(outer.isDone);
            Assert.Equal(main, resolvedOn);

            Exception error = null;
            // The worker's exception must reach onFailure with its type and message kept.
            ThreadUtil.executeInThreadWithFuture(() => throw new InvalidOperationException("boom"))
                .onFailure(e => { error = e; failed.Set(); });
            Assert.True(failed.Wait(5000));
            Assert.Equal("boom", Assert.IsType<InvalidOperationException>(error).Message);
        }

        [Fact]
        public void CoroutineExecutorRunsTasksWithCallbackAndRetriesOnRequest()
        {
            var log = new List<string>();
            IEnumerator Steps() { log.Add("step1"); yield return null; log.Add("step2"); }
            IEnumerator Attempt(RetrySupport sup)
            {
                log.Add("attempt " + sup.retryCount);
                yield return null;
                // Only the first attempt asks to retry, after 0.5 s. The second attempt, with
                // retryCount 1, ends the cycle, which gives exactly two attempts.
                if (sup.retryCount == 0) sup.requestRetry(0.5f);
            }

            // No frame is run: the expected log shows each task, the one-second wait included,
            // finishing inside its execute call, in call order.
            CoroutineExecutor.instance.execute(Steps(), () => log.Add("done"));
            CoroutineExecutor.instance.execute(new WaitForSeconds(1f), () => log.Add("waited"));
            CoroutineExecutor.instance.executeWithRetry(Attempt);
            Assert.Equal(new[] { "step1", "step2", "done", "waited", "attempt 0", "attempt 1" }, log);
        }

        [Fact]
        public void LocalResourceLoaderLoadsPrefabsScenesAndPngsWithThe404Fallback()
        {
            var loader = LocalResourceLoader.instance;
            // The stub loads a blank placeholder named after the last part of the path.
            var prefab = loader.loadPrefab("UI/FennoBexShop");
            Assert.Equal("FennoBexShop", prefab.name);
            GameObject loaded = null;
            // The async load must finish during the call and give back the same cached object.
            loader.loadPrefabAsync("UI/FennoBexShop").onSuccess(go => loaded = go);
            Assert.Same(prefab, loaded);

            bool sceneDone = false;
            // The scene load also finishes inside the call and makes the scene the active one.
            loader.loadSceneAsync("FennoBexScene", LoadSceneMode.Single).onSuccess(ok => sceneDone = ok);
            Assert.True(sceneDone);
            Assert.Equal("FennoBexScene", SceneManager.GetActiveScene().name);

            var images = Directory.CreateDirectory(Path.Combine(Application.dataPath, "images")).FullName;
            // The images go under Application.dataPath/images. A missing name must fall back to
            // 404.png, which is told apart by its bytes.
            File.WriteAllBytes(Path.Combine(images, "fennobex.png"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(images, "404.png"), new byte[] { 4, 0, 4 });
            Texture2D found = null, missing = null;
            loader.loadLocalPNG("fennobex.png").onSuccess(t => found = t);
            loader.loadLocalPNG("fennobex-missing.png").onSuccess(t => missing = t);
            // The stub texture keeps the bytes without decoding them, so the raw data equals the
            // file contents.
            Assert.Equal(new byte[] { 1, 2, 3 }, found.GetRawTextureData());
            Assert.Equal(new byte[] { 4, 0, 4 }, missing.GetRawTextureData());
        }

        [Fact]
        public void LocalAssetBundleLoaderOpensUiAndSceneBundlesFromTheDataPath()
        {
            // The bundle files have lowercase names with .ui or .scene extensions, while the
            // loaders are called with mixed-case names.
            var bundles = Directory.CreateDirectory(Path.Combine(Application.dataPath, "AssetBundles")).FullName;
            File.WriteAllBytes(Path.Combine(bundles, "fennobexshop.ui"), new byte[] { 1 });
            File.WriteAllBytes(Path.Combine(bundles, "fennobexdungeon.scene"), new byte[] { 2 });
            GameObject ui = null;
            SceneObj dungeon = null;
            LocalAssetBundleLoader.instance.loadUI("FennoBexShop").onSuccess(go => ui = go);
            LocalAssetBundleLoader.instance.loadDungeon("FennoBexDungeon").onSuccess(s => dungeon = s);
            // The stub names the bundle, and so its placeholder, after the file name without its
            // extension.
            Assert.Equal("fennobexshop", ui.name);

            Exception error = null;
            // Deleting the file first makes sure the failure path is taken even if an earlier run
            // left the file behind.
            File.Delete(Path.Combine(bundles, "fennobexlater.ui"));
            LocalAssetBundleLoader.instance.loadUI("FennoBexLater").onFailure(e => error = e);
            Assert.StartsWith("Cannot load asset bundle", error.Message);
            // Once the file exists the same name loads, so a failed load is not remembered.
            File.WriteAllBytes(Path.Combine(bundles, "fennobexlater.ui"), new byte[] { 3 });
            LocalAssetBundleLoader.instance.loadUI("FennoBexLater").onSuccess(go => ui = go);
            Assert.Equal("fennobexlater", ui.name);

            // The active scene takes the name passed to loadDungeon, not the file name.
            dungeon.start();
            Assert.Equal("FennoBexDungeon", SceneManager.GetActiveScene().name);
            dungeon.unload();
        }

        [Fact]
        public void ApproximateRootsAndMagnitudeStayCloseToTheExactValues()
        {
            Assert.Equal(0f, Approximate.Sqrt(0f));
            Assert.Equal(2f, Approximate.Sqrt(4f));
            foreach (var z in new[] { 2f, 10f, 1000f })
            {
                // As ratios to Math.Sqrt, Sqrt may be off by up to 10% and Sqrt2 by up to 0.5%.
                Assert.InRange(Approximate.Sqrt(z) / Math.Sqrt(z), 0.9, 1.1);
                Assert.InRange(Approximate.Sqrt2(z) / Math.Sqrt(z), 0.995, 1.005);
            }
            // The exact length of (3, 4, 0) is 5, and 4.968 is about 0.64% low. Changing signs and
            // axes must not change the result.
            Assert.Equal(4.968, Approximate.ApproxMagnitude(new Vector3(3, 4, 0)), 3);
            Assert.Equal(4.968, Approximate.ApproxMagnitude(new Vector3(-3, 0, 4)), 3);
        }

        [Fact]
        public void GameObjectExtensionWalksTheHierarchy()
        {
            var root = new GameObject("FennoBexTests root");
            GameObject Child(string name, GameObject parent, string tag = "Untagged")
            {
                var go = new GameObject(name) { tag = tag };
                go.transform.parent = parent.transform;
                return go;
            }
            var a = Child("a", root);
            var a1 = Child("a1", a);
            var b = Child("b", root, "Enemy");
            var b1 = Child("b1", b, "Enemy");
            // The first call adds the component, and later calls return that same one.
            var marker = root.addOrGetComponent<Marker>();
            Assert.Same(marker, root.addOrGetComponent<Marker>());
            var bMarker = b.addOrGetComponent<Marker>();
            b1.addOrGetComponent<Marker>();

            // Descendants come depth first, each child before its own children.
            Assert.Equal(new[] { a, a1, b, b1 }, root.GetAllDescendants());
            // getChildWithTag also reaches the grandchild b1.
            Assert.Equal(new[] { b.transform, b1.transform }, root.transform.getChildWithTag("Enemy"));
            // Only direct children count, so neither b1's Marker nor root's own Marker is
            // returned.
            Assert.Equal(new[] { bMarker }, root.getFirstGenDescendantComponents<Marker>());
            Assert.Same(marker, a1.transform.FindInParents<Marker>());
            // FindInParents climbs all the way to root, but this lookup stops after a1 and a, so
            // it finds nothing.
            Assert.Null(a1.getComponentInSelfOrParent<Marker>());
            Assert.True(a1.transform.isDescendantOf(root.transform));
            Assert.False(root.transform.isDescendantOf(a1.transform));
            // The layer must reach grandchildren too.
            root.setLayerRecursive(5);
            Assert.Equal(5, b1.layer);
            Object.Destroy(root);
        }

        [Fact]
        public void SpriteAtlasHolderRegistersSpritesOnAwakeAndDropsThemWhenTheLastHolderIsDestroyed()
        {
            var coin = new Sprite { name = "fennobex-coin" };
            // The template wakes with an empty list, and coin is added afterwards.
            var template = new GameObject("atlas").AddComponent<SpriteAtlasHolder>();
            template.sprites.Add(coin);
            // The clone wakes with the coin taken over from the template, and the lookup right
            // after shows it registered.
            var holder = Object.Instantiate(template.gameObject).GetComponent<SpriteAtlasHolder>();
            Assert.True(SpriteAtlasHolder.tryGetSprite("fennobex-coin", out var sprite));
            Assert.Same(coin, sprite);

            // The sprite must stay registered while the template holder lives.
            Object.Destroy(holder.gameObject);
            Assert.True(SpriteAtlasHolder.tryGetSprite("fennobex-coin", out sprite));
            Assert.Same(coin, sprite);
            // Destroying the last holder must remove the entry.
            Object.Destroy(template.gameObject);
            Assert.False(SpriteAtlasHolder.tryGetSprite("fennobex-coin", out _));
        }
    }
}
