/*
 * Random picks from lists using Unity's global generator. Picks can be uniform, filtered by a
 * predicate, or weighted; weights are scaled to sum to one and an index is chosen by a cumulative
 * roll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Utility functions
public class RandomUtil
{
	public static T RandomElement<T>(List<T> list)
	{
		Util.Assert(list.Count > 0, "Util.RandomElement: nothing to choose from!");
		if (list.Count <= 0)
		{
			// An empty list yields default(T) once the assert has run.
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static T RandomElement<T>(List<T> list, Predicate<T> match)
	{
		return RandomElement<T>(list, match, true);
	}

	public static T RandomElement<T>(List<T> list, Predicate<T> match, bool warn)
	{
		List<T> matches = list.FindAll(match);
		// With warn false, an empty filter result returns default(T) quietly; otherwise the empty
		// list reaches the assert in the uniform overload.
		if (!warn && matches.Count <= 0)
		{
			return default(T);
		}
		return RandomElement<T>(matches);
	}

	public static List<double> Normalize(List<double> data)
	{
		// Scales the list in place so it sums to one, e.g. [2, 6] becomes [0.25, 0.75]; a zero or
		// negative sum gives equal shares instead.
		double sum = 0.0;
		data.ForEach(delegate(double p)
		{
			sum += p;
		});
		if (sum <= 0.0)
		{
			Util.Assert(sum > 0.0, "sumProbabilities <= 0");
			for (int i = 0; i < data.Count; i++)
			{
				data[i] = 1.0 / (double)data.Count;
			}
		}
		else
		{
			for (int j = 0; j < data.Count; j++)
			{
				data[j] /= sum;
			}
		}
		return data;
	}

	public static int Choose(List<double> normalizedData)
	{
		double roll = (double)UnityEngine.Random.value;
		double runningTotal = 0.0;
		// Walks the cumulative sums until the roll is covered: with [0.25, 0.75], a roll of 0.6
		// passes 0.25 and stops at index 1. If rounding leaves the total below the roll, index 0
		// is returned.
		for (int i = 0; i < normalizedData.Count; i++)
		{
			runningTotal += normalizedData[i];
			if (roll <= runningTotal)
			{
				return i;
			}
		}
		return 0;
	}

	public static T RandomElement<T>(List<T> list, Converter<T, double> weight)
	{
		List<double> normalizedData = RandomUtil.Normalize(list.ConvertAll<double>(weight));
		return list[RandomUtil.Choose(normalizedData)];
	}

	public static T RandomElement<T>(List<T> list, Converter<T, double> weight, ref int seed)
	{
		UnityEngine.Random.seed = seed;
		List<double> normalizedData = RandomUtil.Normalize(list.ConvertAll<double>(weight));
		int index = RandomUtil.Choose(normalizedData);
		if (index < 0 || index >= list.Count)
		{
			throw new ArgumentOutOfRangeException();
		}
		T result = list[index];
		// Reads the generator state back, so the caller's next call continues the same sequence.
		seed = UnityEngine.Random.seed;
		return result;
	}

	public static List<T> RandomElements<T>(List<T> list, int maxCount, Converter<T, double> weight, ref int seed) where T : class
	{
		if (list == null || list.Count <= 0)
		{
			return new List<T>();
		}
		List<T> picks = new List<T>();
		List<T> pool = new List<T>();
		pool.AddRange(list);
		// Draws from a copy, so the caller's list is untouched; each pick leaves the pool, so
		// results are distinct and number at most maxCount.
		while (maxCount-- > 0)
		{
			T pick = (weight != null) ? RandomUtil.RandomElement<T>(pool, weight) : RandomUtil.RandomElement<T>(pool);
			Util.Assert(pick != null);
			pool.Remove(pick);
			picks.Add(pick);
			if (pool.Count <= 0)
			{
				break;
			}
		}
		return picks;
	}

	public static Vector2 RandomPositionInsideRect(Gfx2DRect rect)
	{
		Vector2 position = rect.position;
		Vector2 end = rect.position + rect.size;
		return new Vector2(Util.RandomRange(position.x, end.x), Util.RandomRange(position.y, end.y));
	}
}
