/*
 * Integer division that rounds up (CeilDiv(7, 2) is 4) or toward negative infinity (FloorDiv(-7,
 * 2) is -4).
 */
using System;

// Math for integers

namespace Connect.Utilities
{
    public static class Mathi
    {
        public static int CeilDiv(this int dividend, int divisor) =>
            (dividend + divisor - 1) / divisor;
        public static int FloorDiv(int dividend, int divisor) =>
            dividend / divisor - (dividend % divisor != 0 && (dividend < 0) != (divisor < 0) ? 1 : 0);
    }
}
