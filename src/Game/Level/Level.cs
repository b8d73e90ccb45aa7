using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Belmera.Common;
using Belmera.Common.Events;
using Belmera.Common.Profiles;
using Belmera.Game.Bonuses;
using Belmera.Game.LevelObject;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Level
{
	/// <summary>
	/// Scene-wide level state: level time, resources, bonuses, tracked level objects and win or
	/// fail. It also routes the cursor to the highest-priority IOnLevelMouseHandler.
	/// </summary>
	public abstract class Level : SceneSingleton<Level>
	{
		private enum CheatSpeed
		{
			Slow,
			Normal,
			Fast
		}

		[SerializeField]
		private LevelConfig _levelConfig;

		private CheatSpeed _debugCheatSpeed = CheatSpeed.Normal;

		private bool _started;

		private bool _complete;

		private bool _paused;

		private bool _ignoreMouse;

		private HashSet<LevelObject.LevelObject> _levelObjects;

		private HashSet<Bonus> _bonuses;

		private IOnLevelMouseHandler _activeMouseHandler;

		private Dictionary<Collider2D, IOnLevelMouseHandler> _onLevelMouseHandlerByCollider;

		private List<LimitedResourceValue> _onLevelResources;

		private float _lastKeyUpTime;

		private bool _timingDebugShow;

		private bool _debugMenuShow;

		public List<LimitedResourceValue> OnLevelResources => _onLevelResources;

		public bool IgnoreMouse
		{
			get
			{
				return _ignoreMouse;
			}
			set
			{
				_ignoreMouse = value;
			}
		}

		public float CurrentLevelTime { get; private set; }

		public bool Complete => _complete;

		public bool Started
		{
			get
			{
				return _started;
			}
			set
			{
				_started = value;
				// Fires LevelStarted on every set to true, including repeats. Setting false fires
				// nothing.
				if (_started)
				{
					SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelEvent(LevelEventType.LevelStarted));
				}
			}
		}

		public bool Paused
		{
			get
			{
				return _paused;
			}
			set
			{
				// Time.timeScale is global, so this freezes all scaled time, not only this level.
				// The event fires on every set, even when the value is unchanged.
				AudioListener.pause = value;
				_paused = value;
				Time.timeScale = (_paused ? 0f : 1f);
				SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelEvent(_paused ? LevelEventType.LevelPaused : LevelEventType.LevelUnpaused));
			}
		}

		public LevelConfig LevelConfig => _levelConfig;

		protected override void Init()
		{
			CurrentLevelTime = 0f;
			_onLevelMouseHandlerByCollider = new Dictionary<Collider2D, IOnLevelMouseHandler>();
			_levelObjects = new HashSet<LevelObject.LevelObject>();
			_bonuses = new HashSet<Bonus>();
			SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
			SceneSingleton<EventManager>.Instance.AddEventListener<LevelConditionEvent>(OnLevelConditionEvent);
			_onLevelResources = new List<LimitedResourceValue>();
			// Copies each entry, so counts and limits changed during play stay on the copies and
			// leave the config's entries as they were.
			foreach (LimitedResourceValue onLevelResource in _levelConfig.OnLevelResources)
			{
				_onLevelResources.Add(new LimitedResourceValue
				{
					ResourceLimit = onLevelResource.ResourceLimit,
					Count = onLevelResource.Count,
					Resource = onLevelResource.Resource
				});
			}
			if (!_levelConfig.ResourcesAreLimited)
			{
				foreach (LimitedResourceValue onLevelResource in _onLevelResources)
				{
					// Keeps the config's counts but lifts every cap. A positive
					// ModifyResourceLimit then stays at int.MaxValue.
					onLevelResource.ResourceLimit = int.MaxValue;
				}
			}
			_levelConfig.Start();
			if (Debug.isDebugBuild)
			{
				_ = SceneSingleton<TimingDebugger>.Instance;
			}
		}

		protected override void OnDestroy()
		{
			if (SceneSingleton<EventManager>.Instance != null)
			{
				SceneSingleton<EventManager>.Instance.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
				SceneSingleton<EventManager>.Instance.RemoveEventListener<LevelConditionEvent>(OnLevelConditionEvent);
			}
			// The time scale outlives this scene, so reset any pause or cheat speed left behind.
			Time.timeScale = 1f;
			_levelConfig.Stop();
			base.OnDestroy();
		}

		private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
		{
			if (levelObjectEvent.EventSubtype == LevelObjectEventType.Enabled && !_levelObjects.Contains(levelObjectEvent.Target))
			{
				_levelObjects.Add(levelObjectEvent.Target);
			}
			else if (levelObjectEvent.EventSubtype == LevelObjectEventType.Disabled && _levelObjects.Contains(levelObjectEvent.Target))
			{
				_levelObjects.Remove(levelObjectEvent.Target);
			}
		}

		private void OnLevelConditionEvent(LevelConditionEvent levelConditionEvent)
		{
			// Only Complete events count. A CancelComplete never clears _complete once it is set.
			if (levelConditionEvent.EventSubtype != LevelConditionEventType.Complete)
			{
				return;
			}
			if (_levelConfig.WinConditions.Contains(levelConditionEvent.Target))
			{
				// The level is won only when every win condition is complete.
				if (!_levelConfig.WinConditions.Any((LevelCondition levelGoal) => !levelGoal.IsComplete))
				{
					_complete = true;
					SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelEvent(LevelEventType.LevelComplete));
				}
			}
			else if (_levelConfig.LooseConditions.Contains(levelConditionEvent.Target))
			{
				// Any single loose condition fails the level. LevelFailed listeners still read
				// Complete as false, because it is set after the dispatch.
				SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelEvent(LevelEventType.LevelFailed));
				_complete = true;
			}
		}

		public bool IsTaskAllowed(Task task)
		{
			return _levelConfig.RestrictedTasks == null || !_levelConfig.RestrictedTasks.Contains(task);
		}

		public float GetResourceCount(Resource resource)
		{
			if (!resource.Persistent)
			{
				return GetLevelResource(resource).Count;
			}
			return SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetPersistentResourceCount(resource.name);
		}

		public int GetResourceLimit(Resource resource)
		{
			return GetLevelResource(resource).ResourceLimit;
		}

		public void ModifyResourceLimit(Resource resource, int limitModifier)
		{
			LimitedResourceValue levelResource = GetLevelResource(resource);
			// Summed as long so it cannot wrap. For example, int.MaxValue + 5 clamps to
			// int.MaxValue, and -20 on a limit of 10 gives 0.
			levelResource.ResourceLimit = (int)Math.Clamp((long)levelResource.ResourceLimit + limitModifier, 0, int.MaxValue);
			SceneSingleton<EventManager>.Instance?.DispatchEvent(new ResourceValueEvent(ResourceValueEventType.ResourceLimitChanged, levelResource));
			if (levelResource.Count > levelResource.ResourceLimit)
			{
				levelResource.Count = levelResource.ResourceLimit;
				SceneSingleton<EventManager>.Instance?.DispatchEvent(new ResourceValueEvent(ResourceValueEventType.ResourceValueChanged, levelResource));
			}
		}

		public void ModifyResourceCount(ResourceValue resourceValue)
		{
			ModifyResourceCount(resourceValue.Resource, resourceValue.Count);
		}

		public void ModifyResourceCount(Resource resource, float count)
		{
			// A matching freeze bonus drops the change: FreezeAll always, FreezeDecrease for
			// negative counts, FreezeIncrease for positive ones.
			foreach (LevelResourceFreezeBonus bonus in GetBonuses<LevelResourceFreezeBonus>())
			{
				if (bonus.IsResourceAffected(resource))
				{
					if (bonus.FreezeBonusType == LevelResourceFreezeBonusType.FreezeAll)
					{
						return;
					}
					if (bonus.FreezeBonusType == LevelResourceFreezeBonusType.FreezeDecrease && count < 0f)
					{
						return;
					}
					if (bonus.FreezeBonusType == LevelResourceFreezeBonusType.FreezeIncrease && count > 0f)
					{
						return;
					}
				}
			}
			// Persistent resources live in the player profile. They are floored at 0, have no cap,
			// send no event and skip AlsoCanActAs.
			if (resource.Persistent)
			{
				float persistentCount = Mathf.Clamp(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetPersistentResourceCount(resource.name) + count, 0f, float.MaxValue);
				SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SavePersistentResourceCount(resource.name, persistentCount);
				return;
			}
			LimitedResourceValue levelResource = GetLevelResource(resource);
			// Clamped to [0, limit]. For example, count 8 with limit 10 and +5 gives 10, and -20
			// gives 0.
			levelResource.Count = Mathf.Clamp(levelResource.Count + count, 0f, levelResource.ResourceLimit);
			SceneSingleton<EventManager>.Instance?.DispatchEvent(new ResourceValueEvent(ResourceValueEventType.ResourceValueChanged, levelResource));
			if (!(resource is WorkerResource workerResource))
			{
				return;
			}
			// Each alias gets the same delta and goes through its own freeze checks.
			foreach (WorkerResource item in workerResource.AlsoCanActAs)
			{
				ModifyResourceCount(item, count);
			}
		}

		/// <summary>
		/// Unknown resources are added on first access with count 0 and no cap, so this never
		/// returns null and may grow the list.
		/// </summary>
		private LimitedResourceValue GetLevelResource(Resource resource)
		{
			LimitedResourceValue limitedResourceValue = _onLevelResources.FirstOrDefault((LimitedResourceValue onLevelResource) => onLevelResource.Resource == resource);
			if (limitedResourceValue != null)
			{
				return limitedResourceValue;
			}
			limitedResourceValue = new LimitedResourceValue
			{
				Resource = resource,
				Count = 0f,
				ResourceLimit = int.MaxValue
			};
			_onLevelResources.Add(limitedResourceValue);
			return limitedResourceValue;
		}

		private void Update()
		{
			if (_paused || _complete)
			{
				return;
			}
			if (_started)
			{
				float speedModifier = 1f;
				foreach (LevelTimeSpeedBonus bonus in GetBonuses<LevelTimeSpeedBonus>())
				{
					speedModifier *= bonus.SpeedModifier;
				}
				// Time.deltaTime is already scaled by timeScale, so pause and cheat speed stack
				// with the bonuses' product. For example, bonuses 2 and 0.5 give 1.
				CurrentLevelTime += Time.deltaTime * speedModifier;
			}
			if (_ignoreMouse)
			{
				return;
			}
			// A zero-length cast acts as a point query for every collider under the cursor.
			RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y), Vector2.zero, 0f);
			int topPriority = -1;
			IOnLevelMouseHandler topMouseHandler = null;
			for (int i = 0; i < hits.Length; i++)
			{
				RaycastHit2D raycastHit2D = hits[i];
				// Cached per collider, nulls included, so GetComponent runs once per collider.
				// Entries are never removed.
				if (!_onLevelMouseHandlerByCollider.ContainsKey(raycastHit2D.collider))
				{
					_onLevelMouseHandlerByCollider.Add(raycastHit2D.collider, raycastHit2D.collider.GetComponent<IOnLevelMouseHandler>());
				}
				IOnLevelMouseHandler mouseHandler = _onLevelMouseHandlerByCollider[raycastHit2D.collider];
				if (mouseHandler != null)
				{
					int mouseHandlerPriority = mouseHandler.GetMouseHandlerPriority();
					// Strict comparison: on ties the earlier hit wins, and a priority below 0
					// never wins.
					if (mouseHandlerPriority > topPriority)
					{
						topPriority = mouseHandlerPriority;
						topMouseHandler = mouseHandler;
					}
				}
			}
			if (topMouseHandler != _activeMouseHandler)
			{
				if (_activeMouseHandler != null)
				{
					SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelMouseEvent(LevelMouseEventType.MouseOut, _activeMouseHandler));
				}
				if (topMouseHandler != null)
				{
					SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelMouseEvent(LevelMouseEventType.MouseOver, topMouseHandler));
				}
				_activeMouseHandler = topMouseHandler;
			}
			if (_activeMouseHandler == null)
			{
				return;
			}
			if (Input.GetMouseButtonDown(0))
			{
				SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelMouseEvent(LevelMouseEventType.MouseDown, topMouseHandler));
			}
			if (Input.GetMouseButtonUp(0))
			{
				SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelMouseEvent(LevelMouseEventType.MouseUp, topMouseHandler));
			}
		}

		public HashSet<LevelObject.LevelObject> LevelObjects => _levelObjects;

		public int GetLevelObjectsCountByTags(IEnumerable<string> tags)
		{
			int count = 0;
			foreach (LevelObject.LevelObject levelObject in _levelObjects)
			{
				if (levelObject.TagCollection.Contains(tags))
				{
					count++;
				}
			}
			return count;
		}

		public LevelObject.LevelObject GetLevelObjectByTags(IEnumerable<string> tags)
		{
			foreach (LevelObject.LevelObject levelObject in _levelObjects)
			{
				if (levelObject.TagCollection.Contains(tags))
				{
					return levelObject;
				}
			}
			return null;
		}

		public void GetLevelObjectsByTags(IEnumerable<string> tags, ref List<LevelObject.LevelObject> collection)
		{
			// The caller's list is cleared first, so it holds only this call's matches.
			collection.Clear();
			foreach (LevelObject.LevelObject levelObject in _levelObjects)
			{
				if (levelObject.TagCollection.Contains(tags))
				{
					collection.Add(levelObject);
				}
			}
		}

		public void AddBonus(Bonus bonus)
		{
			// Time bonuses are applied once and never stored, so RemoveBonus has nothing to undo
			// for them.
			if (!(bonus is LevelTimeBonus))
			{
				_bonuses.Add(bonus);
				return;
			}
			// Rewinds level time, floored at 0. For example, 30 s minus a 45 s bonus gives 0.
			CurrentLevelTime -= (bonus as LevelTimeBonus).BonusTime;
			if (CurrentLevelTime < 0f)
			{
				CurrentLevelTime = 0f;
			}
		}

		public void RemoveBonus(Bonus bonus)
		{
			_bonuses.Remove(bonus);
		}

		public IEnumerable<T> GetBonuses<T>() where T : Bonus
		{
			return _bonuses.OfType<T>();
		}

		private void OnGUI()
		{
			if (!Cheats.Enabled || _paused)
			{
				return;
			}
			// OnGUI runs several times a frame, and GetKeyUp stays true for that whole frame. The
			// time check lets each release act once. The stamp is shared, so only one key acts per
			// frame.
			if (Input.GetKeyUp(KeyCode.W) && _lastKeyUpTime < Time.time)
			{
				_debugMenuShow = !_debugMenuShow;
				_lastKeyUpTime = Time.time;
			}
			if (Input.GetKeyUp(KeyCode.C) && _lastKeyUpTime < Time.time)
			{
				AddAllResources();
				_lastKeyUpTime = Time.time;
			}
			if (Input.GetKeyUp(KeyCode.T) && _lastKeyUpTime < Time.time)
			{
				SceneSingleton<TimingDebugger>.Instance.ShowInfo = !SceneSingleton<TimingDebugger>.Instance.ShowInfo;
				_lastKeyUpTime = Time.time;
			}
			if (Input.GetKeyUp(KeyCode.S) && _lastKeyUpTime < Time.time)
			{
				_debugCheatSpeed = ((_debugCheatSpeed != CheatSpeed.Fast) ? CheatSpeed.Fast : CheatSpeed.Normal);
				CheckCheatSpeed();
				_lastKeyUpTime = Time.time;
			}
			if (_debugMenuShow)
			{
				GUILayout.Window(1002, new Rect(Screen.width - 200f, 0f, 200f, 0f), DrawDebugMenu, "Cheats");
			}
		}

		private void DrawDebugMenu(int id)
		{
			GUILayout.Label("Game speed:");
			// The grid index follows CheatSpeed's order. This runs on every GUI pass, so timeScale
			// is reapplied while the menu is open.
			_debugCheatSpeed = (CheatSpeed)GUILayout.SelectionGrid((int)_debugCheatSpeed, new string[3] { "Slow", "Normal", "Fast" }, 3);
			CheckCheatSpeed();
			GUILayout.Label("Add resource:");
			foreach (LimitedResourceValue onLevelResource in _onLevelResources)
			{
				if (_levelConfig.CheatResourcesNames.Contains(onLevelResource.Resource.name))
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label("Add " + onLevelResource.Resource.name + ":");
					if (GUILayout.Button("10"))
					{
						ModifyResourceCount(onLevelResource.Resource, 10f);
					}
					if (GUILayout.Button("100"))
					{
						ModifyResourceCount(onLevelResource.Resource, 100f);
					}
					if (GUILayout.Button("1000"))
					{
						ModifyResourceCount(onLevelResource.Resource, 1000f);
					}
					GUILayout.EndHorizontal();
				}
			}
			if (GUILayout.Button("Add 1000 for all"))
			{
				AddAllResources();
			}
			if (GUILayout.Button("Close"))
			{
				_debugMenuShow = false;
			}
		}

		private void AddAllResources()
		{
			if (!Cheats.Enabled)
			{
				return;
			}
			foreach (LimitedResourceValue onLevelResource in _onLevelResources)
			{
				if (onLevelResource != null && onLevelResource.Resource != null && _levelConfig.CheatResourcesNames.Contains(onLevelResource.Resource.name))
				{
					ModifyResourceCount(onLevelResource.Resource, 1000f);
				}
			}
		}

		private void CheckCheatSpeed()
		{
			if (!Cheats.Enabled)
			{
				return;
			}
			if (_paused)
			{
				Time.timeScale = 0f;
				return;
			}
			switch (_debugCheatSpeed)
			{
			case CheatSpeed.Slow:
				Time.timeScale = 0.2f;
				break;
			case CheatSpeed.Normal:
				Time.timeScale = 1f;
				break;
			case CheatSpeed.Fast:
				Time.timeScale = 3f;
				break;
			}
		}
	}
}
