/*
 * Runs a boss hammer attack in one of two forms chosen by type: a tail hammer, or one or more rock
 * tentacles. MRStart creates the objects under the runner's parent and, for conditional rock
 * attacks, count - 1 extra tentacles, each with its own shadow, MRRunner and collider. doLogic
 * shows the objects and gives each tentacle a mode and a target lane. A finish callback from the
 * hammer or tentacle hides the object and ends the skill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CALVINEX;

public class MRSkillHammer : MRSkillBase
{
    public MRNPCControllerBase npcController;

    MRRunnerController _runnerController;
    MRRunner _runner;
    MRScene _scene;

    GameObject skillObjectRes;
    GameObject skillGO;
    GameObject skillShadowRes;
    GameObject skillShadowGO;
    MRSkillTentacle skillTentacle;
    MRSkillTailHammer _tailHammer;
    /// <summary>
    /// Number of strikes: the main object plus count - 1 extra tentacles in the rock form, or the
    /// strike count passed to the tail hammer.
    /// </summary>
    public int count = 3;

    public HammerType type;

    /// <summary>
    /// Extra tentacle objects and their components, kept in the same order so index i refers to one
    /// tentacle in both lists.
    /// </summary>
    List<GameObject> skillGOGroup = new List<GameObject>();
    List<MRSkillTentacle> tentacleGroup = new List<MRSkillTentacle>();

    /// <summary>
    /// Scratch list of free lanes, used by getRandomIndex.
    /// </summary>
    List<int> indexGroup = new List<int>();

    /// <summary>
    /// When set, rock tentacles take their modes from the NPC controller or skillMode and the extra
    /// tentacles are created.
    /// </summary>
    public bool useSkillCondition = false;

    public int skillMode=-1;

    public override void MRStart()
    {
        _scene = MRScene.Instance;
        _runnerController = _scene.GetMainRunnerController();
        _runner = _scene.GetMainRunnerController().Runner;

        switch (type)
        {
            case HammerType.Hammer:
                skillObjectRes = MRAssetManager.Instance.Load("GO_Skill_Hammer") as GameObject;
                if (skillObjectRes == null)
                {
                    // The hammer asset is loaded a second time with the same name if the first
                    // load returned nothing.
                    skillObjectRes = MRAssetManager.Instance.Load("GO_Skill_Hammer") as GameObject;
                }
                skillGO = Instantiate(skillObjectRes) as GameObject;
                skillGO.transform.parent = _runner.transform.parent;
                skillGO.transform.localPosition = new Vector3(0, 0, 0);
                skillGO.transform.localRotation = new Quaternion(0, 0, 0, 0);
                skillGO.transform.localScale = new Vector3(1, 1, 1);
                _tailHammer = skillGO.GetComponent<MRSkillTailHammer>();
                _tailHammer.MRStart();
                skillGO.SetActive(false);
                _tailHammer.onHandleAttackFinish = new HandleTailFinish(onSkillFinish);
                break;
            case HammerType.Rock:
                skillObjectRes = MRAssetManager.Instance.Load("GO_SKill_Hammer_Rock") as GameObject;
                // Falls back to a second spelling of the rock asset name.
                if (skillObjectRes == null)
                {
                    skillObjectRes = MRAssetManager.Instance.Load("GO_Skill_Hammer_Rock") as GameObject;
                }

                skillShadowRes = MRAssetManager.Instance.Load("Rock_FS_Shadow") as GameObject;

                skillGO = Instantiate(skillObjectRes) as GameObject;
                skillGO.transform.parent = _runner.transform.parent;
                skillGO.transform.localPosition = new Vector3(0, 0, 0);
                skillGO.transform.localRotation = new Quaternion(0, 0, 0, 0);
                skillGO.transform.localScale = new Vector3(1, 1, 1);

                // The shadow is optional; without the asset the tentacles get no shadow.
                if(skillShadowRes!=null)
                {
                    skillShadowGO = Instantiate(skillShadowRes) as GameObject;
                    skillShadowGO.transform.parent = skillGO.transform;
                    skillShadowGO.transform.localPosition = Vector3.zero;
                    skillShadowGO.transform.localRotation = new Quaternion(0, 0, 0, 0);
                    skillShadowGO.transform.localScale = Vector3.one;
                    skillShadowGO.SetActive(false);
                }

                skillTentacle = skillGO.GetComponent<MRSkillTentacle>();
                skillTentacle.MRStart();
                skillGO.SetActive(false);

                MRSkillTentacle tentacle = skillTentacle;
                if (useSkillCondition)
                {
                    // Tentacles are numbered from 1: the main one is 1 and the extras are 2 to
                    // count.
                    int skillIndex = 1;
                    tentacle.Shadow = skillShadowGO;
                    tentacle.NpcController = npcController;
                    tentacle.waringTime = 0.10f;
                    tentacle.UseSkillCondition = true;
                    tentacle.SkillMode = skillMode;
                    tentacle.SkillIndex = skillIndex;
                    skillIndex++;
                    tentacle.Runner = skillGO.AddComponent<MRRunner>();
                    tentacle.Runner.MRStart(_scene);
                    tentacle.Box = skillGO.GetComponent<BoxCollider>();
                    // Starts at 1 because the main skillGO already counts as the first strike.
                    for (int i = 1; i < count; i++)
                    {
                        GameObject tempGO = Instantiate(skillObjectRes) as GameObject;
                        tempGO.transform.parent = _runner.transform.parent;
                        tempGO.transform.localPosition = Vector3.zero;
                        tempGO.transform.localRotation = new Quaternion(0, 0, 0, 0);
                        skillGO.transform.localScale = Vector3.one;

                        if (skillShadowRes != null)
                        {
                            // Each extra tentacle gets its own shadow; skillShadowGO is reused as
                            // a variable and ends up holding the last one.
                            skillShadowGO = Instantiate(skillShadowRes) as GameObject;
                            skillShadowGO.transform.parent = tempGO.transform;
                            skillShadowGO.transform.localPosition = Vector3.zero;
                            skillShadowGO.transform.localRotation = new Quaternion(0, 0, 0, 0);
                            skillShadowGO.transform.localScale = Vector3.one;
                            skillShadowGO.SetActive(false);
                        }

                        skillGOGroup.Add(tempGO);
                        tentacle = tempGO.GetComponent<MRSkillTentacle>();
                        tentacle.MRStart();

                        tentacle.Shadow = skillShadowGO;
                        tentacle.NpcController = npcController;
                        // Extra tentacles do not lock onto a target; their lane is given later by
                        // trackSkill.
                        tentacle.LockTarget = false;
                        tentacle.UseSkillCondition = true;
                        tentacle.SkillMode = skillMode;
                        tentacle.SkillIndex = skillIndex;
                        skillIndex++;
                        tentacle.Runner = tempGO.AddComponent<MRRunner>();
                        tentacle.Runner.MRStart(_scene);
                        tentacle.Box = tempGO.GetComponent<BoxCollider>();
                        tentacle.onHandleAttackFinish = new HandleAttackFinish(onSkillFinish);

                        tentacle.waringTime = 0.10f;

                        tentacleGroup.Add(tentacle);

                        tempGO.SetActive(false);


                    }
                }

                // tentacle here is the last one configured: the main tentacle when no extras were
                // made, otherwise the last extra.
                tentacle.onHandleAttackFinish = new HandleAttackFinish(onSkillFinish);

                break;
        }

        skillType = MRSkillType.Hammer;
        base.MRStart();
    }



    public override void MRUpdate()
    {
        base.MRUpdate();
    }

    public override void Reset()
    {
        if (skillTentacle != null)
        {
            skillTentacle.Reset();
        }

        if (_tailHammer != null)
        {
            _tailHammer.Reset();
        }

        if (skillGO != null && skillGO.activeSelf)
        {
            skillGO.transform.localPosition = new Vector3(0, 0, 0);
            skillGO.SetActive(false);
        }

        // Extra tentacles are reset and hidden at their parent's origin, as the main object is
        // above.
        foreach (MRSkillTentacle item in tentacleGroup)
        {
            item.Reset();
        }

        foreach (var item in skillGOGroup)
        {
            if (item.activeSelf)
            {
                item.transform.localPosition = Vector3.zero;
                item.SetActive(false);
            }
        }
        
        // Clears the scratch lane list so no stale lanes remain for the next cast.
        indexGroup.Clear();
        base.Reset();
    }

    public override void ResetData()
    {
        if (skillTentacle != null) 
        {
            skillTentacle.preLeftTime = 1.0f;
        }
        base.ResetData();
    }

    public override void excute()
    {
        base.excute();
    }

    public override void doLogic()
    {
        skillGO.transform.localPosition = new Vector3(0, 0, 0);
        skillGO.SetActive(true);
        if (useSkillCondition)
        {
            // NONE, RANDOM and BEST all take the mode from the NPC controller's list, using entry
            // 0 for the main tentacle and entry i + 1 for extra tentacle i.
            if (skillMode == (int)AI.Mode.NONE || skillMode == (int)AI.Mode.RANDOM || skillMode == (int)AI.Mode.BEST)
            {
                skillTentacle.CurMode = npcController.AllMode[0];
            }
            else
            {
                skillTentacle.CurMode = skillMode;

            }
            skillTentacle.startSkill(_runner.gameObject);
            foreach (var item in skillGOGroup)
            {
                item.transform.localPosition = Vector3.zero;
                item.SetActive(true);
            }

            if (count > 1)
            {
                int[] RandomIndexArray;
                // Random lanes avoid the runner's lane when the main tentacle tracks the runner or
                // the NPC shares that lane; otherwise they avoid the NPC's lane.
                if (skillTentacle.CurMode == (int)AI.Mode.TRACK || _runner.TrackLine.trackId == npcController.trackId)
                {
                    RandomIndexArray = getRandomIndex(_runner.TrackLine.trackId, count - 1);
                }
                else
                {
                    RandomIndexArray = getRandomIndex(npcController.trackId, count - 1);
                }


                for (int i = 0; i < tentacleGroup.Count; i++)
                {
                    if (skillMode == (int)AI.Mode.NONE || skillMode == (int)AI.Mode.RANDOM || skillMode == (int)AI.Mode.BEST)
                    {
                        tentacleGroup[i].CurMode = npcController.AllMode[i + 1];
                    }
                    else
                    {
                        tentacleGroup[i].CurMode = skillMode;

                    }

                    // TRACK aims at the runner's lane, NPC at the NPC's lane, and any other mode
                    // at a random free lane.
                    if (tentacleGroup[i].CurMode == (int)AI.Mode.TRACK)
                    {
                        tentacleGroup[i].trackSkill(_runner.gameObject, _runner.TrackLine.trackId);
                    }
                    else if(tentacleGroup[i].CurMode == (int)AI.Mode.NPC)
                    {
                        tentacleGroup[i].trackSkill(_runner.gameObject, npcController.trackId);
                    }
                    else
                    {
                        tentacleGroup[i].trackSkill(_runner.gameObject, RandomIndexArray[i]);
                    }
                    
                }
            }
        }
        else
        {
            // Without the condition flag the tail hammer runs the attack with the strike count and
            // the skill rate.
            _tailHammer.LeftTimeChange();
            _tailHammer.startSkill(_runner.gameObject, count,_skillRate);
        }
        base.doLogic();
    }


    /// <summary>
    /// Collects the unlocked lanes 0 to 4 except include, then draws count of them without repeats.
    /// For example, with no lanes locked and include 2 the list is {0, 1, 3, 4}; each draw removes
    /// the lane it picks.
    /// </summary>
    int[] getRandomIndex(int include, int count)
    {

        indexGroup.Clear();

        int[] result = new int[count];

        for (int i = 0; i <= 4; i++)
        {

            if (MRScene.Instance.GetTrackLine(i).isLock)
            {

            }
            else
            {
                if (i != include)
                {
                    indexGroup.Add(i);
                }
            }
        }

        for (int i = 0; i < count; i++)
        {
            // Random.Range with int bounds excludes its upper bound, so the index falls in 0 to
            // Count - 2, and is 0 when at most one lane is left.
            int randomIndex = UnityEngine.Random.Range(0, indexGroup.Count - 1 <= 0 ? 0 : indexGroup.Count - 1);

            result[i] = indexGroup[randomIndex];

            indexGroup.RemoveAt(randomIndex);

        }

        return result;

    }

    /// <summary>
    /// Callback for both hammer forms: it hides the main object and ends the skill.
    /// </summary>
    private void onSkillFinish()
    {
        skillGO.SetActive(false);
        skillFnish();
    }

}
