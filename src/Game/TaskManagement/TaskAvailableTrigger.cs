/*
 * A trigger asset whose check asks whether any level object with the configured tags currently
 * lists the configured task. That object must also have a free work waypoint near the base
 * object's graph edges and be able to afford the task. Its handler calls this check repeatedly.
 */
using System.Collections.Generic;
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.NavGraph;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Task available trigger")]
    public class TaskAvailableTrigger : BaseTrigger
    {
        [SerializeField] private TagCollection _targetLevelObjectTags;
        [SerializeField] private Task _task;
        [SerializeField] private string _baseTag;
        
        public override ITriggerHandler GetHandler()
        {
            return new TaskAvailableTriggerHandler(this);
        }

        public bool CheckTaskAvailability(ref List<LevelObject.LevelObject> collection)
        {
            // Fills the caller's list with the matching objects, so one list is reused between
            // calls.
            SceneSingleton<Level.Level>.Instance.GetLevelObjectsByTags(_targetLevelObjectTags, ref collection);
            // If no object carries the base tag, the check fails before any level object is
            // examined.
            GameObject baseGameObject = GameObject.FindGameObjectWithTag(_baseTag);
            if (baseGameObject == null) return false;
            NavGraphPoint navGraphPoint = baseGameObject.GetComponent<NavGraphPoint>();
            foreach (var levelObject in collection)
            {
                // Objects failing any of the three conditions are skipped; the first object
                // passing all of them ends the search with true.
                if (!levelObject.CurrentState.Tasks.Contains(_task) ||
                    levelObject.GetComponent<WorkComponent>()
                        .GetNearestFreeWaypointWithDistance(navGraphPoint.AffectedEdges, false).Item1 == null ||
                    !_task.IsTaskAvailable(levelObject)) continue;
                return true;
            }
            return false;
        }
    }
}
