/// <summary>
/// The game's seeded random source. Both peers of a network game seed it with the same value and
/// so draw the same sequence; Count is how many numbers have been drawn since the seed was set,
/// which the sync audit compares between peers.
/// </summary>
public static class FENVIBEXRandom
{
	private const int kDefaultSeed = 0;

	private static int _seed = kDefaultSeed;
	private static System.Random _random = new System.Random(kDefaultSeed);
	private static int _count = 0;

	#region Properties

	/// <summary>
	/// Setting the seed restarts the sequence and the count.
	/// </summary>
	public static int Seed
	{
		get { return _seed; }
		set
		{
			_seed = value;
			_random = new System.Random(value);
			_count = 0;
		}
	}

	public static int Count
	{
		get { return _count; }
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// An integer from min up to but not including max, as used for list indices.
	/// </summary>
	public static int Random(int min, int max)
	{
		_count++;
		return _random.Next(min, max);
	}

	/// <summary>
	/// A float between min and max.
	/// </summary>
	public static float Random(float min, float max)
	{
		_count++;
		return min + (float)_random.NextDouble() * (max - min);
	}

	public static bool RandomBool()
	{
		return Random(0, 2) == 1;
	}

	#endregion
}
