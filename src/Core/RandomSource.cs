/*
 * Wraps System.Random: Next(max) returns 0 to max-1, Next(min, max) excludes max, and apd forwards
 * to Next(max).
 */
using System;
namespace Core
{
	public class RandomSource
	{
		public RandomSource()
		{
			this.Generator = new Random();
		}
		public int Next()
		{
			return this.Generator.Next();
		}
		public int Next(int max)
		{
			return this.Generator.Next(max);
		}
		public int apd(int max)
		{
			return this.Next(max);
		}
		public int Next(int min, int max)
		{
			return this.Generator.Next(min, max);
		}
		public Random Generator;
	}
}
