/*
 * Mod returns a remainder with n's sign: -1.Mod(5) is 4, 7.Mod(-3) is -2, and n = 0 throws.
 */
using System;
using UnityEngine;

static class IntExtensions {
    internal static int Mod(this int a, int n) {
        if (n == 0)
            throw new ArgumentOutOfRangeException("n", "(a mod 0) is undefined.");
        int result = a % n;
        if (((n > 0) && (result < 0)) ||
            ((n < 0) && (result > 0)))
            return result + n;
        else
            return result;
    }
}
