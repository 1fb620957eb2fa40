namespace FennoBex.scheduler {
	using System;
	using SynoRel;
	using SynoRel.concurrent;
	using SynoRel.pooling;
	using SynoRel.scheduler;

	/// <summary>
	/// Three min-heaps, keyed by due fixed time, due frame time and due frame number.
	/// </summary>
	public class Scheduler : AbstractTimeDriven, IScheduler {
		// One can optimize how task is possessed by comparing this two heap on runtime
		// - if fixed time quantum is way larger than frame interval
		// - then fixed time queue actually need less computation

		// Task is only predicted to be ran always on fixed time interval
		// Expected run only, timer may running late
		private Heap<ScheduleTaskData> fixedTimeTask;

		private Heap<ScheduleTaskData> frameTimeTask;
		private Heap<ScheduleFrameNumberTask> frameNumberTask;

		// A simple pool mechanism to alleviate allocation load on data
		// Card puncher is okay because we only need push and pop
		private CtorObjectPool<ScheduleTaskData> scheduleTaskDataPool;

		private CtorObjectPool<ScheduleFrameNumberTask> scheduleFrameNumberTaskPool;

		// Global time progress
		private float fixedTime;

		private float frameTime;
		/// <summary>
		/// While paused, received time is dropped rather than stored. For example, a task due at
		/// fixedTime 5 that is paused at 3 for 2 seconds runs about 2 seconds later in real time.
		/// </summary>
		private bool paused;

		// Init object Pool size
		private const int INIT_POOL_SIZE = (1 << 4);

		// frameNumberTask only
		private int frame;

		private bool disposed;

		public Scheduler() {
			fixedTimeTask = new Heap<ScheduleTaskData>();
			frameTimeTask = new Heap<ScheduleTaskData>();
			frameNumberTask = new Heap<ScheduleFrameNumberTask>();

			scheduleTaskDataPool = new CtorObjectPool<ScheduleTaskData>(INIT_POOL_SIZE);
			scheduleFrameNumberTaskPool = new CtorObjectPool<ScheduleFrameNumberTask>(INIT_POOL_SIZE);

			fixedTime = 0;
			frameTime = 0;
			frame = 0;
		}

		protected override bool enableFixedTime {
			get {
				return true;
			}
		}

		protected override bool enableFrameTime {
			get {
				return true;
			}
		}

		public void pause() {
			// Simplest suspend - drop of time received
			// Pause should be checked at every batch
			paused = true;
		}

		public void resume() {
			paused = false;
		}

		protected override void fixedTimeExecute(float deltaTime) {
			fixTimeTick(deltaTime);
		}

		private void fixTimeTick(float deltaTime) {
			if (!paused) {
				ScheduleTaskData task;

				// fixedTime represents total fixed time received, it gets initialised at 0f
				fixedTime += deltaTime;

				// Every task whose time is not after fixedTime runs in this tick. A task pushed
				// during dispatch with such a time also runs in this same loop.
				while (fixedTimeTask.size > 0) {
					task = fixedTimeTask.top();

					// A null top is not treated as blocking. It is popped and dropped.
					if (task != null && task.time > fixedTime) {
						break;
					}

					task = fixedTimeTask.pop();

					if (task != null) {
						task.dispatch();
						// Cancelled entries are still popped and pooled here. dispatch just skips
						// their callback.
						scheduleTaskDataPool.push(task);
					}
				}
			}
		}

		protected override void frameExecute(float deltaTime) {
			frameTimeTick(deltaTime);
		}

		private void frameTimeTick(float deltaTime) {
			if (!paused) {
				ScheduleTaskData dataTask;
				ScheduleFrameNumberTask frameTask;

				// Frame counter and total frame time advance before task execution check
				frame++;
				frameTime += deltaTime;

				while (frameTimeTask.size > 0) {
					dataTask = frameTimeTask.top();

					if (dataTask.time > frameTime) {
						break;
					}

					dataTask = frameTimeTask.pop();
					dataTask.dispatch();
					scheduleTaskDataPool.push(dataTask);
				}

				while (frameNumberTask.size > 0) {
					frameTask = frameNumberTask.top();

					if (frameTask.frame > frame) {
						break;
					}

					frameTask = frameNumberTask.pop();
					frameTask.dispatch();
					scheduleFrameNumberTaskPool.push(frameTask);
				}
			}
		}

		/**
		 * Schedule a task for run on fixed time. Actual run may be late depend on your game load
		 * Use this for something require precise timing
		 * It can be one time run or repeat, depend on your logic
		 *
		 * Return a TaskCancelAction if you want to cancel this task mid way
		 */
		public TaskCancelAction addFixTimeSchedule(float timeLength, Procedure callback) {
			// The due time is relative to the time this scheduler has accumulated, not to Unity's
			// clock. For example, fixedTime 3.0 plus 0.5 gives 3.5.
			return addNewTimeScheduleTo(fixedTimeTask, fixedTime + timeLength, callback);
		}

		public TaskCancelAction addFixTimeSchedule<A>(float timeLength, Procedure<A> callback, A parameter)
		{
			return addFixTimeSchedule(timeLength, () => callback.Invoke(parameter));
		}

		/**
		 * This method is agnostic compare to Unity's UnityEngine.MonoBehaviour Update() timing
		 * For clear semantic, you should call these method inside your code that is bundle in MonoBehaviour.Update or MonoBehaviour.FixedUpdate
		 */
		public TaskCancelAction addFrameTimeSchedule(float timeLength, Procedure callback) {
			return addNewTimeScheduleTo(frameTimeTask, frameTime + timeLength, callback);
		}

		public TaskCancelAction addFrameTimeSchedule<A>(float timeLength, Procedure<A> callback, A parameter)
		{
			return addFrameTimeSchedule(timeLength, () => callback.Invoke(parameter));
		}

		public TaskCancelAction addRepeatedFixTimeSchedule(float delay, float interval, Procedure callback) {
			RepeatingTask task = null;

			Procedure repeatingTaskHandler = () => {
				// Exceptions are caught so the next repeat is still scheduled.
				try {
					callback();
				} catch (Exception e) {
					LogUtil.logException(e);
				}

				// The next run is measured from the tick that ran this one. A late tick therefore
				// pushes all later repeats later.
				addNewTimeScheduleTo(fixedTimeTask, fixedTime + interval, task.invoke);
			};

			task = new RepeatingTask(repeatingTaskHandler);
			addNewTimeScheduleTo(fixedTimeTask, fixedTime + delay, task.invoke);

			// Cancel goes to the RepeatingTask rather than to a heap entry, because every repeat
			// uses a new pooled entry. Once cancelled, invoke skips the handler, so no further
			// repeat is scheduled.
			return new TaskCancelAction(task.cancel);
		}

		public TaskCancelAction addRepeatedFrameNumberSchedule(int delay, int interval, Procedure callback) {
			RepeatingTask task = null;

			Procedure repeatingTaskHandler = () => {
				try {
					callback();
				} catch (Exception e) {
					LogUtil.logException(e);
				}

				addFrameNumberSchedule(interval, task.invoke);
			};

			task = new RepeatingTask(repeatingTaskHandler);
			addFrameNumberSchedule(delay, task.invoke);

			return new TaskCancelAction(task.cancel);
		}

		private TaskCancelAction addNewTimeScheduleTo(Heap<ScheduleTaskData> queue, float expectedRunTime, Procedure callback) {
			ScheduleTaskData task = scheduleTaskDataPool.pop();
			// The cancel action captures this use's task number. After the entry is pooled and
			// reused, an old cancel no longer matches and does nothing.
			TaskCancelAction cancel = task.setTask(expectedRunTime, callback);
			queue.push(task);

			return cancel;
		}

		public TaskCancelAction addFrameNumberSchedule(int frame, Procedure callback) {
			// The frame count is relative to the frames this scheduler has counted, not to Unity's
			// frame count.
			int expectedFrame = this.frame + frame;
			ScheduleFrameNumberTask task = scheduleFrameNumberTaskPool.pop();
			TaskCancelAction cancel = task.setTask(expectedFrame, callback);
			frameNumberTask.push(task);

			return cancel;
		}

		public TaskCancelAction addFrameNumberSchedule<A>(int frame, Procedure<A> callback, A parameter)
		{
			return addFrameNumberSchedule(frame, () => callback.Invoke(parameter));
		}

        ~Scheduler() {
            Dispose(false);
        }

        // Implement IDisposable.
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

		public void clearAll() {
			// Cleared tasks are not returned to the pools.
			fixedTimeTask.clear();
			frameTimeTask.clear();
			frameNumberTask.clear();
		}
        
        // Dispose(bool disposing) executes under two scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                if (disposing) {
					// Unity is garbage-collected engine by default
					// Force setting to null trigger code cleanup
                    fixedTimeTask = null;
                    frameTimeTask = null;
					frameNumberTask = null;
                }

                base.Dispose(disposing);
            }
            
            disposed = true;
        }

		private class ScheduleTaskData : IComparable<ScheduleTaskData>, IPoolObject {
			private static int globalTaskNumber;

			public float time { get; private set; }

			private Procedure callback;
			private int taskNumber;
			private bool canceled;

			private static int getTaskNumber {
				// The counter is static, so numbers are unique across all schedulers. The first
				// number is 1, so a cleared entry's 0 never matches an issued cancel.
				get { return globalTaskNumber = globalTaskNumber + 1; }
			}

			public TaskCancelAction setTask(float time, Procedure callback) {
				taskNumber = getTaskNumber;
				int taskNo = taskNumber;
				
				this.time = time;
				this.callback = callback;

				return () => cancel(taskNo);
			}

			/**
			 * Even when the task has been cancelled, object pool will dispatch it anyway
			 * Only user get TaskCancelAction can call cancel method
			 * Also task number is pooled, if the task has reset, potential cancel will not mark it as canceled
			 */
			private void cancel(int id) {
				if (id == taskNumber) {
					canceled = true;
				}
			}

			public void dispatch() {
				if (!canceled && callback != null) {
					callback();
				}
			}

			public int CompareTo(ScheduleTaskData other) {
				if (other == null) {
					// A null entry compares equal to any task.
					return 0;
				}
				
				return time.CompareTo(other.time);
			}

			public void clear() {
				callback = null;
				// Reset so a reused entry does not start out cancelled.
				canceled = false;
				taskNumber = 0;
			}
		}

		private class ScheduleFrameNumberTask : IComparable<ScheduleFrameNumberTask>, IPoolObject {
			private static int globalTaskNumber;

			public int frame { get; private set; }

			private Procedure callback;
			private int taskNumber;
			private bool canceled;

			private static int getTaskNumber {
				get { return globalTaskNumber = globalTaskNumber + 1; }
			}

			public TaskCancelAction setTask(int frame, Procedure callback) {
				taskNumber = getTaskNumber;
				int taskNo = taskNumber;
				
				this.frame = frame;
				this.callback = callback;

				return () => cancel(taskNo);
			}

			private void cancel(int id) {
				if (id == taskNumber) {
					canceled = true;
				}
			}

			public void dispatch() {
				if (!canceled && callback != null) {
					callback();
				}
			}

			public int CompareTo(ScheduleFrameNumberTask other) {
				if (other == null) {
					return 0;
				}
				
				return frame.CompareTo(other.frame);
			}

			public void clear() {
				callback = null;
				canceled = false;
				taskNumber = 0;
			}
		}

		public class RepeatingTask : Cancelable {
			private readonly Procedure callback;
			
			public RepeatingTask(Procedure callback) {
				this.callback = callback;
			}
			
			private bool canceled = false;
			
			public void invoke() {
				if (!canceled) {
					callback.dispatch();
				}
			}

			public void cancel() {
				canceled = true;
			}
		}

		public interface Cancelable {
			void cancel();
		}
	}
}
