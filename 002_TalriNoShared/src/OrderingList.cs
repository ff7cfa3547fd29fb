/*
 * A list whose Insert and Add give each new item an Order string that sorts between its
 * neighbours' values, so other items never need renumbering. These hide List<T> members, so calls
 * through a List<T> reference, and AddRange, keep existing Orders. The extension methods rely on
 * this when copying sorted results.
 */
using TalriNo.Shared.Models;

namespace TalriNo.Shared;

public class OrderingList<T> : List<T> where T : IOrdering
{
	public new void Insert(int index, T item)
	{
		// Indexes past the end are clamped to an append. Negative indexes reach base.Insert, which
		// throws.
		if (index > Count)
		{
			index = Count;
		}

		base.Insert(index, item);

		string prevOrder = "";
		if (index > 0)
		{
			prevOrder = this[index-1].Order;
		}
		string nextOrder = "";
		if (index < Count-1)
		{
			nextOrder = this[index+1].Order;
		}

		item.Order = MidString(prevOrder, nextOrder);
	}

	public new void Add(T item)
	{
		Insert(Count, item);
	}

	string MidString(string prev, string next)
	{
		// Builds a string between prev and next over the letters a to z. Past the end of prev it
		// treats the character as 96 (before 'a'), and past the end of next as 123 (after 'z').
		// For example, empty neighbours give 'n', since (96+123)/2 rounded up is 110, and
		// appending after 'n' gives 'u' (117).
		int p = 0, n = 0;
		int pos = 0;
		string str = "";
		for (pos = 0; p == n; pos++)
		{
			p = pos < prev.Length ? (int)prev[pos] : 96;
			n = pos < next.Length ? (int)next[pos] : 123;
		}

		str = prev.Substring(0, pos - 1);

		if (p == 96)
		{
			while (n == 97)
			{
				n = pos < next.Length ? (int)next[pos++] : 123;
				str += "a";
			}

			if (n == 98)
			{
				str += "a";
				n = 123;
			}
		}
		else if (p + 1 == n)
		{
			str += (char)p;
			n = 123;

			while ((p = pos < prev.Length ? (int)prev[pos++] : 96) == 122)
			{
				str += "z";
			}
		}

		int mid = (int)Math.Ceiling((p + n) / 2.0);
		str += (char)mid;

		return str;
	}
}

public static class OrderingListExtensions
{
	public static OrderingList<TS> ToOrderingList<TS>(
		this IOrderedQueryable<TS> source
	) where TS : IOrdering
	{
			OrderingList<TS> list = new OrderingList<TS>();
			list.AddRange(source);
			return list;
	}

	public static OrderingList<TS> ToOrderingList<TS>(
		this IOrderedEnumerable<TS> source
	) where TS : IOrdering
	{
		OrderingList<TS> list = new OrderingList<TS>();
		list.AddRange(source);
		return list;
	}
}
