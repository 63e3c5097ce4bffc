/*
 * Declares an empty MonoBehaviour component with no fields, methods or callbacks.
 */
using Audio;

using Accounts;

using AppSystem;


using LearningPath;

using LibraryContent;
using LibraryContent.Database;

using Profiles;

using UnityEngine;


using Screens;

namespace LearningLibrary
{
	public class DebugContent : MonoBehaviour
	{
	}
}
