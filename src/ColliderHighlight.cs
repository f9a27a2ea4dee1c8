/*
 * Holds a highlight color, by default green at about half opacity.
 */
using UnityEngine;

public class ColliderHighlight : MonoBehaviour
{
    public Color color = new Color32(0, 255, 0, 128);
}
