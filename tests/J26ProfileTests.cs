/*
 * Exercises the profile manager's files under ProfilesPath: one .profile file per player profile
 * and a profiles.collection file. Restart destroys the previous manager and waits one frame before
 * adding a new one. Without that frame the old instance would still exist, because Destroy only
 * takes effect at the end of the frame. A second test overwrites a profile file with a serialized
 * object whose type the manager's binder refuses. It expects that profile to be reported as
 * corrupted and dropped.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Belmera.Common.Profiles;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J26ProfileTests : SceneTest
    {
        private static ProfileManager Restart(ProfileManager previous = null)
        {
            if (previous != null)
            {
                Object.Destroy(previous.gameObject);
                Frames(1);
            }

            return new GameObject("Profiles").AddComponent<ProfileManager>();
        }

        private string[] ProfileFiles() =>
            Directory.GetFiles(ProfileManager.ProfilesPath, "*.profile").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray();

        [Fact]
        public void J26_profiles_created_switched_renamed_deleted_and_loaded_back_on_a_new_start()
        {
            // A static flag that survives between tests, so it is reset before the run.
            ProfileManager.CurrentProfileCorrupted = false;
            ProfileManager profiles = Restart();
            profiles.SetActiveProfile<PlayerProfile>("Ann");
            profiles.GetActiveProfile<PlayerProfile>().MusicVolume = 0.3f;
            profiles.GetActiveProfile<PlayerProfile>().SavePersistentResourceCount("Gold", 5f);
            profiles.SetActiveProfile<PlayerProfile>("Bob");
            // Ann has a file because she was saved when Bob became active. Bob has no file yet.
            Assert.Equal(new[] { "Ann" }, ProfileFiles());
            profiles.RenameActiveProfile("Ben");
            profiles.SetActiveProfile<PlayerProfile>("Ann");
            Assert.Equal(5f, profiles.GetActiveProfile<PlayerProfile>().GetPersistentResourceCount("Gold"));
            profiles.SetActiveProfile<PlayerProfile>("Cid");
            // Cid is deleted while active. Ann becomes active again, and Cid never reaches the
            // disk.
            profiles.DeleteProfile<PlayerProfile>("Cid");
            Assert.Equal("Ann", profiles.ActiveProfileName);
            // Bob's file exists under his new name, Ben.
            Assert.Equal(new[] { "Ann", "Ben" }, ProfileFiles());

            profiles = Restart(profiles);
            Assert.Equal(new[] { "Ann", "Ben" }, profiles.GetProfileNames());
            PlayerProfile ann = profiles.GetActiveProfile<PlayerProfile>();
            // After the restart Ann is active again, with her music volume 0.3, the default sound
            // volume 1 and her 5 gold.
            Assert.Equal("Ann 0.3 1 5", $"{ann.PlayerName} {ann.MusicVolume} {ann.SoundVolume} {ann.GetPersistentResourceCount("Gold")}");
            Assert.False(ProfileManager.CurrentProfileCorrupted);

            profiles.DeleteProfile<PlayerProfile>("Ben");
            profiles.DeleteProfile<PlayerProfile>("Ann");
            Assert.Null(profiles.GetActiveProfile<PlayerProfile>());
            Assert.Empty(ProfileFiles());
            string collection = Path.Combine(ProfileManager.ProfilesPath, "profiles.collection");
            // The collection file is removed, so the restart that follows shows the manager writes
            // it again when it starts.
            File.Delete(collection);
            Restart(profiles);
            Assert.True(File.Exists(collection));
        }

        [Fact]
        public void J26_a_profile_file_naming_a_type_the_binder_refuses_is_dropped_and_reported()
        {
            ProfileManager profiles = Restart();
            profiles.SetActiveProfile<PlayerProfile>("Ann");
            profiles.SetActiveProfile<PlayerProfile>("Eve");
            Object.Destroy(profiles.gameObject);
            Frames(1);
            // Eve's file is replaced with a BinaryFormatter payload holding an ArrayList, a type
            // the binder refuses.
            using (FileStream file = File.Create(Path.Combine(ProfileManager.ProfilesPath, "Eve.profile")))
            {
                new BinaryFormatter().Serialize(file, new ArrayList { "Eve" });
            }

            profiles = Restart();
            // Eve was the active profile, so the failed load marks the current profile as
            // corrupted and records its name. It leaves no active profile and removes Eve from
            // both the names and the files.
            Assert.True(ProfileManager.CurrentProfileCorrupted);
            Assert.Equal("Eve", ProfileManager.CorruptedProfileName);
            Assert.Null(profiles.GetActiveProfile<PlayerProfile>());
            Assert.Equal(new[] { "Ann" }, profiles.GetProfileNames());
            Assert.Equal(new[] { "Ann" }, ProfileFiles());
            // Reset so the static flag does not leak into other tests.
            ProfileManager.CurrentProfileCorrupted = false;
        }
    }
}
