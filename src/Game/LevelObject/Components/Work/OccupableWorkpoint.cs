/*
 * Marks a workpoint as taken by one worker, identified by instance id. WorkComponent sets and
 * clears the mark when it hands out and releases workpoints.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work
{
    internal class OccupableWorkpoint : MonoBehaviour
    {
        private bool isOcupied;

        private int workerId;

        public bool IsOcupied => isOcupied;
        
        public int WorkerId => workerId;

        public void SetOccuped(int workerId)
        {
            isOcupied = true;
            this.workerId = workerId;
        }

        public void Disoccuped()
        {
            isOcupied = false;
        }
    }
}
