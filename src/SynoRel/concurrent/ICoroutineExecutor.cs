using System.Collections;
using UnityEngine;

namespace SynoRel.concurrent {

public interface ICoroutineExecutor {
	void executeWithRetry(Function<RetrySupport, IEnumerator> task);
	void execute(IEnumerator task);
	void execute(IEnumerator task, Procedure onComplete);
	void execute(YieldInstruction task, Procedure onComplete);
}

/// <summary>
/// Handed to a retried task: how many attempts came before, and a way to ask for another.
/// </summary>
public interface RetrySupport {
	int retryCount { get; }
	void requestRetry(float after);
}
}
