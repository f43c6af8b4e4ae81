// Small replacement of UniRx's API written for this project (not UniRx's code): the Unit value.
using System;

namespace UniRx
{
    /// <summary>The one value of a signal that carries nothing.</summary>
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default(Unit);

        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";

        public static bool operator ==(Unit first, Unit second) => true;
        public static bool operator !=(Unit first, Unit second) => false;
    }
}
