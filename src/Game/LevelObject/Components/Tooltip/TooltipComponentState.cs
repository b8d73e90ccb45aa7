/*
 * Per-state tooltip data: a localization key for the text and a tag collection marked with the
 * CoreTag attribute.
 */
using System;
using Belmera.Common.Localization;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Tooltip
{
    [Serializable]
    public class TooltipComponentState : BaseComponentState<TooltipComponentStateType>
    {
        [SerializeField]
        [CoreTag]
        private TagCollection _tags;
        
        [SerializeField]
        [LocalizationKey]
        private string _tooltipText;

        public TagCollection Tags => _tags;
        public string TooltipText => _tooltipText;
    }
}
