using System.Collections.Generic;

namespace SynoRel.concurrent {

/// <summary>
/// Handle of a registered handler; unregister removes it.
/// </summary>
public class Registration {
	private Procedure onUnregister;

	public Registration(Procedure onUnregister) {
		this.onUnregister = onUnregister;
	}

	/// <summary>
	/// Only the first call removes the handler.
	/// </summary>
	public void unregister() {
		var fn = onUnregister;
		onUnregister = null;
		fn.dispatch();
	}
}

/// <summary>
/// Keeps registrations so that they can be removed together.
/// </summary>
public class RegistrationGroup {
	private List<Registration> registrations = new List<Registration>();

	public void addRegistration(Registration registration) {
		registrations.Add(registration);
	}

	public void unregister() {
		foreach (var registration in registrations) {
			registration.unregister();
		}
		registrations.Clear();
	}
}

/// <summary>
/// Handler list shared by the events. Handlers run in registration order on a copy, so a handler
/// may unregister itself while the event fires.
/// </summary>
public abstract class EventBase<H> where H : class {
	private List<H> handlers = new List<H>();

	public Registration register(H handler) {
		handlers.Add(handler);
		return new Registration(() => handlers.Remove(handler));
	}

	protected H[] snapshot() {
		return handlers.ToArray();
	}

	public void clear() {
		handlers.Clear();
	}
}

public class Event<T> : EventBase<Procedure<T>> {
	public void fire(T arg) {
		foreach (var h in snapshot()) h(arg);
	}
}

public class Event<T1, T2> : EventBase<Procedure<T1, T2>> {
	public void fire(T1 arg1, T2 arg2) {
		foreach (var h in snapshot()) h(arg1, arg2);
	}
}

public class Event<T1, T2, T3> : EventBase<Procedure<T1, T2, T3>> {
	public void fire(T1 arg1, T2 arg2, T3 arg3) {
		foreach (var h in snapshot()) h(arg1, arg2, arg3);
	}
}

/// <summary>
/// An event its owner fires and clears.
/// </summary>
public class SmartEvent<T> : Event<T> { }
}
