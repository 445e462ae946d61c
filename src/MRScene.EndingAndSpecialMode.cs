/*
 * Drives the end of a race and the special-mode round cycle. While in race, CheckEnding marks
 * runners that reach the end of their track. When the main runner finishes, it estimates times for
 * the others, sorts the controllers, sets win or lose and calls RaceEnding, which either opens the
 * continue popup or moves to Ending. CheckEnded then waits for the camera and for _menuStayTime
 * before RaceEnded sets Ended, and Relive either resumes the race or completes the ending. Other
 * helpers lock player control, advance or restart special rounds, fire trigger reactors and apply
 * equipment through the shared equip field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MRScene : MonoBehaviour
{
    /// <summary>
    /// Fading in locks every barge, charge attack and lane move, and fading out restores them and
    /// clears all track locks.
    /// </summary>
    private void SpecialFadeIn()
    {
        this.DisablePlayerControl(true);
    }

    private void SpeicalFadeOut()
    {
        this.DisablePlayerControl(false);
        this.UnlockAllTracks();
    }

    /// <summary>
    /// True disables all seven barge, charge-attack and sideways-move inputs at once and false
    /// re-enables them, so there is no per-input control here.
    /// </summary>
    public void DisablePlayerControl(bool able)
    {
        this._mainRunnerController.DisableBargeBack = able;
        this._mainRunnerController.DisableBargeFront = able;
        this._mainRunnerController.DisableBargeLeft = able;
        this._mainRunnerController.DisableBargeRight = able;
        this._mainRunnerController.DisableCharegeAttack = able;
        this._mainRunnerController.DisableMoveLeft = able;
        this._mainRunnerController.DisableMoveRight = able;
    }

    public void UnlockAllTracks()
    {
        for (int i = 0; i < this._trackLines.Length; i++)
        {
            if (this._trackLines[i].isLock)
            {
                this._trackLines[i].isLock = false;
            }
        }
    }

    /// <summary>
    /// Advances a special-mode round. Distance resets to 0, the NPC and round levels rise by one
    /// and the next group is chosen. The old round's triggers are then recycled and their object
    /// destroyed before buildGamePlaySpecial and AddRandomTrigger set up the new round.
    /// </summary>
    public void CheckSpecialLevelUp()
    {
        this._specialData.MaxDistance = 0;
        this._specialData.NpcLevel++;
        this._specialData.RoundLevel++;
        this._specialData.NpcData.LevelUp(true);
        this.IncreaseSpecialGroupLevel();
        this._mainRunnerController.ResetMoveInSpecial();
        this.RecycleTriggerData();
        this._counter.RemoveControllers();
        UnityEngine.Object.DestroyObject(this._specialData.Triggers);
        this._specialData.Triggers = null;
        MRHelper.buildGamePlaySpecial(Global.selectedLevel.Gameplay, Global.GamePlay, Global.TrackLines, 0, 1, true);
        MRHelper.AddRandomTrigger(Global.selectedLevel.Gameplay, Global.GamePlay, Global.TrackLines, 1);
    }

    public void IncreaseSpecialGroupLevel()
    {
        // Runs once the shuffled list is used up: CurIndex goes back to 0 and GroupLevel rises,
        // wrapping to 1 when GetGamePlayLevelInfo has no entry for the new level. An empty list
        // skips this step, so the first call builds the list.
        if (this._specialData.GroupIndexList.Count > 0 && this._specialData.CurIndex >= this._specialData.GroupIndexList.Count)
        {
            this._specialData.CurIndex = 0;
            this._specialData.GroupLevel++;
            if (this._specialData.Info.GetGamePlayLevelInfo(this._specialData.GroupLevel) == null)
            {
                this._specialData.GroupLevel = 1;
            }
        }
        // At index 0 the list is rebuilt from the group keys of the current GroupLevel.
        if (this._specialData.CurIndex == 0)
        {
            this._specialData.GroupIndexList.Clear();
            using (Dictionary<int, GroupGamePlayInfo>.KeyCollection.Enumerator enumerator = this._specialData.Info.GetGamePlayLevelInfo(this._specialData.GroupLevel).Keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int current = enumerator.Current;
                    this._specialData.GroupIndexList.Add(current);
                }
            }
            // Fisher–Yates shuffle: each slot from the end down to 1 swaps with a random slot in
            // 0..i, and i + 1 is used because the int Random.Range excludes its upper bound.
            for (int i = this._specialData.GroupIndexList.Count - 1; i > 0; i--)
            {
                int index = UnityEngine.Random.Range(0, i + 1);
                int value = this._specialData.GroupIndexList[i];
                this._specialData.GroupIndexList[i] = this._specialData.GroupIndexList[index];
                this._specialData.GroupIndexList[index] = value;
            }
        }
        // Each call hands out the next shuffled key. Keys {3, 5, 7} shuffled to [7, 3, 5] give 7,
        // 3 and 5 on three calls, and the fourth call starts a new level.
        this._specialData.GroupIndex = this._specialData.GroupIndexList[this._specialData.CurIndex];
        this._specialData.CurIndex++;
    }

    /// <summary>
    /// Restarts the same round. The track spline and camera go back to their start and the round's
    /// triggers are cleared as in CheckSpecialLevelUp, but no level changes, and then control and
    /// track locks are released.
    /// </summary>
    public void RestartSpecialMode()
    {
        this._mainRunnerController.Runner.TrackLine.TrackSpline.ReStart();
        this.CameraTrad.Reset();
        this._specialData.MaxDistance = 0;
        this.RecycleTriggerData();
        this._counter.RemoveControllers();
        UnityEngine.Object.DestroyObject(this._specialData.Triggers);
        this._specialData.Triggers = null;
        this.DisablePlayerControl(false);
        this.UnlockAllTracks();
    }

    private void TurnOffCamera()
    {
        if (MRHelper.FindInChildren(this.mainRunner, "Camera", false) != null)
        {
            MRHelper.FindInChildren(this.mainRunner, "Camera", false).gameObject.SetActive(false);
        }
    }

    private void CheckEnded()
    {
        if (this._state == MRRaceState.Ending)
        {
            // Acts only once the camera's moveLength has reached the main runner's: at or behind
            // it when going forward, at or beyond it when going backward.
            if (this._isForward && MRCameraManager.Instance.Utility.moveLength <= this._mainRunnerController.Runner.MoveUtility.moveLength || !this._isForward && MRCameraManager.Instance.Utility.moveLength >= this._mainRunnerController.Runner.MoveUtility.moveLength)
            {
                // While the end stage is off, _menuStayTime counts down by frame time. Once it
                // drops below zero the end stage is enabled, the counter gets EndRank and
                // RaceEnded runs, and enabling _endStage keeps this from running twice.
                if (!this._endStage.enabled)
                {
                    this.MenuStay = true;
                    this._menuStayTime -= Time.deltaTime;
                    if (this._menuStayTime < 0f)
                    {
                        this._endStage.enabled = true;
                        if (this._counter != null)
                        {
                            this._counter.GameEnded(this.EndRank);
                        }
                        this.RaceEnded();
                    }
                }
            }
        }
    }

    private void CheckEnding()
    {
        if (this._state == MRRaceState.InRace)
        {
            MRRunnerController[] controllers = this._controllers;
            for (int i = 0; i < controllers.Length; i++)
            {
                MRRunnerController controller = controllers[i];
                MRRunner runner = controller.Runner;
                // Special mode never ends by reaching the track length when forward. The !IsFinish
                // guard applies to both directions.
                if ((this._currentLevel.Mode != MRMode.Special && this._isForward && runner.TrackLine.Length <= runner.MoveUtility.moveLength && !runner.IsFinish) || (!this._isForward && runner.MoveUtility.moveLength <= 0f && !runner.IsFinish))
                {
                    // The finish time is recorded at the crossing, and IsFinish stops the runner
                    // from being handled again on later calls.
                    controller.ReachTime = this.GetRaceTime();
                    runner.IsFinish = true;
                    // Only the main runner's finish settles the race, and only once, because the
                    // finish-win and finish-lose states are excluded.
                    if (controller.State != MRRunnerState.RS_Finish_Lose && controller.State != MRRunnerState.RS_Finish_Win && controller.isMainRunner)
                    {
                        System.Random random = new System.Random();
                        int finishedCount = 0;
                        MRRunnerController[] allControllers = this._controllers;
                        for (int j = 0; j < allControllers.Length; j++)
                        {
                            MRRunnerController otherController = allControllers[j];
                            otherController.RunnerFX.Reset();
                            // The main runner was marked finished just above, so it skips the
                            // first branch, and the != test keeps it out of finishedCount, which
                            // therefore counts the others already past the line.
                            if (!otherController.Runner.IsFinish)
                            {
                                // Unfinished runners get an estimate 1 to 2 seconds after now. At
                                // a race time of 62.0 they fall between 63.0 and 64.0, so they
                                // rank behind the main runner.
                                otherController.ReachTime = this.GetRaceTime() + 1f + (float)random.NextDouble();
                            }
                            else if (otherController != this._mainRunnerController)
                            {
                                finishedCount++;
                            }
                        }
                        Array.Sort<MRRunnerController>(this._controllers);
                        if (controller.NeedSetEndState())
                        {
                            // When no other runner finished first the result is a win, otherwise a
                            // lose, and the same count is passed to RaceEnding as the rank, so 0
                            // is first place.
                            if (finishedCount == 0)
                            {
                                controller.ChangeState(MRRunnerState.RS_Finish_Win);
                            }
                            else
                            {
                                controller.ChangeState(MRRunnerState.RS_Finish_Lose);
                            }
                        }
                        this.RaceEnding(finishedCount);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends the race now for the main runner whatever its distance. Unlike CheckEnding, it also
    /// marks unfinished runners as finished, while finishedCount still counts only runners that had
    /// finished before the call.
    /// </summary>
    public void EndRaceNow()
    {
        if (this._state == MRRaceState.InRace)
        {
            MRRunnerController[] controllers = this._controllers;
            for (int i = 0; i < controllers.Length; i++)
            {
                MRRunnerController controller = controllers[i];
                MRRunner runner = controller.Runner;
                if (!runner.IsFinish && controller.isMainRunner)
                {
                    controller.ReachTime = this.GetRaceTime();
                    runner.IsFinish = true;
                    if (controller.State != MRRunnerState.RS_Finish_Lose && controller.State != MRRunnerState.RS_Finish_Win && controller.isMainRunner)
                    {
                        System.Random random = new System.Random();
                        int finishedCount = 0;
                        MRRunnerController[] allControllers = this._controllers;
                        for (int j = 0; j < allControllers.Length; j++)
                        {
                            MRRunnerController otherController = allControllers[j];
                            otherController.RunnerFX.Reset();
                            if (!otherController.Runner.IsFinish)
                            {
                                otherController.ReachTime = this.GetRaceTime() + 1f + (float)random.NextDouble();
                                otherController.Runner.IsFinish = true;
                            }
                            else if (otherController != this._mainRunnerController)
                            {
                                finishedCount++;
                            }
                        }
                        Array.Sort<MRRunnerController>(this._controllers);
                        if (controller.NeedSetEndState())
                        {
                            if (finishedCount == 0)
                            {
                                controller.ChangeState(MRRunnerState.RS_Finish_Win);
                            }
                            else
                            {
                                controller.ChangeState(MRRunnerState.RS_Finish_Lose);
                            }
                        }
                        this.RaceEnding(finishedCount);
                    }
                }
            }
        }
    }

    public bool CheckIsNormalMode()
    {
        // True for every mode except TimeAttack.
        return this._currentLevel.Mode != MRMode.TimeAttack;
    }

    public bool IsFirst
    {
        get
        {
            return this._rank == 0;
        }
    }

    public void RaceEnded()
    {
        MRRaceStateEventArgs args = new MRRaceStateEventArgs();
        args.currentState = MRRaceState.Ended;
        // The old state is read from _state before it is overwritten, so the args record the
        // transition.
        args.oldState = this._state;
        this.ns(this, args);
        this._state = MRRaceState.Ended;
        this._sceneGUI.EndedRace();
    }
    public void RaceEnding(int rank)
    {
        // Without a help monster, the continue popup opens instead in these cases: always in
        // Special mode, in Normal and Challenge with HP at or below 0, and in Boss once
        // Counter.EndHurtCount is set. In those cases _rank and _state stay unchanged until Relive
        // decides.
        if (!Global.UseHelpMonster && (CurrentLevel.Mode == MRMode.Special || (CurrentLevel.Mode == MRMode.Normal && _mainRunnerController.HP <= 0) || (CurrentLevel.Mode == MRMode.Challenge && _mainRunnerController.HP <= 0) || (CurrentLevel.Mode == MRMode.Boss && Counter.EndHurtCount)))
        {
            _sceneGUI.uiManager.openPopUI(MRUIType.UIContinueEndless, 0.5f, true);
        }
        else
        {
            this._rank = rank;
            this.raceEnding();
        }
    }
    private void raceEnding()
    {
        MRRaceStateEventArgs args = new MRRaceStateEventArgs();
        args.currentState = MRRaceState.Ending;
        args.oldState = this._state;
        this.ns(this, args);
        this._state = MRRaceState.Ending;
        // The GUI may be absent, hence the check, and the victory sound plays either way.
        if (this._sceneGUI)
        {
            this._sceneGUI.EndRace();
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_Level_Victory, this.MainCamera.gameObject);
    }

    /// <summary>
    /// Accepting revives the main runner. The race state returns to InRace, IsFinish is cleared so
    /// CheckEnding can fire again, health is fully restored, the Boss finish UI is refreshed, and
    /// all coroutines on this behaviour stop, including pending triggerByTurn sequences. Declining
    /// completes the ending.
    /// </summary>
    public void Relive(bool ok)
    {
        if (ok)
        {
            this._state = MRRaceState.InRace;
            this._mainRunnerController.Runner.IsFinish = false;
            if (this._mainRunnerController.RunnerFX.ProSkillRing != null)
            {
                this._mainRunnerController.RunnerFX.ProSkillRing.Restart();
            }
            this._mainRunnerController.RecoverAllHealth();
            if (this.CurrentLevel.Mode == MRMode.Boss)
            {
                this.Counter.updateFinishConditionUI(false);
            }
            base.StopAllCoroutines();
            this._reviveCount++;
        }
        else
        {
            this.raceEnding();
        }
        // Time scale returns to 1 on both paths.
        Time.timeScale = 1f;
    }

    private void CheckShowWarning(bool showWarning)
    {
        // Show or hide is called only when the requested flag differs from _affectorShowWarning,
        // so repeated calls with the same value do nothing.
        if (!this._affectorShowWarning && showWarning == true)
        {
            this._mainRunnerController.showWarning();
            this._affectorShowWarning = showWarning;
        }
        else if (this._affectorShowWarning && showWarning == false)
        {
            this._mainRunnerController.hideWarning();
            this._affectorShowWarning = showWarning;
        }
    }

    public void triggerByReactors(MRTriggerReactor[] reactors, float intervalTime)
    {
        // A positive interval fires the reactors one by one in a coroutine, and zero or less fires
        // them all at once. Either way, MRNPCController_FlyBird reactors are skipped when
        // _noSkyModeAssets is set.
        if (intervalTime > 0f)
        {
            base.StartCoroutine(this.triggerByTurn(reactors, intervalTime));
        }
        else
        {
            foreach (MRTriggerReactor reactor in reactors)
            {
                if (this._noSkyModeAssets && reactor is MRNPCController_FlyBird)
                {
                    continue;
                }
                reactor.OnTriggered();
            }
        }
    }

    private IEnumerator triggerByTurn(MRTriggerReactor[] reactors, float intervalTime)
    {
        foreach (MRTriggerReactor reactor in reactors)
        {
            if (this._noSkyModeAssets && reactor is MRNPCController_FlyBird)
            {
                continue;
            }
            // The wait comes before each firing, so with an interval of 0.5 three reactors fire at
            // 0.5, 1.0 and 1.5 seconds, and skipped birds cost no wait.
            yield return new WaitForSeconds(intervalTime);
            reactor.OnTriggered();
        }
        yield break;
    }

    public void npcHitCameraEffect()
    {
        this._cameraEffectManager.doEffectAction();
    }

    public void camreaEffect(int factor)
    {
        this.cameraMode = factor;
    }

    public void cameraEffectMode(PlayerControlType factor)
    {
        this.playerControl = factor;
    }

    private IEnumerator cameraEffectRecover()
    {
        // After four seconds this undoes camreaEffect and cameraEffectMode by setting cameraMode
        // back to -1 and playerControl to normal.
        yield return new WaitForSeconds(4f);
        this.cameraMode = -1;
        this.playerControl = PlayerControlType.normal;
        yield break;
    }

    public void MoveScreen(bool direction)
    {
        MRCameraManager.Instance.CameraTradittional.MoveScreen(direction);
    }

    public bool IsMoveScreen()
    {
        // True while the traditional camera is changing or the laser camera has stopped.
        return MRCameraManager.Instance.CameraTradittional.IsChange || MRCameraManager.Instance.CameraLaser.StopPlay;
    }

    public bool canMove()
    {
        return MRCameraManager.Instance.CameraTradittional._canMove;
    }

    public void UpdateMonsterEquipment(MRRunnerController con)
    {
        // The equipment is looked up among mainRunner's children, not from con, and a newly added
        // component gets MRStart before any items are applied.
        equip = mainRunner.GetComponentInChildren<MRRunnerEquipment>();
        if (equip == null)
        {
            equip = mainRunner.AddComponent<MRRunnerEquipment>();
            equip.MRStart();
        }
        SetDefaultMonsterEquipment(con);
    }

    public void AddMonsterEquipment(GameObject obj, MRMonsterProfile monsterProfile)
    {
        // Here the component must be on obj itself. Both methods store it in the shared equip
        // field that RefreshMosnter reads, so it must be set before the Set calls.
        equip = obj.GetComponent<MRRunnerEquipment>();
        if (equip == null)
        {
            equip = obj.AddComponent<MRRunnerEquipment>();
            equip.MRStart();
        }
        SetRelayBatonMonsterEquipment(monsterProfile);
    }

    private void SetDefaultMonsterEquipment(MRRunnerController con)
    {
        // With a help monster, only its non-null equipped items are applied, each by shop id.
        // Otherwise every shop item is checked against the profile for SelectedCharacterId plus
        // MONSTER_INDEX_START and applied if it is in the EQUIP state.
        if (Global.UseHelpMonster)
        {
            foreach (MRItemShopProfile itemShopProfile in MRData.Instance.UserProfile.CurHelpMonsterProfile.equipItems)
            {
                if (itemShopProfile != null)
                {
                    ShopInfo info = ShopInfoMgr.GetInstance().getInfoById(itemShopProfile.id);
                    RefreshMosnter(MRData.Instance.UserProfile.CharacterProfile.HelpMonsterProfile.MonsterID, info.Id, info.Type);
                }
            }
        }
        else
        {
            foreach (ShopInfo shopInfo in ShopInfoMgr.GetInstance().Infos.Values)
            {
                int monsterID = con.ID;
                int id = shopInfo.Id;
                MRItemShopProfile itemShopProfile = MRData.Instance.UserProfile.GetMonsterItemShopProfile(MRData.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START, id);
                if (itemShopProfile != null && itemShopProfile.ItemState == ItemState.EQUIP)
                {
                    RefreshMosnter(monsterID, id, shopInfo.Type);
                }
            }
        }
    }

    private void SetRelayBatonMonsterEquipment(MRMonsterProfile monsterProfile)
    {
        // Applies every shop item that the given monster has in the EQUIP state.
        foreach (ShopInfo shopInfo in ShopInfoMgr.GetInstance().Infos.Values)
        {
            MRItemShopProfile itemShopProfile = MRData.Instance.UserProfile.GetMonsterItemShopProfile(monsterProfile.MonsterID, shopInfo.Id);
            if (itemShopProfile != null && itemShopProfile.ItemState == ItemState.EQUIP)
            {
                RefreshMosnter(monsterProfile.MonsterID, shopInfo.Id, shopInfo.Type);
            }
        }
    }

    private void RefreshMosnter(int monsterId, int index, ShopEnum _shopEnum)
    {
        // Applies the item by index and shop type to whatever equipment the equip field currently
        // holds.
        MRShopUIItem.RefreshMosnter(this.equip, index, _shopEnum);
    }
}
