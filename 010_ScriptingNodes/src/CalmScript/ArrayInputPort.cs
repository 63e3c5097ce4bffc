namespace CalmScript
{
	/// <summary>
	/// Input of an array of values: a constant (a JSON array of the elements' texts) or a data link.
	/// </summary>
	public class ArrayInputPort<T> : InputPort<T[]>
	{
		public ArrayInputPort()
		{
		}
	}
}
