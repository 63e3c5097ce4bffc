/*
 * Exposes a profile's photo as bindable data: a texture and a flag saying whether one is present.
 * Choosing a profile ID loads its stored photo file into a texture created here. Actions can
 * replace that texture in memory, reload the stored one, or save the current one. Values are
 * published through DataContext.SetValue under the property names. The class tracks whether it
 * created the current texture so that only those textures are destroyed.
 */
using System.IO;
using MVVM.Actions;
using MVVM.Data;
using MVVM.ViewModel;
using UnityEngine;

namespace Profiles.MVVM
{
    public class ProfilePhotoViewModel : ViewModel
    {
        /// <summary>
        /// Boolean indicating if any photo texture exists for configured profile ID.
        /// </summary>
        [Data ("Has photo texture", "Boolean indicating if any photo texture exists for configured profile ID.")]
        public bool HasPhotoTexture { get; internal set; }

        /// <summary>
        /// Instance of profile photo texture for the configured profile ID.
        /// </summary>
        [Data ("Photo Texture", "Instance of profile photo texture for the configured profile ID.")]
        public Texture2D PhotoTexture {
            get { return photoTexture; }
            internal set { photoTexture = value; }
        }


        /// <summary>
        /// -1 means no profile is selected: Save returns without doing anything and loading
        /// publishes no photo.
        /// </summary>
        private int profileID = -1;

        /// <summary>
        /// True only while the current texture was created here from a stored file, so textures
        /// handed in by callers are never destroyed by this class.
        /// </summary>
        private bool ownPhotoTexture;

        private Texture2D photoTexture;
        
		public ProfilePhotoViewModel ()
		{
		}


        public void SetProfileID (int profileID)
        {
            // Passing the current ID again skips reloading, so a texture set with SetPhotoTexture
            // but not yet saved is kept.
            if (this.profileID != profileID) {
                this.profileID = profileID;
    
                AcquirePhotoTextureInstance ();
            }
        }



        [Action ("Reset photo", "Reset the photo texture for currently selected profile. Call this action if 'Set photo texture' has been used. This will restore the photo to the default photo.")]
        public void ResetPhoto ()
        {
            AcquirePhotoTextureInstance ();
        }


        [Action ("Set photo texture", "Set photo texture for currently selected profile. Texture is not saved persistently until 'Save' action is executed.")]
        public void SetPhotoTexture (Texture2D photoTexture)
        {
            // Returning on the same instance matters: otherwise an owned texture would be
            // destroyed and then published again.
            if (photoTexture == this.photoTexture) {
                return;
            }

            // destroy prior own texture
            if (this.photoTexture != null && ownPhotoTexture) {
                Object.Destroy (this.photoTexture);
                ownPhotoTexture = false;
            }

            // The caller's texture is published without being marked as owned.
            DataContext.SetValue<Texture2D> ("PhotoTexture", photoTexture);
            DataContext.SetValue<bool> ("HasPhotoTexture", (photoTexture != null));
        }


        [Action ("Save", "Save the current photo texture persistently.")]
        public void Save ()
        {
            if (profileID == -1) {
                return;
            }

            ProfilesManager manager = ProfilesManager.GetProfileManager (UnityEngine.Application.persistentDataPath);
            
            ProfilesPersistence persistence = manager.Persistence;
            
            // A null texture erases the stored photo instead of writing one, so setting null and
            // saving removes the profile's photo.
            if (photoTexture != null) {
                byte[] textureData = photoTexture.EncodeToPNG ();
                persistence.WritePhoto (profileID, textureData);

            } else {
                persistence.ErasePhoto (profileID);
            }
        }


        private void AcquirePhotoTextureInstance ()
        {
            // destroy previous owned texture
            if (photoTexture != null && ownPhotoTexture) {
                Object.Destroy (photoTexture);
            }
            // Cleared before loading so a failed or skipped load never leaves a stale ownership
            // flag.
            ownPhotoTexture = false;

            if (profileID != -1) {
                Texture2D texture = null;
                string photoPath = "";

                ProfilesManager manager = ProfilesManager.GetProfileManager (UnityEngine.Application.persistentDataPath);

                ProfilesPersistence persistence = manager.Persistence;
                if (persistence.TryGetProfilePhotoPath (profileID, out photoPath)) {
                    // The 2x2 size is only a starting size; LoadImage resizes the texture to the
                    // decoded image.
                    texture = new Texture2D (2, 2);
                    ownPhotoTexture = true;

                    try {
                        byte[] textureData = File.ReadAllBytes (photoPath);
                        texture.LoadImage (textureData);

                    } catch (System.Exception) {
                        // On a read failure, the texture is destroyed and null is published, so
                        // HasPhotoTexture becomes false.
                        Debug.LogFormat ("failed loading texture: {0}", photoPath);

                        Object.Destroy (texture);
                        ownPhotoTexture = false;

                        texture = null;
                    }
                }
                
                DataContext.SetValue<Texture2D> ("PhotoTexture", texture);
                DataContext.SetValue<bool> ("HasPhotoTexture", (texture != null));

            } else {
                // no profile - reset photo
                DataContext.SetValue<Texture2D> ("PhotoTexture", null);
                DataContext.SetValue<bool> ("HasPhotoTexture", false);
            }
        }
    }
}
