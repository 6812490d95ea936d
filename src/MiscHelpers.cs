using System;
using System.Runtime.CompilerServices;
using UnityEngine;



public static class BetaGenerator
{
    public static double NextBeta(double alpha, double beta)
    {
        // The beta PDF is relatively easy to sample - but there's no closed form solution to the CDF
        // So we use the ratio of two gamma values instead, which produces values in the range (0,1)

        double a = NextGamma(alpha, 1);
        double b = NextGamma(beta, 1);
        // a/(a+b) of two gamma draws is a Beta(alpha, beta) sample in (0,1) with mean
        // alpha/(alpha+beta), e.g. 2 and 5 give about 0.29.
        return a / (a + b);
    }

    private static double NextGamma(double shape, double scale)
    {
        // Uses the Marsaglia-Tsang method for shapes of at least 1, boosting smaller shapes.

        double a, b, p;
        if (shape >= 1d)
        {
            a = shape - 1d / 3d;
            b = 1d / Math.Sqrt(9d * a);

            for (; ; )
            {
                double x, v;
                do
                {
                    x = NextNormal();
                    // v is cubed and its log taken, so only positive v is kept.
                    v = 1d + b * x;
                } while (v <= 0d);

                v = v * v * v;

                double u = random.NextDouble();
                double xsq = x * x;
                p = a * v;
                // A cheap squeeze test runs first, and the log test only runs when it fails.
                if (u < 1d - .0331 * xsq * xsq) break;
                if (Math.Log(u) < .5 * xsq + a * (1d - v + Math.Log(v))) break;
            }
        }
        else
        {
            double g = NextGamma(shape + 1, 1);
            double u = random.NextDouble();
            // Shapes below 1 draw with shape + 1 and scale by u^(1/shape).
            p = g * Math.Pow(u, 1d / shape);
        }
        return scale * p;
    }

    private static double NextNormal()
    {
        // Uses Marsaglia polar method for speed.
        // Ref: https://en.wikipedia.org/wiki/Marsaglia_polar_method

        double x, y, w;
        do
        {
            x = random.NextDouble() * 2 - 1;
            y = random.NextDouble() * 2 - 1;
            w = x * x + y * y;
        } while (w >= 1 || w == 0);
        w = Math.Sqrt(-2d * Math.Log(w) / w);
        return x * w;
    }
    
    // returns most likely values around the central curve, making it less random
    public static int NextBetaInt(int alpha, int beta, int variance, int mean)
    {
        // The (0,1) sample is stretched by variance and shifted by mean, so results lie between
        // mean and mean + variance.
        return Convert.ToInt32(NextBeta(alpha, beta) * variance + mean);
    }

    private static readonly System.Random random = new System.Random();
}

/* Box-Muller transform for generating normal distributions */
public static class BoxMullerGenerator
{
    // Keep track of the spare since we generate twos at a time
    private static bool hasSpare;
    /// <summary>
    /// Each loop yields two normals, and the second is returned by the next call.
    /// </summary>
    private static double spare;
    public static double NextNormal()
    {
        // If we have a spare, return it instead
        if (hasSpare)
        {
            hasSpare = false;
            return spare;
        }

        double x, y, w;
        do
        {
            x = random.NextDouble() * 2 - 1;
            y = random.NextDouble() * 2 - 1;
            w = x * x + y * y;
        } while (w >= 1 || w == 0);
        w = Math.Sqrt(-2d * Math.Log(w) / w);
        spare = y * w;
        hasSpare = true;
        return x * w;
    }

    public static double NextNormalSpec(int variance, int mean)
    {
        // variance acts as the standard deviation here.
        return NextNormal() * variance + mean;
    }

    // uses a spread of 50 around a mean of 10, clamped to a min of 0 and max of 100
    public static int NextNormal100()
    {
        // With spread 50 and mean 10, about 42% of draws fall below 0 and become 0, and about 4%
        // become 100.
        int iter = Convert.ToInt32(NextNormalSpec(50, 10));
        if (iter < 0) iter = 0;
        else if (iter > 100) iter = 100;
        
        return iter;
    }

    private static readonly System.Random random = new System.Random();
}
