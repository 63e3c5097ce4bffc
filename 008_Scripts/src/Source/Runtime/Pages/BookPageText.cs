/*
 * Holds one page text's narrator sentences in reading order. The setter replaces null with an
 * empty array, but the serialized field itself can still be null.
 */
using WelveTro.Narration;
using UnityEngine;

namespace WelveTro.Pages
{
    [DisallowMultipleComponent]
    [AddComponentMenu("SolvoVex/WelveTro/Book Page Text")]
    public sealed class BookPageText : MonoBehaviour
    {
        [Tooltip("The sentences of the text, in reading order.")]
        [SerializeField]
        private NarratorSentence[] sentences;

        #region Properties

        public NarratorSentence[] Sentences { get { return sentences; } set { sentences = value ?? new NarratorSentence[0]; } }

        #endregion
    }
}
