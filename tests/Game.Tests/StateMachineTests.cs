/*
 * Checks that changing the player's state fires the old state's exit callback, then the new
 * state's entry callback, and that a later engine step fires the per-frame callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StateMachineTests : Fresh
{
    [Fact]
    public void StateChangeRunsExitThenEntryThenPerFrameCallbacks()
    {
        var go = new GameObject("Player");
        var control = go.AddComponent<PlayerStateControl>();
        control.playerinterface = go.AddComponent<PlayerInterface>();
        var seen = new List<string>();
        // Logging playerstate inside each callback shows the exit fires while the state still
        // reads idle, and the entry fires after it reads move.
        control.playerinterface.event_endidle.Add(() => seen.Add("out idle " + control.playerstate));
        control.playerinterface.event_beginmove.Add(() => seen.Add("in move " + control.playerstate));
        control.playerinterface.event_moving.Add(() => seen.Add("moving"));

        control.playerstate = PlayerState.move;
        // Assigning the same state again must add no callbacks, since the expected list holds each
        // entry only once.
        control.playerstate = PlayerState.move;
        Engine.Step();

        Assert.Equal(new[] { "out idle idle", "in move move", "moving" }, seen);
    }
}
