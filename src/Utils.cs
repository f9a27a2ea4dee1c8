using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Various utility functions that extend Unity...

public class Utils
{
    // Find a 'Transform' by name in hierarchy
    public static Transform FindTransform (Transform root, string name, bool ignoreCase = false)
    {
        // Root is the primary search item!
        if (root.name == name)
        {
            // The root is checked before the search because GetComponentsInChildren also returns
            // the root itself.
            return root;
        }

        // Search through all 'Transforms' in the hierarchy
        foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
        {
            // Check name...
            if (ignoreCase)
            {
                // Compare names in lowercase
                if (child.name.ToLower() == name.ToLower())
                {
                    return child;
                }
            }
            else
            {
                // Compare normally
                if (child.name == name)
                {
                    return child;
                }
            }
        }

        // None are found...
        return null;
    }

    // Find a 'GameObject' by name in hierarchy
    public static GameObject FindGameObject (Transform root, string name, bool ignoreCase = false)
    {
        // Use 'FindTransform'
        Transform child = FindTransform(root, name, ignoreCase);

        // Found a game object?
        return (child == null) ? null : child.gameObject;
    }

    // Find all 'GameObject' matching name in hierarchy
    public static GameObject[] FindGameObjects (Transform root, string name, bool ignoreCase = false)
    {
        // Root is null?
        if (root == null)
        {
            // Returns null here, but an empty array when nothing matches.
            return null;
        }

        // Build a list of matches
        List<GameObject> results = new List<GameObject>();
        
        // Check base
        if ((ignoreCase && root.name.ToLower() == name.ToLower()) || root.name == name)
        {
            results.Add(root.gameObject);
        }

        // Search through all 'Transforms' in the hierarchy; the root, which GetComponentsInChildren
        // also returns, was checked above
        foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
        {
            // Check name...
            if (child != root && ((ignoreCase && child.name.ToLower() == name.ToLower()) || child.name == name))
            {
                results.Add(child.gameObject);
            }
        }

        // Done
        return results.ToArray();
    }

    // Bind component to reference
    public static void BindComponent<T> (ref T component, string name, Transform parent) where T : MonoBehaviour
    {
        GameObject directionObject = FindGameObject(parent, name);

        if (directionObject != null)
        {
            component = directionObject.GetComponent<T>();
        }
    }

    // Bind GameObject to reference
    public static void BindGameObject (ref GameObject obj, string name, Transform parent)
    {
        obj = FindGameObject(parent, name);
    }

    // Bind Transform to reference
    protected void BindTransform (ref Transform trans, string name, Transform parent)
    {
        trans = FindTransform(parent, name);
    }
    
    // Test if a point is inside a collider
    public static bool IsPointInCollider (Vector3 point, Collider collider)
    {
        if (!collider.bounds.Contains(point))
        {
            return false;
        }

        RaycastHit hit;
        Vector3 direction = collider.bounds.center - point;

        // If the ray from the point toward the center hits the collider's surface, the point is
        // treated as outside; a point inside hits nothing.
        return !collider.Raycast(new Ray(point, direction), out hit, direction.magnitude);
    }

    // Gets a point in 3D space where a ray collides with a plane
    public static bool GetRayPlaneIntersection (Ray ray, Plane plane, out Vector3 intersection)
    {
        // Default 
        intersection = Vector3.zero;

        // Get intersection point...
        float enter = 0.0f;

        // Get point
        if (plane.Raycast(ray, out enter))
        {
            intersection = ray.GetPoint(enter);
            return true;
        }

        // Failed to get intersection
        return false;
    }

    // Shuffle by reference
    public static void ShuffleArray<T> (ref T[] array)
    {
        // Fisher–Yates shuffle: each step picks an index in [0, size) and swaps it into the last
        // unshuffled slot, which makes every order equally likely.
        int size = array.Length;

        while (size > 1)
        {
            // Because the post-decrement happens after the argument is read, the range still
            // includes the slot being filled.
            int index = UnityEngine.Random.Range(0, size--);
            T swap = array[size];

            array[size] = array[index];
            array[index] = swap;
        }
    }

    // Shuffle by reference
    public static void ShuffleList<T> (ref List<T> list)
    {
        if (list == null)
        {
            return;
        }

        int size = list.Count;

        while (size > 1)
        {
            int index = UnityEngine.Random.Range(0, size--);
            T swap = list[size];

            list[size] = list[index];
            list[index] = swap;
        }
    }
    
    // Convert color to hex
    public static string ColorToHex (Color32 color)
    {
        // Alpha is dropped, so the result has six characters, e.g. (255,128,0) becomes "FF8000".
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }

    // Swaps byte order
    private static uint SwapEndianness (ulong x)
    {
        // Only the low 32 bits of x are reordered; any higher bits are discarded.
        return (uint)(((x & 0x000000ff) << 24) + ((x & 0x0000ff00) << 8) + ((x & 0x00ff0000) >> 8) + ((x & 0xff000000) >> 24));
    }

    // Takes a screenshot and writes to PNG
    public static void TakeScreenshot (int width, int height, string filename)
    {
        // Get all cameras
        List<Camera> allCameras = new List<Camera>(GameObject.FindObjectsOfType<Camera>());

        // Sort by depth
        allCameras.Sort((Camera c1, Camera c2) => { return c1.depth.CompareTo(c2.depth); });

        // Create a renderer texture...
        RenderTexture tempTexture = new RenderTexture(width, height, 32);

        // Create a texture2d to read pixels into...
        Texture2D tempPicture = new Texture2D(width, height, TextureFormat.ARGB32, false);

        // Render cameras in order...
        foreach (Camera tempCamera in allCameras)
        {
            // Render this camera into the texture
            RenderTexture targetTexture = tempCamera.targetTexture;
            tempCamera.targetTexture = tempTexture;
            // Cameras are rendered from lowest depth to highest, so later ones draw over earlier
            // ones in the shared texture.
            tempCamera.Render();

            // Read back the accumulated camera renders from the RenderTexture
            RenderTexture.active = tempTexture;
            // ReadPixels copies from RenderTexture.active, so the texture has to be set active
            // before this call.
            tempPicture.ReadPixels(new Rect(0.0f, 0.0f, width, height), 0, 0);

            // Restore renderer
            tempCamera.targetTexture = targetTexture;
            RenderTexture.active = null;
        }

        // Write to PNG; the textures are destroyed even when the write fails
        try
        {
            File.WriteAllBytes(filename, tempPicture.EncodeToPNG());
        }
        finally
        {
            // All done!
            if (Application.isPlaying)
            {
                // Destroy is not allowed outside play mode, so DestroyImmediate is used there.
                UnityEngine.Object.Destroy(tempTexture);
                UnityEngine.Object.Destroy(tempPicture);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(tempTexture);
                UnityEngine.Object.DestroyImmediate(tempPicture);
            }
        }

        // Free
        tempTexture = null;
        tempPicture = null;

        Debug.Log(string.Format("Saved screenshot to '{0}'...", filename));
    }
    
    // Find the collision side of a collider with a specific collision
    public static Vector2 FindCollisionSide (Collider2D targetCollider, Collision2D collision, bool largestSide = false)
    {
        // Get distance between collision point and center
        Vector3 point = (Vector3)collision.contacts[0].point;
        // Only the first contact point is used.
        Vector3 center = targetCollider.bounds.center;
        float x       = point.x - center.x;
        float y       = point.y - center.y;

        // Just return direction from center
        if (!largestSide)
        {
            return new Vector2(x, y);
        }
        // Find the largest side and return on that side...
        else
        {
            // When |x| equals |y|, the vertical axis is chosen.
            if (Mathf.Abs(x) > Mathf.Abs(y))
            {
                return new Vector2(x >= 0.0f ? 1 : -1, 0.0f);
            }
            else
            {
                return new Vector2(0.0f, y >= 0.0f ? 1 : -1);
            }
        }
    }
}
