/*
 * Stores player profiles as binary-serialized files named <name>.profile under ProfilesPath, plus
 * a profiles.collection file holding the list of names and the active name. ProfilesPath must be
 * set before Init, which loads the collection, reconciles it with the profile files on disk and
 * loads the active profile. OnDestroy saves both back. Each read goes through a binder that limits
 * which types a file may contain, and a profile that fails to load is deleted and reported through
 * the static corruption fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Belmera.Utils.Singleton;

namespace Belmera.Common.Profiles
{
    public class ProfileManager : ApplicationSingleton<ProfileManager>
    {
        /// <summary>
        /// Set when a profile file fails to load; this class never clears them.
        /// </summary>
        public static bool CurrentProfileCorrupted;
        public static string CorruptedProfileName;

        private static string _profilesPath;

        private string _profileCollectionPath;

        private ProfileCollection _profileCollection;

        private PlayerProfile _activeProfile;

        //
        // Properties
        //

        public string ActiveProfileName => _profileCollection.ActiveProfileName;

        public static string ProfilesPath
        {
            get => _profilesPath;
            set => _profilesPath = value;            
        }

        //
        // Class impl
        //

        protected override void Init()
        {
            // Path.Combine throws on a null path, so ProfilesPath has to be assigned before this
            // singleton initializes.
            _profileCollectionPath = Path.Combine(_profilesPath, "profiles.collection");
            LoadProfileCollection();            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_activeProfile != null)
            {
                SaveActiveProfile();
            }
            SaveProfileCollection();
        }

        /// <summary>
        /// Get the list of stored player profile names.
        /// </summary>
        public List<string> GetProfileNames()
        {
            // Returns the collection's own list rather than a copy, so any changes the caller
            // makes alter the stored names.
            return _profileCollection.ProfileNames;
        }

        /// <summary>
        /// Set the active player profile (and create it if it does not exist).
        /// </summary>
        public void SetActiveProfile<TPlayerProfile>(string profileName)
            where TPlayerProfile : PlayerProfile, new()
        {
            // Saving first keeps the outgoing profile's changes before _activeProfile is replaced.
            // Choosing the name that is already active saves that profile and then reloads it from
            // its file.
            if (_activeProfile != null)
            {
                SaveActiveProfile();
            }

            _profileCollection.ActiveProfileName = profileName;
            
            // A new name creates a profile that exists only in memory until the next
            // SaveActiveProfile, on the next switch or on destroy. An existing name is loaded from
            // its file. If that file fails to deserialize, the name is removed from the list and
            // no profile is active, although ActiveProfileName still holds that name.
            if (!_profileCollection.ProfileNames.Contains(profileName))
            {
                // Does not exist: create it
                _activeProfile = new TPlayerProfile
                {
                    PlayerName = profileName
                };

                _profileCollection.ProfileNames.Add(profileName);
            }
            else
            {
                // Exists: load it
                LoadActiveProfile();
            }

            SaveProfileCollection();
        }

        /// <summary>
        /// Get the current active profile.
        /// </summary>
        public TPlayerProfile GetActiveProfile<TPlayerProfile>()
            where TPlayerProfile : PlayerProfile
        {
            // Returns null when no profile is active or when the active profile is not a
            // TPlayerProfile.
            return _activeProfile as TPlayerProfile;
        }

        /// <summary>
        /// Rename the currently selected profile, the current profile will be set to the new one.
        /// </summary>
        public void RenameActiveProfile(string profileName)
        {
            // Requires an active profile whose name is in the list. The old file is deleted now,
            // but the renamed profile is written only on the next save, and the collection is not
            // saved here.
            File.Delete(Path.Combine(_profilesPath, _activeProfile.PlayerName + ".profile"));

            _profileCollection.ProfileNames[_profileCollection.ProfileNames.IndexOf(_activeProfile.PlayerName)] = profileName;

            _activeProfile.PlayerName = profileName;

            _profileCollection.ActiveProfileName = profileName;
        }

        /// <summary>
        /// Deletes a player profile and, if it was active, sets the first remaining profile as active (none when no profile remains).
        /// </summary>
        public void DeleteProfile<TPlayerProfile>(string profileName)
            where TPlayerProfile : PlayerProfile, new()
        {
            // The name is removed first so that SetActiveProfile chooses among the remaining
            // profiles.
            _profileCollection.ProfileNames.Remove(profileName);

            if (_profileCollection.ActiveProfileName == profileName)
            {
                if (_profileCollection.ProfileNames.Count > 0)
                {
                    // This call saves the outgoing, deleted profile back to its file, which is why
                    // the file deletion comes last.
                    SetActiveProfile<TPlayerProfile>(_profileCollection.ProfileNames[0]);
                }
                else
                {
                    _profileCollection.ActiveProfileName = null;
                    _activeProfile = null;
                }
            }

            // Deleting a profile that is not active leaves the active profile and the collection
            // file as they are until the next save.
            File.Delete(Path.Combine(_profilesPath, profileName + ".profile"));
        }

        //
        // File handling
        //

        /// <summary>
        /// Load the currently selected player profile from its file.
        /// </summary>
        private void LoadActiveProfile()
        {
            var profileFilePath = Path.Combine(_profilesPath, _profileCollection.ActiveProfileName + ".profile");
            // The file is opened outside the try, so a missing file throws to the caller.
            // LoadProfileCollection keeps only names that have a file.
            var profileFile = File.Open(profileFilePath, FileMode.Open);
            try
            {
                var formatter = new BinaryFormatter
                {
                    Binder = new VersionDeserializationBinder()
                };
                
                // A payload of a different type gives null here rather than throwing an exception.
                _activeProfile = formatter.Deserialize(profileFile) as PlayerProfile;
                profileFile.Close();
            }
            catch (Exception)
            {
                // On any failure, the file and its name are removed and the corruption fields
                // record which profile was lost.
                CorruptedProfileName = _profileCollection.ActiveProfileName;
                profileFile.Close();
                File.Delete(profileFilePath);
                _profileCollection.ProfileNames.Remove(_profileCollection.ActiveProfileName);
                _activeProfile = null;
                CurrentProfileCorrupted = true;
            }
        }

        /// <summary>
        /// Save the currently selected player profile to its file.
        /// </summary>
        private void SaveActiveProfile()
        {
            // FileMode.Create overwrites any existing file. Errors are not caught here, unlike in
            // SaveProfileCollection.
            using var profileFile = File.Open(Path.Combine(_profilesPath, _activeProfile.PlayerName + ".profile"), FileMode.Create);
            var formatter = new BinaryFormatter
            {
                Binder = new VersionDeserializationBinder()
            };
            
            formatter.Serialize(profileFile, _activeProfile);
            profileFile.Close();
        }

        private void SaveProfileCollection()
        {
            try
            {
                using var profileCollectionFile = File.Open(_profileCollectionPath, FileMode.Create);
                var formatter = new BinaryFormatter
                {
                    Binder = new VersionDeserializationBinder()
                };

                formatter.Serialize(profileCollectionFile, _profileCollection);
                profileCollectionFile.Close();
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogException(exception);
            }
        }

        private void LoadProfileCollection()
        {
            // If the directory is missing, it is created and nothing is read, which leaves an
            // empty collection.
            if (!Directory.Exists(_profilesPath))
            {
                Directory.CreateDirectory(_profilesPath);
            }
            else if (File.Exists(_profileCollectionPath))
            {
                var profileCollectionFile = File.Open(_profileCollectionPath, FileMode.Open);
                try
                {
                    var formatter = new BinaryFormatter
                    {
                        Binder = new VersionDeserializationBinder()
                    };

                    _profileCollection = formatter.Deserialize(profileCollectionFile) as ProfileCollection;
                    profileCollectionFile.Close();
                }
                catch (Exception)
                {
                    profileCollectionFile.Close();
                    // An unreadable collection file is deleted, and a new empty collection is
                    // created below.
                    File.Delete(_profileCollectionPath);
                }
            }

            if (_profileCollection == null)
            {
                _profileCollection = new ProfileCollection();
            }

            // Reconciles the stored list with the .profile files on disk: names without a file are
            // dropped and unlisted files are appended. For example, the list [A, B] with files B
            // and C becomes [B, C].
            var profileFiles = Directory.GetFiles(_profilesPath, "*.profile").Select(Path.GetFileNameWithoutExtension).ToList();
            _profileCollection.ProfileNames.RemoveAll(p => !profileFiles.Contains(p));
            _profileCollection.ProfileNames.AddRange(profileFiles.Where(p => !_profileCollection.ProfileNames.Contains(p)));

            if (!_profileCollection.ProfileNames.Contains(_profileCollection.ActiveProfileName))
            {
                // If the active name no longer has a file, the active profile falls back to the
                // first one, or to null when no profiles exist.
                _profileCollection.ActiveProfileName = _profileCollection.ProfileNames.Count > 0 ? _profileCollection.ProfileNames[0] : null;
            }

            if (!string.IsNullOrEmpty(_profileCollection.ActiveProfileName))
            {
                LoadActiveProfile();
            }
        }

        //
        // Nested types
        //

        private sealed class VersionDeserializationBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves each serialized type against the running assembly first, then against the
            /// assembly named in the stream. Any type that is unknown or not allowed causes a
            /// SerializationException, which the load methods treat as a corrupted file.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(typeName))
                {
                    return null;
                }

                var requestedAssemblyName = assemblyName;
                // Trying the executing assembly first lets a stream that names a different
                // assembly identity still bind to the types loaded now.
                assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

                var type = Type.GetType($"{typeName}, {assemblyName}") ?? Type.GetType($"{typeName}, {requestedAssemblyName}");

                if (type == null || !IsAllowedType(type))
                {
                    throw new SerializationException($"Type '{typeName}' is not allowed in a profile file.");
                }

                return type;
            }

            /// <summary>
            /// Allows primitives, enums, value types, strings and types from this assembly. Arrays
            /// are allowed when their element type is allowed. Generics are allowed when they come
            /// from System.Collections.Generic, Nullable or this assembly and all their type
            /// arguments are allowed. Delegates are rejected, so List&lt;string&gt; passes but
            /// Dictionary&lt;string, Action&gt; fails on Action.
            /// </summary>
            private static bool IsAllowedType(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowedType(type.GetElementType());
                }

                if (typeof(Delegate).IsAssignableFrom(type))
                {
                    return false;
                }

                if (type.IsGenericType)
                {
                    var definition = type.GetGenericTypeDefinition();
                    var definitionAllowed = definition == typeof(Nullable<>)
                        || definition.Namespace == "System.Collections.Generic"
                        || definition.Assembly == System.Reflection.Assembly.GetExecutingAssembly();

                    return definitionAllowed && type.GetGenericArguments().All(IsAllowedType);
                }

                return type.IsPrimitive
                    || type.IsEnum
                    || type.IsValueType
                    || type == typeof(string)
                    || type.Assembly == System.Reflection.Assembly.GetExecutingAssembly();
            }
        }
    }
}
