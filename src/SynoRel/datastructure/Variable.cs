/*
 * Holds a value and fires a SmartEvent with the new value on each setValue call, while
 * setValueNoTrigger changes it silently. Handlers added through handle are kept in a
 * RegistrationGroup so that unhandle, clear and dispose can drop them together, whereas
 * explicitHandle hands the Registration to the caller. The numeric subclasses add operators.
 * Combining two variables writes the result into the left operand through setValue, so its
 * handlers fire. Combining with a raw number only returns the plain sum or difference.
 */
using SynoRel.concurrent;

namespace SynoRel.datastructure {

/// <summary>
/// Variable - Observable Variable. Event will be fired when value is changed.
/// i.e. konckback = new Vairable(0); konckback.handle(val => humanModel.knockback(val));
/// </summary>
public class Variable<T> : IVariable<T> {
    /// <summary>
    /// clear empties this event, including handlers added through explicitHandle; dispose sets it
    /// to null, so set or handle calls after dispose throw a null reference.
    /// </summary>
    protected SmartEvent<T> _event { get; set; }

    public T getValue { get; protected set; }

    /// <summary>
    /// Only handle registrations go here; explicitHandle results are not added, so unhandle leaves
    /// them registered.
    /// </summary>
    private RegistrationGroup registrations = new RegistrationGroup();

    public Variable(T value) {
        this.getValue = value;
        this._event = new SmartEvent<T>();
    }

    /// <summary>
    /// The value is stored before firing, so handlers reading getValue see the new value; there is
    /// no equality check, so setting the same value fires again.
    /// </summary>
    public virtual void setValue(T newValue) {
        this.getValue = newValue;
        this._event.fire(getValue);
    }

    /// <summary>
    /// A later setValue fires only its own value, so listeners never see values set here unless
    /// they read getValue.
    /// </summary>
    public void setValueNoTrigger(T newValue) {
        this.getValue = newValue;
    }

    public void handle(Procedure<T> handler) {
        // auto memory management to avoid leak.
        registrations.addRegistration(_event.register(handler));
    }

    public Registration explicitHandle(Procedure<T> handler) {
        return _event.register(handler);
    }

    /// <summary>
    /// The event itself stays, so new handlers can still be added afterwards.
    /// </summary>
    public void unhandle() {
        registrations.unregister();
    }

    public void clear() {
        registrations.unregister();
        _event.clear();
    }

    public void dispose() {
        registrations.unregister();
        registrations = null;

        _event.clear();
        _event = null;
    }
}

public class VariableInt : Variable<int> {

    public VariableInt(int value) : base(value) { }

    /// <summary>
    /// With a = 3 and b = 4, a becomes 7, a's handlers fire with 7 and a itself is returned, so x =
    /// a + b makes x the same object as a.
    /// </summary>
    public static VariableInt operator +(VariableInt a, VariableInt b) {
        a.setValue(a.getValue + b.getValue);
        return a;
    }

    /// <summary>
    /// Returns a plain int, so a is unchanged and no event fires.
    /// </summary>
    public static int operator +(VariableInt a, int b) {
        return a.getValue + b;
    }

    public static VariableInt operator -(VariableInt a, VariableInt b) {
        a.setValue(a.getValue - b.getValue);
        return a;
    }

    public static int operator -(VariableInt a, int b) {
        return a.getValue - b;
    }

    /// <summary>
    /// Reads getValue, so a VariableInt can be passed wherever an int is expected.
    /// </summary>
    public static implicit operator int(VariableInt a) {
        return a.getValue;
    }

}

public class VariableFloat : Variable<float> {

    public VariableFloat(float value) : base(value) { }

    public static VariableFloat operator +(VariableFloat a, VariableFloat b) {
        a.setValue(a.getValue + b.getValue);
        return a;
    }

    public static float operator +(VariableFloat a, float b) {
        return a.getValue + b;
    }

    public static VariableFloat operator -(VariableFloat a, VariableFloat b) {
        a.setValue(a.getValue - b.getValue);
        return a;
    }

    public static float operator -(VariableFloat a, float b) {
        return a.getValue - b;
    }

    public static implicit operator float(VariableFloat a) {
        return a.getValue;
    }
}

public class VariableDouble : Variable<double> {

    public VariableDouble(double value) : base(value) { }

    public static VariableDouble operator +(VariableDouble a, VariableDouble b) {
        a.setValue(a.getValue + b.getValue);
        return a;
    }

    public static double operator +(VariableDouble a, double b) {
        return a.getValue + b;
    }

    public static VariableDouble operator -(VariableDouble a, VariableDouble b) {
        a.setValue(a.getValue - b.getValue);
        return a;
    }

    public static double operator -(VariableDouble a, double b) {
        return a.getValue - b;
    }

    public static implicit operator double(VariableDouble a) {
        return a.getValue;
    }
}

public class VariableLong : Variable<long> {

    public VariableLong(long value) : base(value) { }

    public static VariableLong operator +(VariableLong a, VariableLong b) {
        a.setValue(a.getValue + b.getValue);
        return a;
    }

    public static long operator +(VariableLong a, long b) {
        return a.getValue + b;
    }

    public static VariableLong operator -(VariableLong a, VariableLong b) {
        a.setValue(a.getValue - b.getValue);
        return a;
    }

    /// <summary>
    /// The subtraction produces a long, as does the implicit conversion below.
    /// </summary>
    public static long operator -(VariableLong a, long b) {
        return a.getValue - b;
    }

    public static implicit operator long(VariableLong a) {
        return a.getValue;
    }
}

}
