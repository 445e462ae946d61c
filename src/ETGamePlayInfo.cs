/*
 * Holds the gameplay data for a level segment in the scene and draws its gizmos. Either Init
 * overload first creates the data object if it is missing, then copies values into it.
 */
using UnityEngine;

public class ETGamePlayInfo : MonoBehaviour {


	public ETGamePlayData _gameplaydata;

	public Vector3 _finishPoint = Vector3.zero;

	

	public void ETInit()
	{
		if(_gameplaydata == null)
		{
			_gameplaydata = new ETGamePlayData();
		}
	}

	public void Init(GamePlayInfo info)
	{
		ETInit();
		_gameplaydata.Init(info);
	}

	public void Init(ETGamePlayData info)
	{
		ETInit();
		_gameplaydata.Init(info);
	}



	/// <summary>
	/// The green finish marker is drawn at _finishPoint as a world position, not relative to this
	/// transform.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(this.transform.position,"GamePlay",false);
		Gizmos.color = new Color(1,1,0,0.5f);
		Gizmos.DrawCube(this.transform.position,new Vector3(2.0f,0.5f,0.5f));
		Gizmos.color = Color.green;
		Gizmos.DrawCube(_finishPoint,new Vector3(4.0f,1.5f,1.5f));

	}

}
