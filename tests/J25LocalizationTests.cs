/*
 * Tests the localization manager, which loads strings and images from a per-language folder under
 * streaming assets. The saved language is tried first, then the system language, then English,
 * then a Default folder. The chosen language is kept in player prefs under "Languege". The
 * explicit Dispose restores the console and the Application values these tests change, then hands
 * over to SceneTest's own Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Belmera.Common.Localization;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J25LocalizationTests : SceneTest, IDisposable
    {
        /// <summary>
        /// Captured when the test is constructed, so that Dispose can restore the console after a
        /// test redirects it to a log.
        /// </summary>
        private readonly TextWriter _console = Console.Out;

        void IDisposable.Dispose()
        {
            Console.SetOut(_console);
            Application.systemLanguage = SystemLanguage.English;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            Dispose();
        }

        [Fact]
        public void J25_the_shipped_english_locale_serves_a_missing_system_language_and_is_kept_in_player_prefs()
        {
            // The shipped StreamingAssets folder has no French locale, so the manager falls back
            // to English.
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            Application.systemLanguage = SystemLanguage.French;
            var reports = Record<LocalizationEvent>();
            var manager = new GameObject("Localization").AddComponent<LocalizationManager>();
            string heard = null;
            // The listener reads a string inside the event, which shows the strings are already
            // usable when LocalizationEvent fires.
            Events.AddEventListener<LocalizationEvent>(e => heard = manager.GetString("Language"));
            Frames(2);

            Assert.Equal("English", heard);
            Assert.Equal(SystemLanguage.English, LocalizationManager.CurrentLanguege);
            Assert.Equal("English", PlayerPrefs.GetString("Languege"));
            Assert.Equal("English", manager.GetString("Language"));
            // A key with no entry comes back unchanged.
            Assert.Equal("Missing key", manager.GetString("Missing key"));
            Assert.Equal(LocalizationEventType.StringsLoaded, reports.Single().EventSubtype);
        }

        [Fact]
        public void J25_saved_language_first_duplicates_logged_its_png_images_loaded_then_default_when_english_is_missing_too()
        {
            string root = Path.Combine(Folder, "StreamingAssets", "Localization");
            Directory.CreateDirectory(Path.Combine(root, "German"));
            Directory.CreateDirectory(Path.Combine(root, "Default"));
            // "Hello" appears twice in the German locale. The first value, "Hallo", is kept and
            // the duplicate is logged.
            File.WriteAllText(Path.Combine(root, "German", "locale.csv"), "Hello;Hallo\r\nHello;Tag\r\nBye;Tschuess");
            File.WriteAllText(Path.Combine(root, "Default", "locale.csv"), "Hello;Hi");
            // The same bytes are written as German/flag.png now and as Default/logo.png later.
            // Both images are therefore expected to load with the same size.
            var png = new byte[24];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
            png[19] = 4;
            png[23] = 2;
            File.WriteAllBytes(Path.Combine(root, "German", "flag.png"), png);
            Application.streamingAssetsPath = Path.Combine(Folder, "StreamingAssets");
            // A language saved in player prefs takes precedence over the system language.
            PlayerPrefs.SetString("Languege", "German");
            Application.platform = RuntimePlatform.OSXEditor; // the editor platform whose image paths get file://
            var log = new StringWriter();
            Console.SetOut(log);

            var manager = new GameObject("Localization").AddComponent<LocalizationManager>();
            // The static loadedLocale field is cleared by reflection, so the German load starts
            // from nothing. Until frames run, the image list is empty.
            typeof(LocalizationManager).GetField("loadedLocale", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.Empty(LocalizationManager.GetImagesList("fla"));
            Frames(3);
            Assert.Equal(SystemLanguage.German, LocalizationManager.CurrentLanguege);
            Assert.Equal("Hallo Tschuess", manager.GetString("Hello") + " " + manager.GetString("Bye"));
            Assert.Contains("Duplicates found: Hello; ", log.ToString());
            Sprite flag = manager.GetImage("flag.png");
            Assert.Equal((4, 2), (flag.texture.width, flag.texture.height));
            // The list lookups match on contained text, so "ell" finds "Hello" and "fla" finds
            // "flag.png". The editor getters read the same loaded locale and return the same
            // sprite instance.
            Assert.Equal(("Hello", "Tschuess", "flag.png"), (LocalizationManager.GetKeysList("ell").Single(), LocalizationManager.GetStringInEditor("Bye"),
                LocalizationManager.GetImagesList("fla").Single()));
            Assert.Same(flag, LocalizationManager.GetImageInEditor("flag.png"));

            File.WriteAllBytes(Path.Combine(root, "Default", "logo.png"), png);
            Application.platform = RuntimePlatform.LinuxPlayer; // a desktop player's image paths get file:// too
            // This folder has neither Russian nor English, so loading falls back to Default and
            // reports the language as Unknown. "Bye" exists only in German, so it now comes back
            // as its own key. flag.png is gone, and Default's logo.png is loaded in its place.
            manager.StartCoroutine(LocalizationManager.LoadLocale(SystemLanguage.Russian));
            Frames(5);
            Assert.Equal(SystemLanguage.Unknown, LocalizationManager.CurrentLanguege);
            Assert.Equal("Hi Bye", manager.GetString("Hello") + " " + manager.GetString("Bye"));
            Assert.Null(manager.GetImage("flag.png"));
            Assert.Equal(4, manager.GetImage("logo.png").texture.width);
        }
    }
}
