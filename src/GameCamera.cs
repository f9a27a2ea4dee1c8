/*
 * Camera component whose SetInitialPosition takes an angle and a height and leaves the camera
 * unchanged.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public void SetInitialPosition(float angle, float height)
    {
    }
}
