/*
 * Serializable quality levels, ordered so higher values mean higher quality.
 */
using System;

namespace UnityStandardAssets.Water
{
    [Serializable]
    public enum WaterQuality
    {
        High = 2,
        Medium = 1,
        Low = 0
    }
}
