using UnityEngine;

/// <summary>
/// A range set in the inspector; GetRandomValue draws a value between rangeStart and rangeEnd.
/// </summary>
[System.Serializable]
public class MinMaxRange
{
    public float rangeStart;
    public float rangeEnd;

    public float GetRandomValue()
    {
        return Random.Range(rangeStart, rangeEnd);
    }
}

/// <summary>
/// The inspector's limits for a MinMaxRange field.
/// </summary>
public class MinMaxRangeAttribute : PropertyAttribute
{
    public float minLimit;
    public float maxLimit;

    public MinMaxRangeAttribute(float minLimit, float maxLimit)
    {
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
    }
}
