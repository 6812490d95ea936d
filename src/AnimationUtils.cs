/*
 * Static helpers that turn a time value into a periodic waveform sample: sine, pulse (square) and
 * spike (triangle) waves, plus "scaled" sine and pulse variants whose output is moved from -1..1
 * into 0..amplitude. Period, phase, duty and skew are all given in fractions of one cycle.
 */
using UnityEngine;

public class AnimationUtils
{
    /// <summary>
    /// Returns +1 for any non-negative input and -1 for a negative one; zero is mapped to +1, so
    /// the output is never 0.
    /// </summary>
    static double Square(double x)
    {
       if (x==0) return 1;
       return System.Math.Sign(x);
    }
    /// <summary>
    /// Builds one triangle cycle over x in 0..1. It rises from -1 at x=0 to +1 at x=skew, then
    /// falls back to -1 at x=1. Example with skew 0.25: x=0.125 gives 0, and x=0.625 gives 0.
    /// </summary>
    static double Triangular(double x, double skew=0.5)
    {
        x = System.Math.Clamp(x, 0, 1);
        skew = System.Math.Clamp(skew, 0, 1);
        if (skew<=0)
        {
            return 1 * (1-x) + -1 * (x);
        }
        if (skew>=1)
        {
            return -1 * (1-x) + 1 * (x);
        }
        if (x<skew)
        {
            x = x/skew;
            return -1 * (1-x) + 1 * (x);
        }
        x = (x-skew)/(1-skew);
        return 1 * (1-x) + -1 * (x);
    }

    /// <summary>
    /// relativePhase is in cycles, so 0.25 shifts the wave by a quarter period. The offset is added
    /// before the amplitude is applied, so both are scaled.
    /// </summary>
    public static float SineWave(double currentTime, double period = 1.0f, double relativePhase=0, double relativeOffset = 0.0f, double amplitude = 1.0f)
    {
        return (float)((System.Math.Sin(currentTime * 2 * System.Math.PI / period + relativePhase*System.Math.PI*2) + relativeOffset) * amplitude);
    }
    public static float PulseWave(double currentTime, double period = 1.0f, double relativePhase = 0, double relativeDuty = 0.5f, double relativeOffset = 0.0f, double amplitude = 1.0f)
    {
        // t is the position inside the current cycle. C# % keeps the sign of the dividend, so the
        // next line folds a negative remainder such as -0.25 up to 0.75.
        double t = ((currentTime / period) + relativePhase) % 1;
        t = (t + 1) % 1;
        // The output is +1 while t is at or below the duty and -1 after it. With duty 0.5, t=0.25
        // gives +1 and t=0.75 gives -1.
        return (float)((Square(relativeDuty-t) + relativeOffset) * amplitude);
    }
    public static float SpikeWave(double currentTime, double period = 1.0f, double relativePhase = 0, double relativeSkew = 0.5f, double relativeOffset = 0.0f, double amplitude = 1.0f)
    {
        relativeSkew = System.Math.Clamp(relativeSkew, 0, 1);
        // The phase shift puts time zero at the midpoint of a ramp, where Triangular returns 0.
        // With skew 0.5 the start lands at x=0.25, on the rising ramp. With skew 0.2 it lands at
        // x=0.6, on the falling ramp.
        double newPhase;
        if (relativeSkew<0.5)
        {
            newPhase = (1 + relativeSkew)/2.0;
        }
        else
        {
            newPhase = relativeSkew/2.0;
        }

        return (float)((Triangular((((((currentTime / period) + relativePhase + newPhase)%1) + 1))%1, relativeSkew)+ relativeOffset) * amplitude);
    }
    public static float ScaledCosineWave(double currentTime, double period = 1.0f, double relativePhase=0, double relativeOffset = 0, double amplitude = 1.0f)
    {
        //Sin( t + 0.25 ) = cos(t)
        return SineWave(currentTime, period, relativePhase + 0.25, relativeOffset + 1, amplitude * 0.5f);
    }
    /// <summary>
    /// Like ScaledCosineWave, this adds 1 and halves the amplitude, so a ±1 pulse becomes 0 or
    /// amplitude. It also shifts the phase by a quarter cycle.
    /// </summary>
    public static float ScaledPulseWave(double currentTime, double period = 1.0f, double relativePhase = 0, double relativeDuty = 0.5f, double relativeOffset = 0, double amplitude = 1.0f)
    {
        return PulseWave(currentTime, period, relativePhase + 0.25, relativeDuty, relativeOffset + 1, amplitude * 0.5f);
    }
}
