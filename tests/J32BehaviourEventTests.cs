/*
 * Checks that a behaviour built on the generic dispatcher base reaches listeners added through its
 * type's static AddListener, each tied to a handler behaviour, and stops reaching a listener once
 * that handler's game object is destroyed. Gate only exposes Dispatch through Send, and Watcher is
 * an empty handler that owns listeners.
 */
using System.Collections.Generic;
using Belmera.Core.Events;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J32BehaviourEventTests : SceneTest
    {
        public enum GateEvent
        {
            Opened,
            Closed
        }

        public class Gate : EventDispatcherBehaviour<GateEvent, Gate>
        {
            /// <summary>
            /// Send only forwards to Dispatch, so the test can raise an event from outside the
            /// class.
            /// </summary>
            public void Send(GateEvent type) => Dispatch(type);
        }

        public class Watcher : EventHandlerBehaviour
        {
        }

        [Fact]
        public void J32_a_dispatcher_subclass_reaches_its_listeners_until_their_handler_is_destroyed()
        {
            var heard = new List<string>();
            Gate gate = new GameObject("Gate").AddComponent<Gate>();
            Watcher first = new GameObject("First").AddComponent<Watcher>(), second = new GameObject("Second").AddComponent<Watcher>();
            // Listeners are added on the Gate type, not on the gate instance, and the sender
            // argument is the gate that dispatched.
            Gate.AddListener(first, (type, sender) => heard.Add($"first {type} {sender.name}"));
            Gate.AddListener(second, (type, sender) => heard.Add($"second {type}"));

            gate.Send(GateEvent.Opened);
            Object.Destroy(first.gameObject);
            // Unity applies Destroy only after the current frame, so one frame runs before the
            // second event.
            Frames(1);
            gate.Send(GateEvent.Closed);

            // The first listener heard only Opened, with the sender's name, and the second heard
            // both events in order.
            Assert.Equal(new[] { "first Opened Gate", "second Opened", "second Closed" }, heard);
        }
    }
}
