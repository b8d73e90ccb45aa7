/*
 * Loads localized strings and images from the StreamingAssets Localization folder into static
 * state shared by every caller. LoadLocale picks a language, reads that language's locale.csv
 * (falling back to English, then to Default), and builds a Locale. It then starts LoadImages to
 * fill the same Locale with PNG sprites, and raises LocalizationEvents for the loaded strings and
 * for each loaded image. The language actually loaded is saved to PlayerPrefs under "Languege",
 * and later calls made without a language read it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Common.Localization
{
    [ExecuteInEditMode]
    public class LocalizationManager : ApplicationSingleton<LocalizationManager>
    {
        public static bool IsInited { get; private set; }

        private const string LocalizationPath = "Localization";
        /// <summary>
        /// LoadLocale assigns the same Locale to _currentLocale and loadedLocale. The runtime
        /// getters read _currentLocale and the editor helpers read loadedLocale.
        /// </summary>
        private static Locale _currentLocale;

        private static Tuple<string, Locale> localeTuple;
        private static SystemLanguage _currentLanguege;
        private static Locale loadedLocale;


        public static SystemLanguage CurrentLanguege
        {
            get => _currentLanguege;
            // Every assignment also writes PlayerPrefs, so a fallback language chosen during
            // loading is the one loaded by default on the next run.
            private set
            {
                _currentLanguege = value;
                PlayerPrefs.SetString("Languege", value.ToString());
            }
        }

        protected override void Init()
        {
            StartCoroutine(LoadLocale());
        }

        public static IEnumerator LoadLocale(SystemLanguage language=SystemLanguage.Unknown)
        {
            SystemLanguage SysLang;


            // Unknown means no language was requested. In that case the saved PlayerPrefs value is
            // used if it parses as a SystemLanguage name; otherwise the device language is used.
            // For example, a saved "French" loads French.
            if (language== SystemLanguage.Unknown)
            {
                if (PlayerPrefs.HasKey("Languege"))
                {
                    if (!Enum.TryParse(PlayerPrefs.GetString("Languege"), out SysLang))
                    {
                        SysLang = Application.systemLanguage;
                    }
                }
                else
                {
                    SysLang = Application.systemLanguage;
                }
            }
            else
            {
                SysLang = language;
            }

            var localizationPath = @"file://" + Path.Combine(Application.streamingAssetsPath, LocalizationPath);
            if (Application.platform == RuntimePlatform.Android)
            {
                localizationPath = "jar:file://" + Application.dataPath + "!/assets/" + LocalizationPath;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                localizationPath = @"file://" + Path.Combine(Application.streamingAssetsPath, LocalizationPath);
            }

            var localeDir = Path.Combine(localizationPath, SysLang.ToString());

            string localeFilePath = Path.Combine(localeDir, "locale.csv");

            var localeFile = new WWW(localeFilePath);

            yield return localeFile;

            if (!string.IsNullOrEmpty(localeFile.error))
            {
                // Load default language
                localeDir = Path.Combine(localizationPath, SystemLanguage.English.ToString());
                localeFilePath = Path.Combine(localeDir, "locale.csv");
                localeFile = new WWW(localeFilePath);
                yield return localeFile;

                // If English also fails, the Default folder is loaded and the language is recorded
                // as Unknown, whether or not that last load succeeds. LoadImages later maps
                // Unknown back to the Default folder.
                if (!string.IsNullOrEmpty(localeFile.error))
                {
                    localeDir = Path.Combine(localizationPath, "Default");
                    localeFilePath = Path.Combine(localeDir, "locale.csv");
                    localeFile = new WWW(localeFilePath);
                    yield return localeFile;

                    SysLang = SystemLanguage.Unknown;
                }
                else
                {
                    SysLang = SystemLanguage.English;
                }
            }

            CurrentLanguege = SysLang;

            // Each line is split at semicolons into key and value. Lines without a semicolon or
            // with an empty key are skipped, and only the second column is kept, so
            // "title;Hello;x" maps title to Hello.
            var lines = Regex.Split(localeFile.text, "\r\n|\r|\n");

            string duplicatedkeysMessage = "";
            var localeConnectionsDictionary = new Dictionary<string, string>();
            foreach (var line in lines)
            {
                var columns = line.Split(';');
                if (columns.Length > 1)
                {
                    if (columns[0] == "")
                        continue;


                    // The first occurrence of a key wins. Later duplicates are gathered into one
                    // message such as "a; b; ", which is logged once after parsing.
                    if (localeConnectionsDictionary.ContainsKey(columns[0]))
                    {
                        duplicatedkeysMessage += columns[0];
                        duplicatedkeysMessage += "; ";
                    }
                    else
                    {
                        localeConnectionsDictionary.Add(columns[0], columns[1]);
                    }
                }
            }

            if (duplicatedkeysMessage.Length > 0)
            {
                Debug.LogError("Duplicates found: " + duplicatedkeysMessage);
            }


            localeTuple = new Tuple<string, Locale>(localeDir, new Locale(SysLang, localeConnectionsDictionary));


            // This must be set before LoadImages starts, because the image loader adds its sprites
            // to _currentLocale.Images.
            _currentLocale = localeTuple.Item2;

            // A static method has no MonoBehaviour of its own to run a coroutine, so image loading
            // is started on the SceneSingleton instance. It keeps running after this coroutine
            // ends, so strings are usable and IsInited is true before any image has loaded.
            SceneSingleton<LocalizationManager>.Instance.StartCoroutine(LoadImages());

            loadedLocale = localeTuple.Item2;
            
            IsInited = true;

            // StringsLoaded is raised only in play mode, since this class also runs in the editor.
            if (Application.isPlaying)
            {
                SceneSingleton<Events.EventManager>.Instance.DispatchEvent(
                    new LocalizationEvent(LocalizationEventType.StringsLoaded));
            }
            yield return null;
        }

        public static List<string> GetKeysList(string partOfKey)
        {
            if (loadedLocale == null)
            {
                return new List<string>();
            }
            // Matches keys by substring and returns at most the first 15 in dictionary order. The
            // list is empty when nothing has been loaded yet.
            return loadedLocale.Strings.Keys.Where(key => key.Contains(partOfKey)).Take(15).ToList();
        }

        public static List<string> GetImagesList(string partOfName)
        {
            if (loadedLocale == null)
            {
                // The load cannot finish before its first download yield, so a first call made
                // with nothing loaded still returns an empty list. Later calls see the images.
                SceneSingleton<LocalizationManager>.Instance.StartCoroutine(
                    LocalizationManager.LoadLocale());
            }
            if (loadedLocale == null)
            {
                return new List<string>();
            }
            return loadedLocale.Images.Keys.Where(imageName => imageName.Contains(partOfName)).Take(15).ToList();
        }

        /// <summary>
        /// Unlike GetString, a missing key here returns an empty string rather than the key itself.
        /// </summary>
        public static string GetStringInEditor(string key)
        {
            if (string.IsNullOrEmpty(key) || loadedLocale == null)
            {
                return "";
            }

            if (loadedLocale.Strings.ContainsKey(key))
            {
                return loadedLocale.Strings[key];
            }

            return "";
        }

        public static Sprite GetImageInEditor(string imageName)
        {
            if (string.IsNullOrEmpty(imageName) || loadedLocale == null)
            {
                return null;
            }

            if (loadedLocale.Images.ContainsKey(imageName))
            {
                return loadedLocale.Images[imageName];                

            }

            return null;

        }

        /// <summary>
        /// Downloads each named image that is not yet cached from the loaded language's folder, or
        /// from Default when the language is Unknown. Each image is added as a sprite pivoted at
        /// its bottom-left corner, and failed downloads are skipped.
        /// </summary>
        private static IEnumerator LoadImagesInEditor(IEnumerable<string> imageNames)
        {
            foreach (var imageName in imageNames)
            {
                if (!loadedLocale.Images.ContainsKey(imageName))
                {
                    var path = loadedLocale.Language == SystemLanguage.Unknown ? "Default" : loadedLocale.Language.ToString();
                    var imagePath = Path.Combine(Application.streamingAssetsPath, LocalizationPath, path, imageName);
                    var localFile = new WWW("file://" + imagePath);                    

                    if (Application.platform == RuntimePlatform.Android)
                    {
                        localFile = new WWW("jar:file://" + imagePath);
                    }
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        imagePath =  @"file://" + Path.Combine(Application.streamingAssetsPath, LocalizationPath, path, imageName);
                        localFile = new WWW(imagePath);
                    }

                    yield return localFile;

                    if (!string.IsNullOrEmpty(localFile.error))
                    {
                        continue;
                    }

                    var texture = localFile.texture;
                    var sprite = Sprite.Create(
                        texture,
                        new Rect(0, 0, texture.width, texture.height),
                        Vector2.zero);

                    // Checked again because another loader can add this name to the dictionary
                    // while this download is being awaited.
                    if (!loadedLocale.Images.ContainsKey(imageName))
                    {
                        loadedLocale.Images.Add(imageName, sprite);
                    }
                }
            }

        }

        private static IEnumerator LoadImages(SystemLanguage language=SystemLanguage.Unknown)
        {
            SystemLanguage SysLang;


            // Uses the same language selection as LoadLocale. When called from there, the
            // preference has just been written, so both resolve to the same folder, including
            // Unknown mapping to Default.
            if (language == SystemLanguage.Unknown)
            {
                if (PlayerPrefs.HasKey("Languege"))
                {
                    if (!Enum.TryParse(PlayerPrefs.GetString("Languege"), out SysLang))
                    {
                        SysLang = Application.systemLanguage;
                    }
                }
                else
                {
                    SysLang = Application.systemLanguage;
                }
            }
            else
            {
                SysLang = language;
            }

            var localizationPath = Path.Combine(Application.streamingAssetsPath, LocalizationPath);
            if (Application.platform == RuntimePlatform.Android)
            {
                localizationPath = "jar:file://" + Application.dataPath + "!/assets/" + LocalizationPath;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                localizationPath = @"file://" + Path.Combine(Application.streamingAssetsPath, LocalizationPath);
            }

            string localeDir;
            if (SysLang != SystemLanguage.Unknown)
            {
                localeDir = Path.Combine(localizationPath, SysLang.ToString());
            }
            else
            {
                localeDir = Path.Combine(localizationPath, "Default");

            }

            var paths=new string[0];
            try
            {

                // Subfolders are searched too, but images are keyed by file name only. If two
                // files in different folders share a name, only the first one loaded is kept. If
                // the folder cannot be listed, a message is logged and the list stays empty.
                paths = Directory.GetFiles(localeDir, "*.png", SearchOption.AllDirectories);
                
            }
            catch
            {
                Debug.Log("Cant use system.IO");
            }

            // On these platforms the folder is not listed; a fixed set of three file names is
            // loaded instead.
            if (Application.platform == RuntimePlatform.Android || 
                Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer
                )
            {
                paths = new string[]
                {
                    localeDir + "/CE.png",
                    localeDir + "/down logo.png",
                    localeDir + "/top logo.png"
                };
            }
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                for (int i = 0; i < paths.Length; i++)
                {
                    if (!paths[i].Contains("file://"))
                    {
                        paths[i]="file://" +paths[i];
                    }
                
                }
            }
            
            
            foreach (var path in paths)
            {
                
                var localFile = new WWW(path);

                yield return localFile;

                if (!string.IsNullOrEmpty(localFile.error))
                {
                    continue;
                }

                    // The 1x1 texture is only a placeholder; LoadImageIntoTexture replaces it with
                    // the downloaded image at the image's own size.
                    var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    localFile.LoadImageIntoTexture(texture);

                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

                // The key is the file name including its extension, e.g. "CE.png".
                if (!_currentLocale.Images.ContainsKey(Path.GetFileName(path)))
                {
                    _currentLocale.Images.Add(Path.GetFileName(path), sprite);
                }

                // Raised once for each image that loaded, whether or not the game is in play mode.
                SceneSingleton<Belmera.Common.Events.EventManager>.Instance.DispatchEvent(
                    new LocalizationEvent(LocalizationEventType.ImageLoaded));
            }
        }

        public Sprite GetImage(string imageName)
        {
            if (_currentLocale == null)
            {                
                return null;
            }

            if (_currentLocale.Images.ContainsKey(imageName))
            {
                return _currentLocale.Images[imageName];
            }

            

            return null;
        }

        public string GetString(string key)
        {
            // Returns the key itself when no translation exists; for example,
            // GetString("menu.start") with no entry returns "menu.start". A null or empty key is
            // returned unchanged.
            if (_currentLocale == null || string.IsNullOrEmpty(key) || !_currentLocale.Strings.ContainsKey(key))
            {
                return key;
            }

            return _currentLocale.Strings[key];
        }
    }
}
