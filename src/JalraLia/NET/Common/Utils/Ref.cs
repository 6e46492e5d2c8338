using System.Diagnostics.CodeAnalysis;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Wraps a value type T so that it can be passed as a reference.
    /// Targeted mainly as a tool for passing an integer as a reference.
    /// </summary>
    public class Ref<T>
    {
        public Ref() { }

        [ExcludeFromCodeCoverage]
        public Ref(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        public override string ToString()
        {
            // A null Value gives an empty string instead of throwing.
            return Value?.ToString() ?? "";
        }

        [ExcludeFromCodeCoverage]
        public static implicit operator T(Ref<T> r) => r.Value;

        [ExcludeFromCodeCoverage]
        public static implicit operator Ref<T>(T value) => new Ref<T>(value);
    }
}
