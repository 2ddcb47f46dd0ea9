// Stand-in for DamienG's generic Enum<T> helper: only the member the library calls.
namespace DamienG.System
{
	public static class Enum<T> where T : struct
	{
		/// <summary>Parses a member name (case-sensitive); an unknown name throws ArgumentException.</summary>
		public static T Parse(string value)
		{
			return (T)global::System.Enum.Parse(typeof(T), value);
		}
	}
}
