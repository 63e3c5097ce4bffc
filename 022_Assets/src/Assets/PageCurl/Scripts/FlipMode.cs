using UnityEngine;

namespace PageCurl
{
	// Determines the flipping mode of the book
	public enum FlipMode 
	{
		RightToLeft,
		LeftToRight
	}

    public interface ICompletionController
    {
        void StartFlipCompletion(Book book, FlipMode mode);
        void StartCancelCompletion(Book book, FlipMode mode);
    }
}
