/*
 * Lets callers poll whether an action has finished through a single read-only flag.
 */
namespace Acronym {
    public interface IActionMonitor {
        bool IsComplete { get; }
    }
}
