/*
 * Internal tuple contract covering element count, comparer-driven hashing and formatting into a
 * StringBuilder.
 */
using System.Collections;
using System.Text;

namespace Acronym
{
    internal interface ITuple
    {
        string ToString(StringBuilder sb);

        int GetHashCode(IEqualityComparer comparer);

        int Size { get; }
    }
}
