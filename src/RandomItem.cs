using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Weighted random pick. Each item is picked with a chance of its weight over the total; an item
/// of weight 0 is never picked while another has weight, and when every weight is 0 (or useWeight
/// is false) every item is equally likely. With canRepeat false, GetItem removes the item it
/// returns, so successive draws give distinct items until IsEmpty. The draws use random when one
/// is given, UnityEngine.Random otherwise. The default is (false, true, null).
/// </summary>
public class RandomItem<T>
{
    List<T> items = new List<T>();
    List<float> weights = new List<float>();
    bool canRepeat;
    bool useWeight;
    System.Random random;

    /// <summary>
    /// Sum of the weights of the items held (negative weights count as 0).
    /// </summary>
    public float total { get; private set; }

    public RandomItem() : this(false, true, null)
    {
    }

    public RandomItem(bool canRepeat, bool useWeight, System.Random random)
    {
        this.canRepeat = canRepeat;
        this.useWeight = useWeight;
        this.random = random;
    }

    public void AddItem(T item, float weight)
    {
        weight = Mathf.Max(0f, weight);
        items.Add(item);
        weights.Add(weight);
        total += weight;
    }

    public bool IsEmpty()
    {
        return items.Count == 0;
    }

    public T GetItem()
    {
        int index = Pick();
        T item = items[index];
        if (!canRepeat)
        {
            total -= weights[index];
            items.RemoveAt(index);
            weights.RemoveAt(index);
        }
        return item;
    }

    int Pick()
    {
        float sum = 0f;
        for (int i = 0; i < weights.Count; i++)
        {
            sum += weights[i];
        }
        if (!useWeight || sum <= 0f)
        {
            return Mathf.Min((int)(Value() * items.Count), items.Count - 1);
        }
        float r = Value() * sum;
        int last = 0;
        for (int i = 0; i < weights.Count; i++)
        {
            if (weights[i] <= 0f)
            {
                continue;
            }
            if (r < weights[i])
            {
                return i;
            }
            r -= weights[i];
            last = i;
        }
        return last;
    }

    float Value()
    {
        return random != null ? (float)random.NextDouble() : Random.value;
    }
}
