/*
 * Runs a gold NPC whose death releases coins that can be clicked or tapped for extra gold. MRStart
 * builds a hidden template coin with a collider and click controller, clones it twice under a
 * group object, and on handheld devices subscribes to touch down and move events. On desktop,
 * MRUpdate reads the mouse only after the NPC is dead. Both paths lead to checkClickDown, which
 * raycasts from the main camera and matches the hit object against the clones. handleDead sends
 * one or both coins out through throwReward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MRNPCController_GoldClick : MRNPCController
{
    Transform _camera;
    List<GameObject> _clickCoinList;
    List<MRClickCoinController> _coinControllerList;
    GameObject _clickCoinGroup;
    GameObject _coinInstance;
    MRRunnerController_MultiTouch _multiTouch;
    public override void MRStart()
    {
		base.MRStart();

        _camera = MRScene.Instance.MainCamera.transform;
        _clickCoinList = new List<GameObject>();
        _coinControllerList = new List<MRClickCoinController>();
        _clickCoinGroup = new GameObject("ClickCoinGroup");
        _clickCoinGroup.transform.parent = gameObject.transform;
        _clickCoinGroup.transform.localPosition = Vector3.zero;
        _clickCoinGroup.transform.localScale = Vector3.one;

        // The template stays inactive and is only used as the source for clones, which inherit its
        // collider and click controller.
        _coinInstance = Instantiate(Singleton<CALVINEX.MRAssetManager>.Instance.Load("A_Pickup_Coin_01")) as GameObject;
        _coinInstance.name = "ClickCoin";
        _coinInstance.transform.parent = _clickCoinGroup.transform;
        _coinInstance.transform.localPosition = Vector3.zero;
        _coinInstance.transform.localScale = Vector3.one;
        var tempBoxCollider = _coinInstance.AddComponent<BoxCollider>();
        // Raises the collider's centre one unit above the coin's origin.
        tempBoxCollider.center = new Vector3(0, 1, 0);
        _coinInstance.AddComponent<MRClickCoinController>();
        _coinInstance.SetActive(false);


        // Two clones are made, with matching indices in _clickCoinList and _coinControllerList,
        // which checkClickDown relies on.
        for (int i = 0; i < 2; i++)
        {
            GameObject GoldObj = GameObject.Instantiate(_coinInstance) as GameObject;
            GoldObj.transform.parent = _clickCoinGroup.transform;
            GoldObj.transform.localPosition = _coinInstance.transform.localPosition;
            GoldObj.SetActive(false);
            _clickCoinList.Add(GoldObj);
            MRClickCoinController controller = GoldObj.GetComponent<MRClickCoinController>();
            _coinControllerList.Add(controller);
        }
        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            _multiTouch = _mainRunner.gameObject.GetComponent<MRRunnerController_MultiTouch>();
            // Removing before adding avoids duplicate subscriptions if MRStart runs again; move
            // events use the same handler, so dragging a finger over a coin also collects it.
            _multiTouch.MultiManger.touchDown -= touchDown;
            _multiTouch.MultiManger.touchDown += touchDown;
            _multiTouch.MultiManger.touchMoved -= touchDown;
            _multiTouch.MultiManger.touchMoved += touchDown;
        }
    }
    
    protected override void MRUpdate()
    {
        base.MRUpdate();
        // Once dead, the NPC matches the main runner's speed so it keeps pace while its coins are
        // out.
        if (IsDead && gameObject.activeSelf)
        {
            _runner.Speed = _mainRunner.Speed;
            Vector3 touchDown = Vector3.zero;
            // Desktop input is polled here; handheld input arrives through the touch events, which
            // are not gated on IsDead.
            if(SystemInfo.deviceType == DeviceType.Desktop)
            {
                if(Input.GetMouseButtonDown(0))
                {
                    touchDown = Input.mousePosition;
                    checkClickDown(touchDown);
                }
            }          
        }
    }

    public override void Reset()
    {
        // Null checks let Reset run before MRStart has built the group and controllers.
        if (_clickCoinGroup != null)
        {
            // Moves the coin group back under this NPC before the coins are reset.
            _clickCoinGroup.transform.parent = gameObject.transform;
        }
        if (_coinControllerList != null)
        {
            for(int i=0;i<_coinControllerList.Count;i++)
            {
                _coinControllerList[i].resetEffect();
            }
        }
        base.Reset();
    }

    void checkClickDown(Vector3 Pos)
    {
        Ray ray = _camera.GetComponent<Camera>().ScreenPointToRay(Pos);
        RaycastHit hit;
        // Only the nearest collider along the ray is hit, so a coin behind another collider cannot
        // be collected.
        if (Physics.Raycast(ray, out hit))
        {
            for (int i = 0; i < _clickCoinList.Count; i++)
            {
                if (hit.transform.gameObject == _clickCoinList[i])
                {
                    MRAudioManager.Instance.playSound(SoundType.Sound_Level_Coins_Pick,MRScene.Instance.MainCamera.gameObject);
                    // Awards one extra gold at the coin's position, then calls the same
                    // resetEffect that Reset uses.
                    _counter.AddGoldExtra(_clickCoinList[i].transform.position, 1);
                    
                    _coinControllerList[i].resetEffect();
                }
            }
        }
    }

    void touchDown(object sender, MRMultiTouchEventArg arg)
    {
        // The touch position becomes a screen point with z equal to zero for the raycast.
        Vector3 touchDown = (Vector3)arg.touchInfo.currentPosition;

        checkClickDown(touchDown);
    }

    protected override void handleDead()
    {
        base.handleDead();
        StartCoroutine(throwReward());
     
    }

    IEnumerator throwReward()
    {
        // A float draw from 0 to 2 exceeds 1 about half the time: then both coins drop 0.1 seconds
        // apart, otherwise only the first.
        if (Random.Range(0f, 2f) > 1f)
        {
            for (int i = 0; i < _coinControllerList.Count; i++)
            {
                _coinControllerList[i].dropAwayEffect();
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            _coinControllerList[0].dropAwayEffect();
            yield return new WaitForSeconds(0.1f);
        }
       
    }
}
