using CurlysWeather.Enums;

namespace SolvoVex
{
	/// <summary>
	/// Compares lhs with rhs using the comparison chosen by an integer operator code from
	/// CompareOperatorType. An unknown code logs an error and returns false.
	/// </summary>
	public static class Math
	{
		/// <summary>
		/// Compare lhs with rhs by operator of meta data. (CompareOperatorType)
		/// </summary>
		public static bool CompareWithOperator(int lhs, int iOperator, int rhs)
		{
			switch (iOperator)
			{
				case CompareOperatorType.BIGGER:
					return lhs > rhs;
				case CompareOperatorType.BIGGER_OR_EQUAL:
					return lhs >= rhs;
				case CompareOperatorType.LESS:
					return lhs < rhs;
				case CompareOperatorType.LESS_OR_EQUAL:
					return lhs <= rhs;
				case CompareOperatorType.EQUAL:
					return lhs == rhs;
				case CompareOperatorType.UNEQUAL:
					return lhs != rhs;
				default:
					// Returning false here makes an unknown operator fail the comparison instead
					// of throwing.
					CurlysWeather.LogManager.LogErrorFormat("Operator should be 1 to 6. Now is {0}", iOperator);
					return false;
			}
		}
	}
}
