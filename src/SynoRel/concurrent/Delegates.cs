namespace SynoRel.concurrent {

public delegate void Procedure();
public delegate void Procedure<T>(T arg);
public delegate void Procedure<T1, T2>(T1 arg1, T2 arg2);
public delegate void Procedure<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);

public delegate R Function<R>();
public delegate R Function<T, R>(T arg);

/// <summary>
/// Cancels the scheduled task it was returned for.
/// </summary>
public delegate void TaskCancelAction();
}
