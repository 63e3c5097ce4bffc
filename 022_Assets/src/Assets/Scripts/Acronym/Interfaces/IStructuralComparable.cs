/*
 * Declares a comparison against another object that uses a supplied IComparer.
 */
namespace Acronym
{
    public interface IStructuralComparable
    {
        int CompareTo(object other, System.Collections.IComparer comparer);
    }
}
