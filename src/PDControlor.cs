/*
 * Computes a proportional-derivative correction from the gap between an expected and a measured
 * value, remembering the previous gap between calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class PDControlor
{
    private float P;
    private float D;
    private float errOld;
    public float Kp;
    public float Kd;
    public PDControlor(float Kp, float Kd)
    {
        this.Kp = Kp;
        this.Kd = Kd;
    }

    public float output(float input, float expect)
    {
        var err = expect - input;
        P = Kp * err;
        // errOld starts at 0, so the first call's derivative term is Kd times the whole error.
        D = Kd * (err - errOld);
        errOld = err;
        return P + D;
    }
}
