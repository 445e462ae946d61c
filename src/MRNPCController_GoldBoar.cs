/*
 * Runs a gold boar NPC that, when killed, plays a gold burst and scatters a random number of
 * pickups. handleDead picks the count and starts throwReward, which spawns one pickup every 0.1
 * seconds. The first _itemCount drops are items chosen by game mode and the rest are coins. Reset
 * stops and clears the burst particles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MRNPCController_GoldBoar : MRNPCController
{
    private ParticleSystem[] _explodeGold;
   
    /// <summary>
    /// Candidate drop ids for the item drops, picked at random by index.
    /// </summary>
    int[] dropIds = { 1010, 1011, 1012,1013,1015,1020,1021,1022,1023 };
    int coinDropId = 1001;
    int timeDropId = 1024;
    int _itemCount = 1;
    int _dropCount = 5;

    private int _curdropCount;

    public override void MRStart()
    {
		base.MRStart();
		var gold = MRHelper.FindInChildren(gameObject, "PFX_Npc_ExplodeGold");
        _explodeGold = gold.GetComponentsInChildren<ParticleSystem>();
    }

    public override void Reset()
    {
        if (_explodeGold != null)
        {
            foreach (var item in _explodeGold)
            {
                item.Stop();
                item.Clear();
            }
        }
        base.Reset();
    }

    protected override void handleDead()
    {
        base.handleDead();
        // The integer Random.Range excludes its upper bound, so with _dropCount 5 this gives 3 to
        // 6 drops.
        _curdropCount = UnityEngine.Random.Range(3,_dropCount+2);
        StartCoroutine(throwReward());
        foreach (var item in _explodeGold)
        {
            item.Play();
        }
    }

    IEnumerator throwReward()
    {
        for (int i = 0; i < _curdropCount; i++)
        {
            int dropIndex = UnityEngine.Random.Range(0, dropIds.Length);
            DropItem item = new DropItem();
            // With _itemCount 1 only the first drop is an item; every later one is a coin.
            if (i < _itemCount)
            {
                // Level 2 of the tutorial, before the skill tutorial is complete, always drops
                // dropIds[1]; TimeAttack drops timeDropId, and other modes drop a random entry.
                if (_scene.CurrentLevel.Mode == MRMode.Tutorial && _scene.CurrentLevel.Rank == 2 && !Singleton<MRData>.Instance.UserProfile.TutorialProfile.completeSkillTutorial)
                {
                    item = mDropInfoMgr.GetDropItem(dropIds[1], MRScene.Instance.Counter.CurrentCombo);
                }
                else if (_scene.CurrentLevel.Mode == MRMode.TimeAttack)
                {
                    item = mDropInfoMgr.GetDropItem(timeDropId, MRScene.Instance.Counter.CurrentCombo);
                }
                else
                {
                    item = mDropInfoMgr.GetDropItem(dropIds[dropIndex], MRScene.Instance.Counter.CurrentCombo);
                }
            }
            else
            {
                item = mDropInfoMgr.GetDropItem(coinDropId, MRScene.Instance.Counter.CurrentCombo);                
            }
            // Each pickup runs in its own coroutine, so this loop keeps its 0.1 second pace.
            StartCoroutine(GeneratePickupChaser(item.count, item.goodsid));
            yield return new WaitForSeconds(0.1f);
        }
    }
}
