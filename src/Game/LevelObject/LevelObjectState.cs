/*
 * Serializable definition of one named LevelObject state: the animator state to play, whether
 * playback starts at a random point, the state's tasks, and the triggered transitions leading out
 * of it. Active has only a setter, which passes the value on to every transition.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.TaskManagement;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Belmera.Game.LevelObject
{
    [Serializable]
    public class LevelObjectState
    {
        [SerializeField] private string _name;
        public string Name
        {
            get { return _name; }
        }
        
        [SerializeField] private string _animatorStateName;
        public string AnimatorStateName
        {
            get { return _animatorStateName; }
        }
        
        [SerializeField] private bool _randomizeAnimatorStartTime;
        public bool RandomizeAnimatorStartTime
        {
            get { return _randomizeAnimatorStartTime; }
        }

        [SerializeField] private List<Task> _tasks;

        public List<Task> Tasks
        {
            get { return _tasks; }
        }
        
        [SerializeField] private List<TriggeredStateTransition> _stateTransitions;
        public List<TriggeredStateTransition> StateTransitions
        {
            get { return _stateTransitions; }
        }

        /// <summary>
        /// LevelObject.RefreshState sets this to true on the state it selects, which activates that
        /// state's transitions.
        /// </summary>
        public bool Active
        {
            set
            {
                foreach (TriggeredStateTransition transition in _stateTransitions)
                {
                    transition.Active = value;
                }
            }
        }
    }
}
