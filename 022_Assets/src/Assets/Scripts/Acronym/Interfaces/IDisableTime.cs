/*
 * Declares a single method that returns a disable time as a float.
 */
namespace Acronym {
    public interface IDisableTime {
        float GetDisableTime();
    }
}
