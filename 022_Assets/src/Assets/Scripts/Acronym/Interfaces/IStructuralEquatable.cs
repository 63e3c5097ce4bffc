/*
 * Declares equality and hashing, and both defer to a supplied IEqualityComparer.
 */
namespace Acronym
{
    public interface IStructuralEquatable {
        bool Equals(object other, System.Collections.IEqualityComparer comparer);

        int GetHashCode(System.Collections.IEqualityComparer comparer);
    }
}
