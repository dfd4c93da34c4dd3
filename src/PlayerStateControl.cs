/*
 * Drives a player state machine by dispatching to the handler lists held on a PlayerInterface.
 * Assigning playerstate to a new value runs the leaving state's exit handlers, stores the new
 * state, then runs its entry handlers. Update runs the current state's per-frame handlers every
 * frame. The three tables mapping states to these dispatchers are built in Awake, so the state
 * must not be assigned before then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerStateControl : MonoBehaviour {

    public PlayerInterface playerinterface;
    /// <summary>
    /// Starts as idle, the enum's zero value, without running idle's entry handlers.
    /// </summary>
    PlayerState _playerstate;
    public PlayerState playerstate
    {
        get{return _playerstate;}
        set
        {
            // Assigning the same state is ignored, so no exit or entry handlers repeat.
            if(_playerstate != value)
            { OutStateEvent(_playerstate);InStateEvent(value); }
        }
    }
    
    /// <summary>
    /// Dead and anim have no exit entry, so leaving them runs nothing.
    /// </summary>
    Dictionary<PlayerState, Action> OutStateFunc;
    /// <summary>
    /// Every one of the ten states has an entry dispatcher.
    /// </summary>
    Dictionary<PlayerState, Action> InStateFunc;
    /// <summary>
    /// Dead, cantcontrol and anim have no per-frame dispatcher, so Update does nothing while in
    /// them.
    /// </summary>
    Dictionary<PlayerState, Action> StatingFunc;


    void Awake()
    {
        // Build order among the three does not matter, but all must exist before the first state
        // change or Update.
        SetOutStateEvent();
        SetInStateEvent();
        SetStatingEvent();
    }

    void SetOutStateEvent()
    {
        OutStateFunc = new Dictionary<PlayerState, Action>();
        OutStateFunc.Add(PlayerState.idle, OutIdle);
        OutStateFunc.Add(PlayerState.sleep, OutSleep);
        OutStateFunc.Add(PlayerState.move, OutMove);
        OutStateFunc.Add(PlayerState.fly, OutFly);
        OutStateFunc.Add(PlayerState.cantcontrol, OutCantControl);
        OutStateFunc.Add(PlayerState.clampcatch, OutClampCatch);
        OutStateFunc.Add(PlayerState.sucking, OutSucking);
        OutStateFunc.Add(PlayerState.inwind, OutInWind);
    }
    void SetInStateEvent()
    {
        InStateFunc = new Dictionary<PlayerState, Action>();
        InStateFunc.Add(PlayerState.idle, InIdle);
        InStateFunc.Add(PlayerState.sleep, InSleep);
        InStateFunc.Add(PlayerState.move, InMove);
        InStateFunc.Add(PlayerState.fly, InFly);
        InStateFunc.Add(PlayerState.dead, InDead);
        InStateFunc.Add(PlayerState.cantcontrol, InCantControl);
        InStateFunc.Add(PlayerState.clampcatch, InClampCatch);
        InStateFunc.Add(PlayerState.sucking, InSucking);
        InStateFunc.Add(PlayerState.inwind, InInWind);
        InStateFunc.Add(PlayerState.anim, InAnim);
    }
    void SetStatingEvent()
    {
        StatingFunc = new Dictionary<PlayerState, Action>();
        StatingFunc.Add(PlayerState.idle, Idling);
        StatingFunc.Add(PlayerState.sleep, Sleeping);
        StatingFunc.Add(PlayerState.move, Moving);
        StatingFunc.Add(PlayerState.fly, Flying);
        StatingFunc.Add(PlayerState.clampcatch, Clamping);
        StatingFunc.Add(PlayerState.sucking, Sucking);
        StatingFunc.Add(PlayerState.inwind, InWinding);
    }

    void OutIdle()
    { for (int i = 0; i < playerinterface.event_endidle.Count; i++)  playerinterface.event_endidle[i](); }
    void OutSleep()
    { for (int i = 0; i < playerinterface.event_endsleep.Count; i++)  playerinterface.event_endsleep[i](); }
    void OutMove()
    { for (int i = 0; i < playerinterface.event_endmove.Count; i++)  playerinterface.event_endmove[i](); }
    void OutFly()
    { for (int i = 0; i < playerinterface.event_endfly.Count; i++) playerinterface.event_endfly[i](); }
    void OutCantControl()
    { for (int i = 0; i < playerinterface.event_endcantcontrol.Count; i++) playerinterface.event_endcantcontrol[i](); }
    void OutClampCatch()
    { for (int i = 0; i < playerinterface.event_outclamp.Count; i++) playerinterface.event_outclamp[i](); }
    void OutSucking()
    { for (int i = 0; i < playerinterface.event_outtosuck.Count; i++) playerinterface.event_outtosuck[i](); }
    void OutInWind()
    { for (int i = 0; i < playerinterface.event_outwind.Count; i++) playerinterface.event_outwind[i](); }
    void InIdle()
    { for (int i = 0; i < playerinterface.event_beginidle.Count; i++) playerinterface.event_beginidle[i](); }
    void InSleep()
    { for (int i = 0; i < playerinterface.event_beginsleep.Count; i++) playerinterface.event_beginsleep[i](); }
    void InMove()
    { for (int i = 0; i < playerinterface.event_beginmove.Count; i++) playerinterface.event_beginmove[i](); }
    void InFly()
    { for (int i = 0; i < playerinterface.event_beginfly.Count; i++) playerinterface.event_beginfly[i](); }
    void InDead()
    { for (int i = 0; i < playerinterface.event_dead.Count; i++) playerinterface.event_dead[i](); }
    void InCantControl()
    { for (int i = 0; i < playerinterface.event_begincantcontrol.Count; i++) playerinterface.event_begincantcontrol[i](); }
    void InClampCatch()
    { for (int i = 0; i < playerinterface.event_inclamp.Count; i++) playerinterface.event_inclamp[i](); }
    void InSucking()
    { for (int i = 0; i < playerinterface.event_intosuck.Count; i++) playerinterface.event_intosuck[i](); }
    void InInWind()
    { for (int i = 0; i < playerinterface.event_inwind.Count; i++) playerinterface.event_inwind[i](); }
    void InAnim()
    { for (int i = 0; i < playerinterface.event_anim.Count; i++) playerinterface.event_anim[i](); }
    void Idling()
    { for (int i = 0; i < playerinterface.event_idling.Count; i++) playerinterface.event_idling[i](); }
    void Sleeping()
    { for (int i = 0; i < playerinterface.event_sleeping.Count; i++) playerinterface.event_sleeping[i](); }
    void Moving()
    { for (int i = 0; i < playerinterface.event_moving.Count; i++) playerinterface.event_moving[i](); }
    void Flying()
    { for (int i = 0; i < playerinterface.event_flying.Count; i++) playerinterface.event_flying[i](); }
    void Clamping()
    { for (int i = 0; i < playerinterface.event_clamping.Count; i++) playerinterface.event_clamping[i](); }
    void Sucking()
    { for (int i = 0; i < playerinterface.event_sucking.Count; i++) playerinterface.event_sucking[i](); }
    void InWinding()
    { for (int i = 0; i < playerinterface.event_winding.Count; i++) playerinterface.event_winding[i](); }
    
    /// <summary>
    /// Exit runs before _playerstate changes, so exit handlers still read the old state.
    /// </summary>
    void OutStateEvent(PlayerState state)
    {
        // ContainsKey guards turn a state absent from a table into a silent no-op.
        if( OutStateFunc.ContainsKey(state) )
        { OutStateFunc[state](); }
    }
    void InStateEvent(PlayerState state)
    {
        // The state is stored before the entry handlers run, so they already read the new state. A
        // handler that assigns another state therefore exits this one properly.
        _playerstate = state;
        if( InStateFunc.ContainsKey(state) )
        { InStateFunc[state](); }
    }
    void ContinuousStateEvent(PlayerState state)
    {
        if( StatingFunc.ContainsKey(state) )
        { StatingFunc[state](); }
    }

    void Update()
    {
        // Runs the per-frame handlers for whatever state is current, once per frame.
        ContinuousStateEvent(_playerstate);
    }

    
}

/// <summary>
/// idle is listed first, so it is the zero value an unset field holds.
/// </summary>
public enum PlayerState
{
    idle,
    sleep,
    move,
    fly,
    dead,
    cantcontrol,
    clampcatch,
    sucking,
    inwind,
    anim
}
