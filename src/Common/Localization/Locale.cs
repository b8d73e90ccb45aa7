/*
 * Holds one language's loaded string table and an image cache. The strings dictionary is kept
 * exactly as passed in, while the images dictionary starts empty and is filled later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Common.Localization
{
    public class Locale
    {
        public SystemLanguage Language { get; private set; }
        public Dictionary<string, string> Strings { get; private set; }
        public Dictionary<string, Sprite> Images { get; private set; }

        public Locale(SystemLanguage language, Dictionary<string, string> strings)
        {
            Language = language;
            Strings = strings;
            Images = new Dictionary<string, Sprite>();
        }
    }
}
