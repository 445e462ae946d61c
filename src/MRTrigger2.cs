using UnityEngine;
using System.Collections.Generic;
using CALVINEX;
#if UNITY_EDITOR
using UnityEditor;
#endif
[ExecuteInEditMode]
public class MRTrigger2 : MonoBehaviour {

    public bool _gamePlayNameVSscene = true;
    public bool _isCorresponding;

    public int _sceneIndex;
    public int _gamePlayIndex;

    public int _VsgamePlayIndex;
    public int _VsSceneIndex;

    private TriggerInfo _triggerInfo;
    public static MRTrackSpline _spline = null;

    private static Transform _transform;

    private static string result;

    void OnEnable()
    {
        _transform = transform;
    }

    private static List<TextAsset> _xmlAsset = new List<TextAsset>();


    public static void ParseXml() {
        
        ResetXml();

        Dictionary<string, string> dict = new Dictionary<string, string>();

        Singleton<CALVINEX.MRAssetManager>.Instance.Init();
        Singleton<ConfigManager>.Instance.FileNames.Clear();
        Singleton<ConfigManager>.Instance.InitFileNames();

        var lenum = Singleton<ConfigManager>.Instance.FileNames.GetEnumerator();
        while (lenum.MoveNext()) {
            var p = lenum.Current;
            var textAsset = Singleton<CALVINEX.MRAssetManager>.Instance.Load(p.Key) as TextAsset;
            if (textAsset != null) {
                dict[p.Key] = textAsset.text;
                _xmlAsset.Add(textAsset);
            } else {
                Debug.LogError("file [" + p.Key + ".xml] not exist");
            }
        }
        Singleton<ConfigManager>.Instance.parseXmls(dict);
    }

    static void ResetXml() {
    }

    public static void UnloadXML() {
        
        ResetXml();

        foreach (TextAsset item in _xmlAsset) {
            if (item != null) {
                Resources.UnloadAsset(item);
            }
        }
    }

    public static void PlayGame(string sceneName, string gameplayName)
    {
        Transform tempTransform = _transform;
        if (tempTransform == null)
        {
            return;
        }

        MRRouter _router = FindObjectOfType<MRRouter>();

        if (_router == null)
        {
            GameObject gameObj = new GameObject("PlayGame");
            _router = gameObj.AddComponent<MRRouter>();
            _router.transform.parent = tempTransform;
        }

        _router.istestGamePlay = true;
        _router.sceneName = sceneName;
        _router.gameplayName = gameplayName;

        GameManager gameManager = FindObjectOfType<GameManager>();
        if (gameManager == null)
        {
            GameObject gameObj = new GameObject("GameManager");
            gameManager = gameObj.AddComponent<GameManager>();
            MRData data = gameObj.AddComponent<MRData>();
        }

        gameManager.router = _router;
    }

    public void SaveXML() {
        NGUIDebug.Log();
    }

    public static void UpdatePositon (Transform _transform, float length, int trackid = 5, float height = 0) {
        if (_spline == null)
        {
            _spline = FindObjectOfType(typeof(MRTrackSpline)) as MRTrackSpline;
            _spline.Init();
        }

        if (length > _spline.Length) {
            length = _spline.Length;
        }
        int pos = 0;
        float sublength = _spline.GetSubLength(pos);

        while (length >= sublength && pos < _spline.VertexCount) {
            pos++;
            length -= sublength;
            sublength = _spline.GetSubLength(pos);
        }
        while (length < 0 && pos < _spline.VertexCount) {
            pos--;
            length = _spline.GetSubLength(pos) + length;
            sublength = _spline.GetSubLength(pos);
        }
        _transform.position = _spline.GetPosition(pos) + _spline.GetOrientation(pos) * (length * Vector3.forward);

        if (trackid!= 5) {
            _transform.localPosition = new Vector3((_transform.localPosition.x + (trackid-2)*2), _transform.localPosition.y + height, _transform.localPosition.z);
        }
    }


    public static int GetTrackId (Transform _transform, float length) {
        if (_spline == null) {
            _spline = FindObjectOfType(typeof(MRTrackSpline)) as MRTrackSpline;
            _spline.Init();
        }

        int pos = 0;
        float sublength = _spline.GetSubLength(pos);
        while (length >= sublength && pos < _spline.VertexCount) {
            pos++;
            length -= sublength;
            sublength = _spline.GetSubLength(pos);
        }
        while (length < 0 && (pos < _spline.VertexCount && pos >= 0))
        {
            pos--;
            length = _spline.GetSubLength(pos) + length;
            sublength = _spline.GetSubLength(pos);
        }
        Vector3 temppos = _spline.GetPosition(pos) + _spline.GetOrientation(pos) * (length * Vector3.forward);

        int trackid =Mathf.Clamp(Mathf.RoundToInt((Mathf.RoundToInt(_transform.position.x - temppos.x) / 2f + 2)), 0, 4);

        return trackid;
    }


    public static float GetHeight(Transform _transform, float length, int trackid = 5)
    {
        if (_spline == null)
        {
            _spline = FindObjectOfType(typeof(MRTrackSpline)) as MRTrackSpline;
            _spline.Init();
        }
        if (length > _spline.Length)
        {
            length = _spline.Length;
        }
        int pos = 0;
        float sublength = _spline.GetSubLength(pos);

        while (length >= sublength && pos < _spline.VertexCount)
        {
            pos++;
            length -= sublength;
            sublength = _spline.GetSubLength(pos);
        }
        while (length < 0 && pos < _spline.VertexCount)
        {
            pos--;
            length = _spline.GetSubLength(pos) + length;
            sublength = _spline.GetSubLength(pos);
        }
        Vector3 temppos = _spline.GetPosition(pos) + _spline.GetOrientation(pos) * (length * Vector3.forward);

        if (trackid != 5)
        {
            Vector3 temp = _transform.localPosition;
            float height = Mathf.RoundToInt((temp.y - (_transform.parent != null ? _transform.parent.InverseTransformPoint(temppos) : temppos).y));
            return height;
        }
        return 0;
    }

    public static int GetLength(Transform _transform, float _length)
    {
        if (_spline == null)
        {
            _spline = FindObjectOfType(typeof(MRTrackSpline)) as MRTrackSpline;
            _spline.Init();
        }

        int pos = 0;
        float sum = 0;
        float sublength = _spline.GetSubLength(pos);
        while (pos < _spline.VertexCount && _length > (_spline.GetPosition(pos)).z)
        {

            sublength = _spline.GetSubLength(pos);
            sum += sublength;
            pos++;
        }
        sum -= Mathf.Abs(_spline.GetPosition(pos).z - _length);
        return Mathf.RoundToInt(sum);
    }

    static void LoadTrackLine(GamePlayInfo info) {
        Debug.Log("load track mesh:" + info.trackMeshName);
        GameObject ChangeObj = Singleton<CALVINEX.MRAssetManager>.Instance.Load(info.trackMeshName) as GameObject;
        if (ChangeObj == null)
        {
            ChangeObj = Singleton<CALVINEX.MRAssetManager>.Instance.Load(info.trackMeshName) as GameObject;
        }
        GameObject obj = (GameObject)UnityEngine.Object.Instantiate(ChangeObj);
        _spline = obj.GetComponent<MRTrackSpline>();
        _spline.Init();
    }
    
    public static GameObject buildGamePlay1(string gameplayName)
    {
        var info = GamePlayInfoMgr.GetInstance().getInfoByName(gameplayName, false);
        GameObject obj = new GameObject(gameplayName);
        ETGamePlayInfo gpinfo = obj.AddComponent<ETGamePlayInfo>();
        gpinfo.Init(info);
        GameObject maincharobj = new GameObject("MainRunner");
        Transform mcTransform = GameObject.Find("Trigger").transform;
        maincharobj.transform.parent = mcTransform;
        GameObject mc = Singleton<CALVINEX.MRAssetManager>.Instance.Load("Mika_01") as GameObject;
        GameObject m = GameObject.Instantiate(mc);
        m.transform.parent = maincharobj.transform;
        m.transform.localPosition = Vector3.zero;

        maincharobj.tag = "Player";
        ETPlayerInfo mcInfo = maincharobj.AddComponent<ETPlayerInfo>();
        
        LoadTrackLine(info);


        gpinfo._finishPoint = _spline.EndPoint;


        //group
        List<TriggerGroupInfo> groups = info.groups;
        foreach (var item in groups)
        {
            GameObject groupobj = new GameObject(item.groupName);
            groupobj.transform.parent = obj.transform;
            groupobj.transform.localPosition = new Vector3(0, 0, item.length);
            ETTriggerGroupInfo etgroupinfo = groupobj.AddComponent<ETTriggerGroupInfo>();
            etgroupinfo.Init(item, gpinfo);

            List<TriggerInfo> triggers = item.triggers;
            foreach (var item2 in triggers)
            {
                GameObject triggerobj = new GameObject(item2.name);
                triggerobj.transform.parent = groupobj.transform;
                float totalLength = 0;
                totalLength = item2.length;
                
                UpdatePositon(triggerobj.transform, totalLength + item.length, item2.trackId, 0);
                ETTriggerInfo eTTriggerInfo = triggerobj.AddComponent<ETTriggerInfo>();
                eTTriggerInfo.ETInit();
                eTTriggerInfo.Init(item2, etgroupinfo);

                mcInfo.AddMoveObj(triggerobj);
            }

        }
        

        return obj;
    }

    public static GameObject buildOtherGamePlay(string gameplayName)
    {
        var info = GamePlayInfoMgr.GetInstance().getInfoByName(gameplayName, false);
        GameObject obj = new GameObject(gameplayName);
        ETGamePlayInfo gpinfo = obj.AddComponent<ETGamePlayInfo>();

        gpinfo.Init(info);      

        LoadTrackLine(info);


        gpinfo._finishPoint = _spline.EndPoint;


        //group
        List<TriggerGroupInfo> groups = info.groups;
        foreach (var item in groups)
        {
            GameObject groupobj = new GameObject(item.groupName);
            groupobj.transform.parent = obj.transform;
            groupobj.transform.localPosition = new Vector3(0, 0, item.length);
            ETTriggerGroupInfo etgroupinfo = groupobj.AddComponent<ETTriggerGroupInfo>();
            etgroupinfo.Init(item, gpinfo);

            List<TriggerInfo> triggers = item.triggers;
            foreach (var item2 in triggers)
            {
                GameObject triggerobj = new GameObject(item2.name);
                triggerobj.transform.parent = groupobj.transform;
                float totalLength = 0;
                totalLength = item2.length;

                triggerobj.transform.localPosition = new Vector3((item2.trackId - 2) * 2,0, totalLength);
                ETTriggerInfo eTTriggerInfo = triggerobj.AddComponent<ETTriggerInfo>();
                eTTriggerInfo.ETInit();
                eTTriggerInfo.Init(item2, etgroupinfo);
            }

        }

        return obj;
    }


    public static void InitPos(GameObject obj) {
        for (int i = 0; i < obj.transform.childCount; i++) {
            var gtempInfo = obj.transform.GetChild(i).GetComponent<ETTriggerGroupInfo>();
            
            UpdatePositon(obj.transform.GetChild(i), gtempInfo._triggergroupdata._length);
            for (int j = 0; j < obj.transform.GetChild(i).childCount; j++) {
                var tempInfo = obj.transform.GetChild(i).GetChild(j).GetComponent<ETTriggerInfo>();
                tempInfo.UpdateTriggerPos();
            }
        }
    }


    public static void buildTriggerGamePlay(ETGamePlayData gameplayinfo, Transform parent)
    {
        GameObject obj = new GameObject(gameplayinfo._gameplayName);
        obj.transform.localPosition = Vector3.zero;

        ETGamePlayInfo gpinfo = obj.AddComponent<ETGamePlayInfo>();

        gpinfo.Init(gameplayinfo);
    }


    /// <summary>
    /// isparent 对应的是group在pro里自成一体，或者包含在pattern中
    /// </summary>
    /// <param name="groupInfo"></param>
    /// <param name="parent"></param>
    /// <param name="isparent"></param>
    public static void buildTriggerGroup(ETTriggerGroupData groupInfo, Transform parent, bool isparent = false)
    {
        var transparent = parent;
        GameObject groupobj = new GameObject(groupInfo._groupName);
        if (!isparent)
        {
            groupobj.transform.parent = transparent.parent;
        }
        else
        {
            groupobj.transform.parent = transparent;
        }
        groupobj.transform.localPosition = new Vector3(0, 0, groupInfo._length);
        ETTriggerGroupInfo etgroupinfo = groupobj.AddComponent<ETTriggerGroupInfo>();
        etgroupinfo.Init(groupInfo);
    }


    public static void buildTrigger(ETTriggerData triggerInfo, Transform parent, bool isparent = false)
    {
        var transparent = parent;
        GameObject triggerobj = new GameObject(triggerInfo._name);

        if (!isparent)
        {
            triggerobj.transform.parent = transparent.parent;
        }
        else
        {
            triggerobj.transform.parent = transparent;
        }

        float totalLength = 0;
        totalLength = triggerInfo._length;
        
        triggerobj.transform.localPosition = new Vector3((triggerInfo._trackId - 2) * 2,0, totalLength);

        ETTriggerInfo eTTriggerInfo = triggerobj.AddComponent<ETTriggerInfo>();
        eTTriggerInfo.ETInit();
        eTTriggerInfo.Init(triggerInfo);
        eTTriggerInfo.LoadNpcPrefab();
    }


    public static void RemoveGameplay(ETGamePlayInfo gameplayinfo)
    {
        DestroyImmediate(gameplayinfo.gameObject);
    }
}
