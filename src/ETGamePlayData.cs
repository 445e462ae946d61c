/*
 * Holds one serializable gameplay entry, filled from a GamePlayInfo or copied field by field from
 * another instance.
 */
using UnityEngine;

[System.Serializable]
public class ETGamePlayData
{
	public int _gameplayindex;
	public int _gameplayId;
	public string _gameplayName;
	public string _trackMeshName;
	public int _trackNumber;
    public int _npcLevel;

    public ETGamePlayData() {}

    /// <summary>
    /// Delegates to Init, so any new field must also be copied there or copies keep its default.
    /// </summary>
    public ETGamePlayData(ETGamePlayData data)
    {
        Init(data);
    }

    public void Init(GamePlayInfo info)
    {
        _gameplayindex = info.gamepalyIndex;
        _gameplayId = info.gameplayId;
        _gameplayName = info.gameplayName;
        _trackMeshName = info.trackMeshName;
		_trackNumber = info.trackNumber;
        _npcLevel = info.npcLevel;
	}

    /// <summary>
    /// A null argument throws NullReferenceException on the first field read.
    /// </summary>
    public void Init(ETGamePlayData info)
    {
        _gameplayindex = info._gameplayindex;
        _gameplayId = info._gameplayId;
        _gameplayName = info._gameplayName;
        _trackMeshName = info._trackMeshName;
        _trackNumber = info._trackNumber;
        _npcLevel = info._npcLevel;
    }
}
