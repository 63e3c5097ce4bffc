using Audio;

using Accounts;

using AppSystem;

using Graphics.Effects;

using LearningPath;

using LibraryContent;
using LibraryContent.Database;
using LibraryContent.Collections;

using Profiles;

using UnityEngine;

using UI;

using Screens;
using Screens.Layouts;

namespace LearningLibrary
{
	public class DebugContent : MonoBehaviour
	{
	}
}
