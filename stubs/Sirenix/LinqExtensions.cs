// Stand-in for Odin's Sirenix.Utilities: the ForEach extension.
using System;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
	public static class LinqExtensions
	{
		public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source) action(item);
			return source;
		}
	}
}
