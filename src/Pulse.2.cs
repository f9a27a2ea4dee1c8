using UnityEngine;

/// <summary>
/// BLIP_EARLY and BLIP_LATE are named by where in the cycle the peak falls.
/// </summary>
public enum PulseType
{
    LINEAR,
    QUADRATIC,
    CUBIC,
    SINE,
    BLIP_EARLY,
    BLIP_LATE
};

/// <summary>
/// How the pulse behaves once its time goes past one cycle.
/// </summary>
public enum PulseMode
{
    CLAMP,
    LOOP,
    PING_PONG
};
