using System.Collections.Generic;
using UnityEngine;
using Utils.Collections;

namespace LearningLibrary.IL2CPP
{
    /// <summary>
    /// Generic shuffled collection class because il2cpp doesn't support all generics.
    /// </summary>
    sealed class ShuffledVector3Collection : ShuffledCollection<Vector3>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LearningLibrary.IL2CPP.ShuffledVector3Collection"/> class.
        /// </summary>
        /// <param name="collection">Collection.</param>
        /// <param name="allowDuplicates">Allow duplicates.</param>
        public ShuffledVector3Collection(IEnumerable<Vector3> collection, bool allowDuplicates = false) : base(collection, allowDuplicates) { }
    }
}
