/*
 * Fires the tentacle hazard once, when the main runner passes this object's z position. Setup
 * waits a frame for the scene, registers this trigger and loads the prefab. Update then
 * instantiates the prefab beside the runner and runs MRStart and startSkill, and Reset destroys
 * the copy so the trigger can fire again.
 */
using System.Collections;
using UnityEngine;

public class MRSkillTentacleTrigger : MonoBehaviour
{
    private MRRunner _runner;
    private MRScene _scene;

    private GameObject skillObjectRes; // 技能模型
    private bool _isUsed;
    GameObject skillGO;
    void Start()
    {
        StartCoroutine(waitForSetup());
        
    }

    private IEnumerator waitForSetup()
    {
        // Yielding here waits one frame.
        yield return 1;
        _scene = MRScene.Instance;
        _scene.AddSkillTentacleTrigger(this);
        _runner = _scene.GetMainRunnerController().Runner;

        this.skillObjectRes = Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_Skill_Tentacle") as GameObject;
        if (skillObjectRes == null)
        {
            this.skillObjectRes = Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_Skill_Tentacle") as GameObject;
        }
    }

    public void Reset()
    {
        _isUsed = false;
        if (skillGO != null)
            Destroy(skillGO);
    }

    private void useSkill()
    {
        _isUsed = true;
            skillGO = Instantiate(this.skillObjectRes) as GameObject;
            skillGO.transform.parent = _runner.transform.parent;
            skillGO.transform.localPosition = new Vector3(0, 0, 0);
            skillGO.transform.localRotation = new Quaternion(0, 0, 0, 0);
            skillGO.transform.localScale = new Vector3(1, 1, 1);

        MRSkillTentacle skill = skillGO.GetComponent<MRSkillTentacle>();
        skill.MRStart();
        // No skillCount is passed, so the new instance's _count drops from 0 to -1 and a single
        // strike follows.
        skill.startSkill(this._runner.gameObject);
    }

    void Update()
    {
        if (_runner)
        {
            Vector3 pos = _runner.transform.position;
            if (pos.z > this.transform.position.z && !_isUsed)
            {
                useSkill();
            }
        }
    }
}
