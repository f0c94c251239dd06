/*
 * Linearly maps a value between ranges: 5 in 0..10 maps to 150 in 100..200; inputs outside the
 * source range extrapolate.
 */
using UnityEngine;

public static class Utils
{
    public static float Remap(this float from, float fromMin, float fromMax, float toMin, float toMax)
    {
        var fromAbs = from - fromMin;
        var fromMaxAbs = fromMax - fromMin;

        var normal = fromAbs / fromMaxAbs;

        var toMaxAbs = toMax - toMin;
        var toAbs = toMaxAbs * normal;

        var to = toAbs + toMin;

        return to;
    }
}
