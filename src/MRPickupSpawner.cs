/*
 * When triggered, waits delayTime and then spawns numSpawns pickups of pickupType,
 * timeBetweenSpawns apart, each placed on a chaser that runs along track line trackId. A coroutine
 * handles the first delay. After that, a chain of MRTimerEvent callbacks calls startSpawning with
 * a rising count. Every spawned chaser, and its MRPickup if it has one, is added to the scene's
 * lists. Editor gizmos preview the spawn point and the expected spacing between pickups.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;

public class MRPickupSpawner : MRTriggerReactor
{
    public int trackId;
    public MRPickupSpawner() {}
    
    public float delayTime;
    public StageObjectType pickupType = StageObjectType.PICKUP_Coin_01;
    public int numSpawns = 3;
    public float timeBetweenSpawns = 0.25f;
    public float pickupSpeed = 20f;
    public float offset = 30f;


    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 1f, 1f, 0.25f);
        Gizmos.DrawSphere(base.transform.position, 0.5f);
        Gizmos.color = new Color(1f, 1f, 1f, 1f);
        Gizmos.DrawIcon(base.transform.position, this.pickupType.ToString());
    }

    private void OnDrawGizmosSelected()
    {
        float trackSpeed = 8.3f;
        // The gap is the pickup's speed relative to the track multiplied by the interval, negated
        // so the preview steps back along z. For example, with speed 20, interval 0.25 and track
        // speed 8.3, the result is -(11.7 × 0.25) = -2.925.
        float spacing = -((this.pickupSpeed - trackSpeed) * this.timeBetweenSpawns);
        Vector3 position = base.transform.position;
        for (int i = 0; i < this.numSpawns; i++)
        {
            Vector3 nextPosition = new Vector3(position.x, position.y, position.z + spacing);
            // Lines join only consecutive icons, so three spawns draw three icons and two lines.
            if (i + 1 < this.numSpawns)
            {
                Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
                Gizmos.DrawLine(position, nextPosition);
            }
            Gizmos.color = new Color(1f, 1f, 1f, 1f);
            Gizmos.DrawIcon(position, this.pickupType.ToString());
            position = nextPosition;
        }
    }

    public void RandomReset()
    {
        if(!gameObject.activeSelf)
        {
        }
    }

    public void Reset()
    {
        // This cancels coroutines started on this component, such as a StartSpawn that is still
        // waiting out its delay.
        StopAllCoroutines();
    }

    public override void OnTriggered()
    {
        if (MRScene.Instance.CurrentLevel.Mode == MRMode.Special)
        {
            this.RandomReset();
        }
        if (pickupType != StageObjectType.RandomSign)
        {
            // Because the coroutine is started by name, StopAllCoroutines in Reset can cancel it.
            // RandomSign spawners do nothing when triggered.
            StartCoroutine("StartSpawn");
        }
    }

    private IEnumerator StartSpawn()
    {
        yield return new WaitForSeconds(this.delayTime);
        this.startSpawning(0);
        yield break;
    }

    private void startSpawning(int count = 0)
    {
        // The count starts at 0. Each call spawns once and schedules the next call with count + 1,
        // so numSpawns 3 spawns at counts 0, 1 and 2. A numSpawns of zero or less spawns nothing.
        if (count < this.numSpawns)
        {
            this.spawnPickup();
            MRTimerEvent.SetTimer(this, this.timeBetweenSpawns, delegate
	         {
                 startSpawning(count + 1);
	         });
        }
    }

    private void spawnPickup()
    {
        // Outside a race no pickup is made, but the timer chain still goes on, so later steps may
        // still spawn.
        if (MRScene.Instance.State != MRRaceState.InRace)
        {
            return;
        }
        MRTrackLine trackLine = MRScene.Instance.GetTrackLine(this.trackId);
        MRPickupChaser chaser = MRPickupChaser.GeneratePrefab(base.transform, this.pickupType);
        MRPickup item = chaser.GetComponent<MRPickup>();
        if(pickupType == StageObjectType.RandomSign)
        {
            // RandomSign chasers move at half pickupSpeed and spawn with offset 0.
            chaser.speed = pickupSpeed * 0.5f;
            chaser.SpawnWithCreate(null, trackLine, 0);
            GameObject goShader = MRHelper.FindInChildren(chaser.gameObject,"FX_RandomPickup",false);
            GameObject assetCube = MRHelper.FindInChildren(MRScene.Instance.GamePlayAsset,"RandomTrigger",false);
			MRPickup CubeEffect = assetCube.GetComponentInChildren<MRPickup>();
            if(goShader != null)
            {
                float randomOffset = StageObjectInfoMgr.GetInstance().GetInfoByType(CubeEffect.pickupType).RandomOffset;
                // A negative RandomOffset is clamped to 0 before it is passed to the shader's
                // _RandomOffset property.
                if(randomOffset < 0) randomOffset = 0;
                goShader.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetFloat("_RandomOffset", randomOffset);
            }
        } else
        {
            chaser.speed = pickupSpeed;
            if(MRScene.Instance.IsForward)
            {
                // In forward scenes the offset is fixed at 30 and the offset field is ignored.
                chaser.SpawnWithCreate(null, trackLine, 30);
            }
            else
            {
                chaser.SpawnWithCreate(null, trackLine, this.offset);
            }
        }
        if (item != null)
        {
            MRScene.Instance.Pickups.Add(item);
            if(pickupType == StageObjectType.RandomSign)
            {
                foreach(ParticleSystem p in item.gameObject.GetComponentsInChildren<ParticleSystem>()){
                    // Each particle system is stopped and then played, so its effect restarts on
                    // every new item.
                    p.Stop();
                    p.Play();
                }
            }
        }
        // The chaser is registered even when it has no MRPickup.
        MRScene.Instance.PickupChaser.Add(chaser);
    }
}
