/*
 * Lists named easing curves: eight families, quadratic through bounce, each in IN, OUT and IN_OUT
 * forms, then LINEAR.
 */
using UnityEngine;

public enum EasingType
{
    IN_QUADRATIC,
    OUT_QUADRATIC,
    IN_OUT_QUADRATIC,
    IN_CUBIC,
    OUT_CUBIC,
    IN_OUT_CUBIC,
    IN_SINE,
    OUT_SINE,
    IN_OUT_SINE,
    IN_EXPONENTIAL,
    OUT_EXPONENTIAL,
    IN_OUT_EXPONENTIAL,
    IN_CIRCULAR,
    OUT_CIRCULAR,
    IN_OUT_CIRCULAR,
    IN_ELASTIC,
    OUT_ELASTIC,
    IN_OUT_ELASTIC,
    IN_BACK,
    OUT_BACK,
    IN_OUT_BACK,
    IN_BOUNCE,
    OUT_BOUNCE,
    IN_OUT_BOUNCE,
    /// <summary>
    /// Values are implicit, so LINEAR is 24.
    /// </summary>
    LINEAR
}
