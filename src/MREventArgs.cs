/*
 * Event argument that carries a single GameEvent code, set to None when built without one, for
 * race, runner state, collision and slow-zone handlers.
 */
using UnityEngine;
using System;

public class MREventArgs : EventArgs 
{
    public enum GameEvent
    {
        None = 0,
        RaceStateChange = 1,
        RunnerStateChanged = 2, // 玩家狀態改變    
        RunnersCollided = 3,  // 玩家碰撞
        RunnerSlowZone = 4,  // 進入減速區
    }

    public MREventArgs(GameEvent e)
    {
        eve = e; 
    }

    public MREventArgs()
    {
        eve = GameEvent.None;  
    }

   
    #region Attribute

    public GameEvent eve;

    #endregion
}
