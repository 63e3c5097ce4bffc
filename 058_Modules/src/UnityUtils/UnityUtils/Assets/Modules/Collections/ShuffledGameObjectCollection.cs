/*
 * Fixes the shuffled collection's element type to game objects and passes the given objects and
 * duplicates flag straight to the base constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils.Collections;

namespace Utils.Unity.Collections
{
    /// <summary>
    /// <para>A shuffled collection of game objects.</para>
    /// </summary>
    public sealed class ShuffledGameObjectCollection : ShuffledCollection<GameObject>
    {
        /// <summary>
        /// Omitting allowDuplicates passes false to the base.
        /// </summary>
        public ShuffledGameObjectCollection(IEnumerable<GameObject> collection, bool allowDuplicates = false) : base(collection, allowDuplicates) { }
    }
}
