/*
 * Audio component state that lists the AudioData entries the component plays when this state
 * activates.
 */
using System.Collections.Generic;
using Belmera.Common.Audio;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.AudioComponent
{
    [System.Serializable]
    public class AudioComponentState : BaseComponentState<AudioComponentStateType>
    {
        [SerializeField] private List<AudioData> _audioDataList;

        public List<AudioData> AudioDataList => _audioDataList;
    }
}
