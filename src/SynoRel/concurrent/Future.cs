using System;
using System.Collections.Generic;

namespace SynoRel.concurrent {

/// <summary>
/// The result of work that ends later, with success or failure. A handler added after the
/// result still gets it. The result may be set from another thread.
/// </summary>
public class Future<T> {
	private readonly object lockObj = new object();
	private bool done;
	private T result;
	private Exception error;
	private List<Procedure<T>> successHandlers = new List<Procedure<T>>();
	private List<Procedure<Exception>> failureHandlers = new List<Procedure<Exception>>();

	public bool isDone {
		get { lock (lockObj) { return done; } }
	}

	public void onSuccess(Procedure<T> handler) {
		lock (lockObj) {
			if (!done) {
				successHandlers.Add(handler);
				return;
			}
		}
		if (error == null) handler(result);
	}

	public void onFailure(Procedure<Exception> handler) {
		lock (lockObj) {
			if (!done) {
				failureHandlers.Add(handler);
				return;
			}
		}
		if (error != null) handler(error);
	}

	/// <summary>
	/// Only the first result counts.
	/// </summary>
	internal void complete(T value, Exception e) {
		lock (lockObj) {
			if (done) return;
			done = true;
			result = value;
			error = e;
		}
		if (e == null) {
			foreach (var h in successHandlers) h(value);
		} else {
			foreach (var h in failureHandlers) h(e);
		}
		successHandlers.Clear();
		failureHandlers.Clear();
	}
}

public class Promise<T> {
	public Future<T> future { get; private set; }

	public Promise() : this(new Future<T>()) { }

	protected Promise(Future<T> future) {
		this.future = future;
	}

	public void resolve(T value) {
		future.complete(value, null);
	}

	public void reject(Exception e) {
		future.complete(default(T), e ?? new Exception("rejected"));
	}
}

/// <summary>
/// A future whose progress (0 to 1) can be read while it runs.
/// </summary>
public class FutureWithProgress<T> : Future<T> {
	internal Function<float> progressFn;

	public float progress {
		get {
			if (progressFn != null) return progressFn();
			return isDone ? 1f : 0f;
		}
	}

	/// <summary>
	/// A future of fn applied to this one's result; a failure, or fn throwing, fails it.
	/// </summary>
	public FutureWithProgress<R> map<R>(Function<T, R> fn) {
		var promise = new PromiseWithProgress<R>();
		promise.setProgressFn(() => progress);
		onSuccess(value => {
			R mapped;
			try {
				mapped = fn(value);
			} catch (Exception e) {
				promise.reject(e);
				return;
			}
			promise.resolve(mapped);
		});
		onFailure(promise.reject);
		return promise.futureWithProgress;
	}

	/// <summary>
	/// A future of the future that fn starts from this one's result. Progress follows this one,
	/// then the started one.
	/// </summary>
	public FutureWithProgress<R> flatmap<R>(Function<T, FutureWithProgress<R>> fn) {
		var promise = new PromiseWithProgress<R>();
		FutureWithProgress<R> next = null;
		promise.setProgressFn(() => next != null ? next.progress : progress);
		onSuccess(value => {
			try {
				next = fn(value);
			} catch (Exception e) {
				promise.reject(e);
				return;
			}
			next.onSuccess(promise.resolve);
			next.onFailure(promise.reject);
		});
		onFailure(promise.reject);
		return promise.futureWithProgress;
	}
}

public class PromiseWithProgress<T> : Promise<T> {
	public PromiseWithProgress() : base(new FutureWithProgress<T>()) { }

	public FutureWithProgress<T> futureWithProgress {
		get { return (FutureWithProgress<T>)future; }
	}

	public void setProgressFn(Function<float> progressFn) {
		futureWithProgress.progressFn = progressFn;
	}
}
}
