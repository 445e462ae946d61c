/*
 * Game stages in declaration order, valued 0 for StartMenu through 6 for InGame.
 */
using UnityEngine;

namespace CALVINEX
{
    public enum GameStage {
        StartMenu,
        LoadMachine,
        TitleScreen,
        MonsterSelectMenu,
        Intro,
        Loading,
        InGame
    }
}
