/*
 * Holds a value type in a serializable reference class, converting implicitly both ways, with
 * ToString and GetHashCode taken from the wrapped value.
 */
using System;

[Serializable]
public class Wrap<T> where T : struct
{
    public T Value;

    public static implicit operator Wrap<T>(T v) => new Wrap<T>() { Value = v };
    public static implicit operator T(Wrap<T> w) => w.Value;
    public override string ToString() => Value.ToString();

    public override int GetHashCode() => Value.GetHashCode();
    public static void Assign<T0>(ref T0 value, T0 newValue) => value = newValue;
}
