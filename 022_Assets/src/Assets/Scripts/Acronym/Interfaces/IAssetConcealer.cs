/*
 * Exposes a sequence of asset path strings that the implementer conceals.
 */
using System.Collections.Generic;

namespace Acronym {
    public interface IAssetConcealer {
        IEnumerable<string> ConcealedAssetPaths { get; }
    }
}
