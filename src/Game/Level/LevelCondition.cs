/*
 * Tracks one level goal through a trigger handler taken from its trigger asset. Every
 * TriggerHandlerEvent sent through the scene EventManager reaches it. It keeps a completion flag
 * and sends a LevelConditionEvent when progress changes, when the goal is reached, and when
 * reached progress is lost.
 */
using System;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Level
{
	[Serializable]
	public class LevelCondition
	{
		[SerializeField]
		private BaseTrigger _trigger;

		[SerializeField]
		private Sprite _sprite;

		protected ITriggerHandler _triggerHandler;

		private bool _isComplete;

		public int NeededCount => _triggerHandler.NeededCount;

		public int RemainingCount => NeededCount - CurrentCount;

		public virtual int CurrentCount => _triggerHandler.CurrentCount;

		public BaseTrigger Trigger => _trigger;

		public Sprite Sprite => _sprite;

		public bool IsComplete
		{
			get
			{
				return _isComplete;
			}
			protected set
			{
				_isComplete = value;
			}
		}

		public virtual void StartListen()
		{
			// Skips the setup when a handler already exists, so a second start does not add a
			// second listener. It also skips when no trigger is set.
			if (_triggerHandler == null && _trigger != null)
			{
				_triggerHandler = _trigger.GetHandler();
				SceneSingleton<EventManager>.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerEvent);
				_triggerHandler.Start();
				// Checks once right away, so a count that already meets the need counts as
				// complete.
				CheckComplete();
			}
		}

		public virtual void StopListen()
		{
			// The null check on Instance lets this run when no EventManager exists.
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<TriggerHandlerEvent>(OnTriggerEvent);
			if (_triggerHandler != null)
			{
				_triggerHandler.Stop();
				_triggerHandler = null;
			}
		}

		protected virtual void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
		{
			// Handlers share one event type, so only events from this condition's own handler are
			// used.
			if (_triggerHandler == triggerHandlerEvent.Target)
			{
				SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.Update, this));
				if (triggerHandlerEvent.EventSubtype == TriggerHandlerEventType.TriggerHandlerComplete)
				{
					CheckComplete();
				}
			}
		}

		protected virtual void CheckComplete()
		{
			// The flag lets each change be sent once: with 3 needed, reaching 3 sends Complete, a
			// later check at 3 sends nothing, and dropping to 2 sends CancelComplete.
			if (CurrentCount >= NeededCount && !_isComplete)
			{
				_isComplete = true;
				SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.Complete, this));
			}
			else if (CurrentCount < NeededCount && _isComplete)
			{
				_isComplete = false;
				SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.CancelComplete, this));
			}
		}
	}
}
