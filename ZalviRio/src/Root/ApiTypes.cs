/// <summary>
/// Constructor tag: builds a wrapper or handle that owns no native object. Global, as the handle
/// classes (global namespace) name it without a using.
/// </summary>
public sealed class NoInit
{
}

namespace ZalviRio
{
    using System;

    /// <summary>
    /// Progress callback handed to long kernel operations: step is the progress reached so far;
    /// returning true asks the operation to stop.
    /// </summary>
    public delegate bool ProgressDelegate(double step);

    /// <summary>
    /// Gives the native object behind a wrapper; null once released or disposed.
    /// </summary>
    public interface IWrapper
    {
        unsafe void* get();

        void releasePtr();

        bool IsDisposed { get; }
    }

    /// <summary>
    /// Index of a point in a cloud or span (the kernel's unsigned 64-bit index).
    /// </summary>
    public struct MULongIndex : IEquatable<MULongIndex>
    {
        private readonly ulong value;

        public MULongIndex(ulong value)
        {
            this.value = value;
        }

        public static implicit operator MULongIndex(ulong value) => new MULongIndex(value);

        public static implicit operator MULongIndex(uint value) => new MULongIndex(value);

        public static explicit operator MULongIndex(int value) => new MULongIndex(checked((ulong)value));

        public static implicit operator ulong(MULongIndex index) => index.value;

        public static MULongIndex operator +(MULongIndex index, ulong step) => new MULongIndex(index.value + step);

        // Counts are compared with signed ints (e.g. a minimum point count); a negative bound is
        // below every index.
        public static bool operator <(MULongIndex index, long bound) => bound > 0 && index.value < (ulong)bound;

        public static bool operator >(MULongIndex index, long bound) => bound < 0 || index.value > (ulong)bound;

        public bool Equals(MULongIndex other) => value == other.value;

        public override bool Equals(object obj) => obj is MULongIndex other && Equals(other);

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value.ToString();
    }

    /// <summary>
    /// Optional in/out argument: the caller passes an instance to give a value and/or to get one back;
    /// null means "not wanted".
    /// </summary>
    public class MTokenParam<T>
    {
        public MTokenParam()
        {
        }

        public MTokenParam(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        /// <summary>A plain value given where a token is taken.</summary>
        public static implicit operator MTokenParam<T>(T value) => new MTokenParam<T>(value);
    }

    /// <summary>
    /// A view on a contiguous run of kernel values (points of a stripe, inspection values...).
    /// Writing an element writes through to the owner's storage.
    /// </summary>
    public interface IMSpan<T>
    {
        T this[MULongIndex index] { get; set; }
    }
}
