/*
 * Holds a non-negative integer version in a ScriptableObject asset that is loaded by name from a
 * Resources folder.
 */
using UnityEngine;

public class BundleVersion : ScriptableObject
{
    [SerializeField] 
    private int bundleVersion;
    
    public int Version => bundleVersion;

    public void IncreaseVersion()
    {
        bundleVersion = Mathf.Clamp(bundleVersion + 1, 0, int.MaxValue);
    }

    public void DecreaseVersion()
    {
        // Clamping stops at zero: decreasing from 0 gives -1, which is clamped back to 0.
        bundleVersion = Mathf.Clamp(bundleVersion - 1, 0, int.MaxValue);
    }

    public static BundleVersion GetBundleVersionInstance()
    {
        return Resources.Load<BundleVersion>("BundleVersion");
    }
}
