namespace Syletix
{
	/// <summary>
	/// A shared box around a value: every holder of the same RefValue sees changes to Value. Value is
	/// a field so it can be passed as out.
	/// </summary>
	public class RefValue<T>
	{
		public T Value;

		public RefValue(T _value)
		{
			Value = _value;
		}
	}
}
