/*
 * Pushes the sprites set in the Unity inspector into the shared IconManager from
 * ContentApplication when the component awakes, so that curriculum subjects, courses and content
 * fall back to these icons. A sprite left empty is skipped, which keeps whatever default the
 * IconManager already had. Each ContentIconOverride then assigns an icon to one media type, or to
 * one sub-type of it, and the overrides are applied in array order.
 */
namespace LibraryContent
{
   using UnityEngine;

   [AddComponentMenu("SolvoVex/Library Content/Curriculum Default Icons")]
   public sealed class CurriculumDefaultIcons : MonoBehaviour
   {
      [Tooltip("The default subject icon sprite.")]
      [SerializeField]
      private Sprite defaultSubjectIcon;

      [Tooltip("The default course icon sprite.")]
      [SerializeField]
      private Sprite defaultCourseIcon;

      [Tooltip("The default content icon sprite.")]
      [SerializeField]
      private Sprite defaultContentIcon;

      [Tooltip("Override rules for default content icons.")]
      [SerializeField]
      private ContentIconOverride[] overrideDefaultContentIcons;

      public Sprite DefaultSubjectIcon
      {
         get { return defaultSubjectIcon; }
         set { defaultSubjectIcon = value; }
      }

      public Sprite DefaultCourseIcon
      {
         get { return defaultCourseIcon; }
         set { defaultCourseIcon = value; }
      }

      public Sprite DefaultContentIcon
      {
         get { return defaultContentIcon; }
         set { defaultContentIcon = value; }
      }

      public ContentIconOverride[] OverrideDefaultContentIcons
      {
         get { return overrideDefaultContentIcons; }
         set { overrideDefaultContentIcons = value; }
      }

      /// <summary>
      /// Applying in Awake means the defaults are in place before other components' Start methods
      /// run. ContentApplication.IconManager must already exist at that point.
      /// </summary>
      private void Awake()
      {
         ApplyDefaults();
      }

      private void ApplyDefaults()
      {
         // The manager is read once and reused for every assignment below.
         IconManager iconManager = ContentApplication.IconManager;

         // Subject and course.
         if (defaultSubjectIcon != null)
         {
            iconManager.DefaultSubjectIcon = defaultSubjectIcon;
         }
         if (defaultCourseIcon != null)
         {
            iconManager.DefaultCourseIcon = defaultCourseIcon;
         }

         // Default content icon.
         if (defaultContentIcon != null)
         {
            iconManager.DefaultContentIcon = defaultContentIcon;
         }

         // Content overrides.
         if (overrideDefaultContentIcons != null)
         {
            for (int i = 0; i < overrideDefaultContentIcons.Length; i++)
            {
               ContentIconOverride contentOverride = overrideDefaultContentIcons[i];
               // A sub-type is only used when it is zero or more and the media type supports
               // sub-types. For example, Activity with sub-type 3 sets a sub-type icon, while
               // Activity with -1, or any other media type with 3, sets the icon for the whole
               // media type.
               if (contentOverride.MediaSubType < 0 || !HasMediaSubType(contentOverride.MediaType))
               {
                  iconManager.SetDefaultContentMediaIcon(contentOverride.MediaType, contentOverride.Sprite);
               }
               else
               {
                  iconManager.SetDefaultContentMediaSubIcon(contentOverride.MediaType, contentOverride.MediaSubType, contentOverride.Sprite);
               }
            }
         }
      }

      /// <summary>
      /// Only Activity and Storybook are treated as having sub-types. Any other media type ignores
      /// its override's sub-type value.
      /// </summary>
      private static bool HasMediaSubType(Database.MediaType mediaType)
      {
         return mediaType == Database.MediaType.Activity || mediaType == Database.MediaType.Storybook;
      }

      /// <summary>
      /// One inspector-editable override rule, made of a media type, an optional sub-type (-1 for
      /// none) and the sprite to use.
      /// </summary>
      [System.Serializable]
      public class ContentIconOverride
      {
         [Tooltip("The content media type.")]
         [SerializeField]
         private Database.MediaType mediaType;

         [Tooltip("The content media sub type. Minus one means that sub-type is ignored.")]
         [SerializeField]
         private int mediaSubType;

         [Tooltip("The content default icon sprite.")]
         [SerializeField]
         private Sprite sprite;

         public Database.MediaType MediaType
         {
            get { return mediaType; }
            set { mediaType = value; }
         }

         public int MediaSubType
         {
            get { return mediaSubType; }
            set { mediaSubType = value; }
         }

         public Sprite Sprite
         {
            get { return sprite; }
            set { sprite = value; }
         }

         /// <summary>
         /// Creates a rule for the whole media type by storing -1 as the sub-type.
         /// </summary>
         public ContentIconOverride(Database.MediaType mediaType, Sprite sprite)
         {
            this.mediaType = mediaType;
            this.mediaSubType = -1; // No subtype.
            this.sprite = sprite;
         }

         public ContentIconOverride(Database.MediaType mediaType, int mediaSubType, Sprite sprite)
         {
            this.mediaType = mediaType;
            this.mediaSubType = mediaSubType;
            this.sprite = sprite;
         }

         /// <summary>
         /// Shortcut for activity sub-types: fixes the media type to Activity and stores the enum's
         /// integer value as the sub-type.
         /// </summary>
         public ContentIconOverride(Database.ActivityMediaSubType activityMediaSubType, Sprite sprite)
         {
            this.mediaType = Database.MediaType.Activity;
            this.mediaSubType = (int)activityMediaSubType;
            this.sprite = sprite;
         }
      }
   }
}
