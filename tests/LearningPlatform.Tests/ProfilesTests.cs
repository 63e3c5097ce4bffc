/*
 * Checks the profile store and its view models against disk and script-driven use: profiles added,
 * edited, selected and deleted must survive a restart of the store and show up in each view model.
 * Each test gets its own AccountScene through the scene field, whose Store hands out the listing,
 * data, persistence and selection parts the tests drive. Writes to disk go through Persistence
 * explicitly, and the restart in the first test reads them back through a fresh store. The
 * view-model tests call a setter such as SetProfileID before reading any property, since that call
 * binds the view model to a profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CalmScript;
using MVVM.ViewModel;
using Profiles;
using Profiles.MVVM;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one at a time, so tests sharing the engine's scene
    /// state never overlap.
    /// </summary>
    [Collection("Engine")]
    public class ProfilesTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets a scene of its own, and
        /// Dispose tears it down afterwards.
        /// </summary>
        readonly AccountScene scene = new AccountScene();

        public void Dispose()
        {
            scene.Dispose();
        }

        static Texture2D Photo(Color color)
        {
            // A 3 by 2 texture holds 6 pixels, which is why 6 copies of the colour fill it
            // exactly.
            var photo = new Texture2D(3, 2);
            photo.SetPixels(Enumerable.Repeat(color, 6).ToArray());
            // The single white pixel at (2, 1) makes the image non-uniform, so a read-back that
            // reordered or flipped pixels would fail the GetPixels32 comparisons.
            photo.SetPixel(2, 1, Color.white);
            return photo;
        }

        [Fact]
        public void TheStoreKeepsProfilesTheirDataPhotosAndTheSelectionAcrossARestartOneManagerAPath()
        {
            ProfilesManager store = scene.Store;
            // The manager is shared per folder: asking again for the persistent data path gives
            // back the scene's store, and another folder gets another manager.
            Assert.Same(store, ProfilesManager.GetProfileManager(Application.persistentDataPath));
            string otherFolder = Directory.CreateTempSubdirectory("profiles-").FullName;
            Assert.NotSame(store, ProfilesManager.GetProfileManager(otherFolder));
            // Directory.Delete without the recursive flag throws on a non-empty folder, so this
            // also requires that merely getting a manager writes nothing into its folder.
            Directory.Delete(otherFolder);

            // Ids start at 0 and go up, so the first two profiles are 0 and 1.
            int ari = store.Listing.AddProfile(), bo = store.Listing.AddProfile();
            Assert.Equal((0, 1), (ari, bo));
            store.Data.SetProfileName(ari, "Ari");
            store.Data.SetProfilePicture(ari, "fox");
            store.Data.SetAgeYears(ari, 2018);
            store.Data.SetGender(ari, 1);
            store.Data.SetCharacterIndex(ari, 4);
            store.Data.SetSelectedCourse(ari, "101");
            store.Data.SetSelectedSubject(ari, "reading");
            store.Data.SetProfileName(bo, "Bo");
            // Setting values on store.Data alone is not relied on to reach disk: each profile's
            // data, the photo bytes and the selection are written through Persistence so the
            // restart has files to read.
            Assert.True(store.Persistence.WriteData(ari, store.Data.GetProfileData(ari).ToBytes()));
            Assert.True(store.Persistence.WriteData(bo, store.Data.GetProfileData(bo).ToBytes()));
            Assert.True(store.Persistence.WritePhoto(ari, new byte[] { 1, 2, 3 }));
            Assert.True(store.Persistence.WriteSelectedProfile(bo));

            // The old store reference belongs to the scene before the restart, so the store is
            // fetched again from the scene.
            scene.Restart();
            store = scene.Store;
            // The listing's order is not part of the contract, only its ids, so they are sorted
            // before comparing.
            Assert.Equal(new[] { ari, bo }, store.Listing.Profiles.OrderBy(id => id));
            ProfilesData.ProfileData data = store.Data.GetProfileData(ari);
            Assert.Equal(("Ari", "fox", 2018, 1, 4, "101", "reading"), (data.Name, data.Picture, data.AgeYears, data.Gender, data.CharacterIndex, data.SelectedCourse, data.SelectedSubject));
            Assert.True(store.Persistence.TryGetProfilePhotoPath(ari, out string photoPath));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(photoPath));
            Assert.False(store.Persistence.ProfileHasPhoto(bo));
            Assert.Equal(bo, store.Selection.SelectedProfile);

            // Another persistence ID keeps files of its own: none of these, until the default ID is set again.
            store.Persistence.SetPersistenceID("other");
            // With no data files under that ID, ReadData gives null rather than throwing.
            Assert.Null(store.Persistence.ReadData(ari));
            store.Persistence.SetPersistenceID("default");
            Assert.Equal((true, bo), (store.Persistence.ReadData(ari) != null, store.Persistence.SelectedProfile));

            store.Listing.RemoveProfile(ari);
            // Removing an id that is no longer listed throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => store.Listing.RemoveProfile(ari));
            // Removing from the listing leaves the files in place; EraseData is what drops both
            // the data file and the photo.
            store.Persistence.EraseData(ari);
            Assert.Null(store.Persistence.ReadData(ari));
            Assert.False(store.Persistence.ProfileHasPhoto(ari));
            Assert.Equal(ari, store.Listing.AddProfile()); // the lowest free id again
            // Resetting the stored selection reports success and leaves -1 as the "none selected"
            // value.
            Assert.True(store.Persistence.ResetSelectedProfile());
            Assert.Equal(-1, store.Persistence.SelectedProfile);

            // Only profile data is read back from a data file.
            var stream = new MemoryStream();
#pragma warning disable SYSLIB0011
            // BinaryFormatter is obsolete (warning SYSLIB0011), so the warning is silenced just
            // around this call; a List<int> serializes fine but is not a profile's data.
            new BinaryFormatter().Serialize(stream, new List<int> { 1 });
#pragma warning restore SYSLIB0011
            // FromBytes gives null for bytes that deserialize to any other type.
            Assert.Null(ProfilesData.ProfileData.FromBytes(stream.ToArray()));
        }

        [Fact]
        public void HasProfilesBranchesOnTheStoreAndAScriptAddsAProfileThroughTheEditViewModel()
        {
            // Prefix of the view-model script node types used below.
            const string Nodes = "MVVM.ScriptNodes.";
            var host = new GameObject("Script Host");
            Text has = MvvmScene.Child<Text>("Has", host.transform);
            CalmScene.AddScreen("screen_A");
            CalmScene.AddScreen("screen_B");
            // On screen activation the graph asks whether any profile exists: the "true" port
            // writes "yes" into the Has text, while the "false" port creates an edit view model
            // configured with id -1 and runs AddProfile, ChangeName("Ari") and ConfirmChanges on
            // it, the Data links feeding the same view model into each of the three action nodes.
            Boot.Add(host, typeof(ScriptComponent), ("scriptAsset", new TextAsset(new ScriptDefinition()
                .Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent").Tails("activated")
                .Then("has", "Profiles.ScriptingNodes.HasProfilesAction", null, "true")
                .Then("yes", "TextSetText", ScriptDefinition.Ports("text", "Has", "text_2", "yes"))
                .Node("create", Nodes + "ViewModelCreateNode", ScriptDefinition.Ports("viewModelType", "Profiles.MVVM.ProfileEditViewModel", "config-SetProfileID:id", -1))
                .Flow("has", "create", "false").Tails("create")
                .Then("add", Nodes + "ViewModelExecuteActionNode", ScriptDefinition.Ports("action", "Void AddProfile()"))
                .Then("name", Nodes + "ViewModelExecuteActionNode", ScriptDefinition.Ports("action", "Void ChangeName(System.String)", "args-0", "Ari"))
                .Then("confirm", Nodes + "ViewModelExecuteActionNode", ScriptDefinition.Ports("action", "Void ConfirmChanges()"))
                .Data("create", "add", "viewModel", "viewModel").Data("create", "name", "viewModel", "viewModel")
                .Data("create", "confirm", "viewModel", "viewModel").ToString()) { name = "ProfilesScript" }));

            // With no profiles yet, the first activation takes the "false" branch, so profile 0 is
            // created, named and written to disk, and the text is left alone.
            CalmScene.Activate("screen_A");
            Assert.Equal(new[] { 0 }, scene.Store.Listing.Profiles);
            Assert.Equal("Ari", ProfilesData.ProfileData.FromBytes(scene.Store.Persistence.ReadData(0)).Name);
            Assert.NotEqual("yes", has.text);

            // The second activation finds profile 0 and takes the "true" branch, so the text
            // changes and no second profile is added.
            CalmScene.Activate("screen_B");
            Assert.Equal("yes", has.text);
            Assert.Single(scene.Store.Listing.Profiles);
        }

        [Fact]
        public void EditWithAPhotoWritesThePngThatTheEditAndPhotoViewModelsReadBack()
        {
            var edit = new ProfileEditViewModel();
            // Id -1 binds the view model to no profile, so AddProfile creates a new one, which
            // becomes the only id in the listing.
            edit.SetProfileID(-1);
            edit.AddProfile();
            int id = scene.Store.Listing.Profiles.Single();
            Assert.True(edit.IsEditing);
            // Confirming is not offered yet, before the new profile has a name.
            Assert.False(edit.ConfirmAvailable);
            edit.ChangeName("Ari");
            edit.ChangePicture("fox");
            // Age, gender and character index arrive as strings and are stored as integers, so
            // "2018" reads back as 2018.
            edit.ChangeAge("2018");
            edit.ChangeGender("1");
            edit.ChangeCharacterIndex("3");
            Texture2D photo = Photo(Color.red);
            edit.ChangePhoto(photo);
            edit.ConfirmChanges();
            Assert.False(edit.IsEditing);
            edit.CancelChanges(); // after a confirm there is nothing to undo
            Assert.Equal(new[] { id }, scene.Store.Listing.Profiles);
            ProfilesData.ProfileData data = ProfilesData.ProfileData.FromBytes(scene.Store.Persistence.ReadData(id));
            Assert.Equal(("Ari", "fox", 2018, 1, 3), (data.Name, data.Picture, data.AgeYears, data.Gender, data.CharacterIndex));

            var reopened = new ProfileEditViewModel();
            // A second view model bound to the same id reads everything back from the store: the
            // age as the string "2018", the photo with its 3 by 2 size and its pixels.
            reopened.SetProfileID(id);
            Assert.Equal(("Ari", "2018", true), (reopened.ProfileName, reopened.ProfileAge, reopened.ConfirmAvailable));
            Assert.Equal((3, 2), (reopened.ProfilePhoto.width, reopened.ProfilePhoto.height));
            Assert.Equal(photo.GetPixels32(), reopened.ProfilePhoto.GetPixels32());

            var photoViewModel = new ProfilePhotoViewModel();
            photoViewModel.SetProfileID(id);
            Assert.True(photoViewModel.HasPhotoTexture);
            Assert.Equal(photo.GetPixels32(), photoViewModel.PhotoTexture.GetPixels32());
            // A null texture followed by Save removes the stored photo rather than writing an
            // empty one.
            photoViewModel.SetPhotoTexture(null);
            photoViewModel.Save();
            Assert.False(scene.Store.Persistence.ProfileHasPhoto(id));
            photoViewModel.ResetPhoto();
            Assert.False(photoViewModel.HasPhotoTexture);

            // A profile added and then cancelled leaves the listing again.
            edit.AddProfile();
            Assert.Equal(2, scene.Store.Listing.Profiles.Count());
            // Cancelling before a confirm undoes the add, so only the confirmed profile is left.
            edit.CancelChanges();
            Assert.Equal(new[] { id }, scene.Store.Listing.Profiles);
        }

        [Fact]
        public void ListSelectionDataAndDeleteViewModelsFollowTheStore()
        {
            ProfilesManager store = scene.Store;
            int ari = store.Listing.AddProfile(), bo = store.Listing.AddProfile();
            store.Data.SetProfileName(ari, "Ari");
            store.Data.SetProfileName(bo, "Bo");
            Transform entries = new GameObject("Entries").transform;
            var list = new ProfileListViewModel();
            // The list builds one entry per profile under the given parent once it has both parent
            // and prefab; each entry is named "profile_" plus its position and carries the
            // profile's id as its "ProfileID" payload.
            list.SetProfileEntryParent(entries);
            list.SetProfileEntryPrefab(new GameObject("Entry"));
            var payloads = Enumerable.Range(0, entries.childCount).Select(i => entries.GetChild(i))
                .ToDictionary(entry => entry.name, entry => entry.GetComponent<ViewModelPayload>().GetPayload("ProfileID"));
            Assert.Equal(new Dictionary<string, object> { ["profile_0"] = ari, ["profile_1"] = bo }, payloads);

            var selection = new ProfileSelectionViewModel();
            Assert.False(selection.HasSelectedProfile);
            // Selecting changes the view model only: HasSavedSelection stays false and disk is
            // untouched until Save.
            selection.SelectProfile(bo);
            Assert.Equal((bo, true, false), (selection.SelectedProfileID, selection.HasSelectedProfile, selection.HasSavedSelection));
            selection.Save();
            Assert.True(selection.HasSavedSelection);
            Assert.Equal(bo, store.Persistence.SelectedProfile);

            var data = new ProfileDataViewModel();
            data.SetProfileID(bo);
            // For bo, whose id is 1, Identifier reads "#1"; Name follows the store live, so a
            // rename through store.Data shows at once.
            Assert.Equal(("#1", "Bo"), (data.Identifier, data.Name));
            store.Data.SetProfileName(bo, "Bea");
            Assert.Equal("Bea", data.Name);

            var delete = new ProfileDeleteViewModel();
            // With confirmation required, DeleteProfile only arms the delete and waits; the
            // profile stays listed until ConfirmDeleteProfile.
            delete.SetRequireConfirm(true);
            delete.SelectProfileID(bo);
            Assert.True(delete.CanDelete);
            delete.DeleteProfile();
            Assert.True(delete.WaitingForConfirm);
            Assert.Contains(bo, store.Listing.Profiles);
            delete.ConfirmDeleteProfile();
            // After a confirmed delete the profile's data is gone from the store, and with no
            // profile chosen CanDelete turns false.
            Assert.Equal((true, false, false), (delete.DeleteSuccessful, delete.WaitingForConfirm, delete.CanDelete));
            Assert.Equal(new[] { ari }, store.Listing.Profiles);
            Assert.Null(store.Data.GetProfileData(bo));
            // The list drops the deleted profile's entry only after a frame has run.
            Engine.RunFrames(1);
            Assert.Equal(new[] { "profile_0" }, Enumerable.Range(0, entries.childCount).Select(i => entries.GetChild(i).name));

            // Deselecting and saving stores -1, the same "none selected" value that
            // ResetSelectedProfile leaves.
            selection.Deselect();
            selection.Save();
            Assert.Equal((false, -1), (selection.HasSelectedProfile, store.Persistence.SelectedProfile));
        }
    }
}
