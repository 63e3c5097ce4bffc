/*
 * Declares a check that tells whether a given integer id matches.
 */
namespace CurlysWeather
{
    public interface ICondition
    {
        bool IsMatched(int id);
    }
}
