/*
 * Builds a track path as an ordered list of 3D points and answers queries about it by index:
 * position, segment length, distance so far, full orientation and flat heading. In normal levels
 * the points come from this object's own mesh vertices, remapped into path space and chained by
 * nearest neighbour. In Special mode the path is assembled at runtime from pooled track-piece
 * instances placed end to end, and each piece's remapped vertices are appended after the farthest
 * point reached so far. Every query member except NewSplinePoints checks Global.selectedLevel's
 * mode and reads either the fixed arrays or the runtime lists. CombineSpline seeds the start piece
 * and the snapshot that Reset restores; AddConfirmTracks then switches stages by placing the start
 * piece, the skybox, ambient light and fog, the loop connector and a batch of random pieces.
 */
using UnityEngine;
using System.Collections.Generic;

public class MRTrackSpline : MonoBehaviour 
{
	/// <summary>
	/// Normal-mode path points, ordered outward from the origin; NewSplinePoints can replace this
	/// list.
	/// </summary>
	private List<Vector3> _splinePoints;

	private float _length;
	
	/// <summary>
	/// _subLengths[i] is the distance from point i to point i+1; the last slot holds int.MaxValue
	/// as an end marker that stops getIndexByLength.
	/// </summary>
	private float[] _subLengths;
	
	/// <summary>
	/// _orientations[i] looks along segment i; the last entry copies the one before it.
	/// </summary>
	private Quaternion[] _orientations;
	
	/// <summary>
	/// Like _orientations but with y flattened, so it holds only the heading in the xz plane; the
	/// last entry stays identity.
	/// </summary>
	private Quaternion[] _planarOrientations;
	
	private GameObject _startTrack;
	
	private GameObject _combineTrack;
	
	/// <summary>
	/// Current stage; it selects the list in _stageLevelTrackPieceRes and is matched against each
	/// start piece's levelIndex and each resource's Index.
	/// </summary>
	private int _levelIndex;
	
	private Mesh[] _meshArr;
	
	/// <summary>
	/// Holds only the segments added by the latest CombineSpline or AddRandomTrack, because it is
	/// reset to zero before each append loop.
	/// </summary>
	private float _randomLength;
	
	/// <summary>
	/// Index of the last point already covered by segment data; the next append starts its segment
	/// loop here, so the joint between old and new points gets exactly one segment.
	/// </summary>
	private int _breakPoint;
	
	/// <summary>
	/// Snapshot taken at the end of CombineSpline, restored by Reset.
	/// </summary>
	private int _defaultBreakPoint;
	
	/// <summary>
	/// Pieces added since the last Reset or InitCombineSpline; AddRandomTrack compares it with
	/// _loopTrackCount.
	/// </summary>
	private int _curTrackCount;
	
	private bool _isStart = true;
	
	public List<MRTrackResource> TrackResource = new List<MRTrackResource>();
	
	public List<MRTrackPiece> RandomTrackArray = new List<MRTrackPiece>();
	
	public List<MRTrackPiece> TrackPieceRes = new List<MRTrackPiece>();
	
	/// <summary>
	/// Pool of instantiated pieces; index holds a TrackPieceRes PieceIndex and available marks
	/// instances that are free for reuse.
	/// </summary>
	private List<MRExtraPiece> _extraTrackObj = new List<MRExtraPiece>();
	
	/// <summary>
	/// Pieces added since the last AddConfirmTracks, in order; CheckCurTrack maps a travelled
	/// distance onto one of them.
	/// </summary>
	private List<MRTrackPiece> _curUsedTracks = new List<MRTrackPiece>();
	
	/// <summary>
	/// TrackPieceRes grouped by levelIndex, with each list keeping TrackPieceRes order.
	/// </summary>
	private Dictionary<int, List<MRTrackPiece>> _stageLevelTrackPieceRes = new Dictionary<int, List<MRTrackPiece>>();
	
	/// <summary>
	/// Number of pooled copies made of each piece in InitCombineSpline.
	/// </summary>
	private int _pieceNum = 5;
	
	/// <summary>
	/// When it is in range of TrackPieceRes, AddRandomTrack uses it as the stage-list index instead
	/// of choosing one.
	/// </summary>
	public int PieceIndex = -1;
	
	private List<Vector3> _trackVertices = new List<Vector3>();
	
	private List<Vector3> _randomSplinePoints = new List<Vector3>();
	
	private List<Vector3> _temporaryVertices = new List<Vector3>();
	
	private List<Vector3> _defaultVertices = new List<Vector3>();
	
	/// <summary>
	/// The three runtime segment lists grow together with each append and are cleared only by
	/// Reset, so they always have equal counts.
	/// </summary>
	private List<float> _randomSubLengths = new List<float>();
	
	private List<Quaternion> _randomOrientations = new List<Quaternion>();
	
	private List<Quaternion> _randomPlanarOrientations = new List<Quaternion>();
	
	private List<float> _defaultSubLengths = new List<float>();
	
	private List<Quaternion> _defaultOrientations = new List<Quaternion>();
	
	private List<Quaternion> _defaultPlanarOrientations = new List<Quaternion>();
	
	private bool _isStartRandom = true;
	
	private List<Vector3> _startRandomPoint = new List<Vector3>();
	
	/// <summary>
	/// Cap on pieces that AddRandomTrack chooses by itself.
	/// </summary>
	private int _loopTrackCount = 10;
	
	private int _startTrackCount = 1;
	
	private int _recycleMaxCount = 3;
	
	private bool _isStartLoop = true;
	
	private bool _needCheckLoop = true;
	
	/// <summary>
	/// Next-stage piece chosen by CheckCurTrack and instantiated by the following AddLoopTrack.
	/// </summary>
	private MRTrackPiece _loopConnectRes;
	
	private GameObject _loopConnectTrack;
	
	private GameObject _connectTrack;
	
	private Vector3 checkPoint = Vector3.zero;
	
	/// <summary>
	/// Path-space vertex with the largest z seen so far; the next piece instance is placed here.
	/// </summary>
	private Vector3 connectPoint = Vector3.zero;
	
	private Vector3 defaultCheckPoint = Vector3.zero;
	
	private Vector3 defaultConnectPoint = Vector3.zero;
	
	/// <summary>
	/// Mesh-space vertex of the last piece with the most negative x, or zero if no vertex has
	/// negative x.
	/// </summary>
	private Vector3 meshEnd = Vector3.zero;
	
	private Vector3 meshStart = Vector3.zero;
	
	/// <summary>
	/// Running sum of remapped (meshEnd - meshStart) offsets; each new piece's prefab is placed at
	/// its negation.
	/// </summary>
	private Vector3 meshDistance = Vector3.zero;
	
	private Vector3 defaultMeshEnd = Vector3.zero;
	
	private Vector3 defaultMeshDistance = Vector3.zero;
	
	void Awake()
	{
		// Special mode builds the path from pieces; otherwise it is taken from this object's mesh.
		if(Global.selectedLevel != null &&
		   Global.selectedLevel.Mode == MRMode.Special)
		{
			InitCombineSpline();
			
			CombineSpline();
		}
		else
		{

			Mesh mesh = this.gameObject.GetComponent<MeshFilter>().sharedMesh;
			Vector3[] vertices = mesh.vertices;
			List<Vector3> vertexList = new List<Vector3>();
			
			for(int i = 0; i < vertices.Length; ++i)
			{
				Vector3 current = vertices[i];
				Vector3 v;
				// Mesh axes are remapped to path axes as (-y, z, -x); for example, (1, 2, 3)
				// becomes (-2, 3, -1).
				v.x = -current.y;
				v.y = current.z;
				v.z = -current.x;
				vertexList.Add(v);
			}
			
			// The comparer sort comes first, and SplinePointerCompare then rebuilds the order from
			// the origin by nearest neighbour.
			vertexList.Sort(new MRSplinePointerComparer());
			
			_splinePoints = new List<Vector3>();
			
			for(int i = 0; i < vertexList.Count; ++i)
			{
				_splinePoints.Add(vertexList[i]);
			}
			
			SplinePointerCompare();
			
			// SplinePointerCompare always puts the origin first, so vertexCount is at least 1 and
			// the last-slot writes below stay in range.
			int vertexCount = _splinePoints.Count;
			
			
			_length = 0.0f;
			
			_subLengths = new float[vertexCount];
			
			_orientations = new Quaternion[vertexCount];

			_planarOrientations = new Quaternion[vertexCount];
			
			// With a single point this sentinel is the only length, and Length stays 0.
			_subLengths[vertexCount - 1] = int.MaxValue;
			_orientations[vertexCount - 1] = Quaternion.identity;
			_planarOrientations[vertexCount - 1] = Quaternion.identity;
			
			if(_splinePoints.Count > 1)
			{
				for (int i = 0; i < _splinePoints.Count - 1; ++i)
				{
					Vector3 start = _splinePoints[i];
					Vector3 end = _splinePoints[i + 1];
					Vector3 scaledDirection = end - start;
					_subLengths[i] = scaledDirection.magnitude;
					_length += _subLengths[i];
					// A zero-length segment keeps the default quaternion rather than calling
					// LookRotation with a zero vector.
					if (scaledDirection != Vector3.zero)
						_orientations[i] = Quaternion.LookRotation(scaledDirection);
					// Dropping y leaves the heading only; a purely vertical segment becomes zero
					// here and keeps the default value.
					scaledDirection.y = 0.0f;
					if (scaledDirection != Vector3.zero)
						_planarOrientations[i] = Quaternion.LookRotation(scaledDirection);
				}
				
				if (vertexCount >= 2)
					_orientations[vertexCount - 1] = _orientations[vertexCount - 2];
			}
		}
	}
	
	void Start()
	{
		for(int i = 0; i < _extraTrackObj.Count; ++i)
		{
			SetLightmapsManually manualLights = _extraTrackObj[i].piece.GetComponentInChildren<SetLightmapsManually>();
			if(manualLights != null)
			{
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the route without a new Awake. Like Awake it runs SplinePointerCompare, but it
	/// skips the zero-direction guards. A purely vertical segment therefore reaches LookRotation
	/// with a zero vector here.
	/// </summary>
	public void Init()
	{
		if(Global.selectedLevel != null &&
		   Global.selectedLevel.Mode == MRMode.Special)
		{
			InitCombineSpline();
			
			CombineSpline();
		}
		else
		{
			Mesh mesh = this.gameObject.GetComponent<MeshFilter>().sharedMesh;
			Vector3[] vertices = mesh.vertices;
			List<Vector3> vertexList = new List<Vector3>();
			
			for(int i = 0; i < vertices.Length; ++i)
			{
				Vector3 current = vertices[i];
				Vector3 v;
				v.x = -current.y;
				v.y = current.z;
				v.z = -current.x;
				vertexList.Add(v);
			}
			
			vertexList.Sort(new MRSplinePointerComparer());
			
			// The existing list instance is reused, so anyone holding the NewSplinePoints
			// reference sees the rebuilt points.
			if(_splinePoints == null)
				_splinePoints = new List<Vector3>();
			
			_splinePoints.Clear();
			
			for(int i = 0; i < vertexList.Count; ++i)
			{
				_splinePoints.Add(vertexList[i]);
			}
			
			SplinePointerCompare();
			
			int vertexCount = _splinePoints.Count;
			
			_length = 0.0f;
			
			_subLengths = new float[vertexCount];
			
			_orientations = new Quaternion[vertexCount];
			
			_planarOrientations = new Quaternion[vertexCount];
			
			_subLengths[vertexCount - 1] = int.MaxValue;
			_orientations[vertexCount - 1] = Quaternion.identity;
			_planarOrientations[vertexCount - 1] = Quaternion.identity;
			
			if(_splinePoints.Count > 1)
			{
				for (int i = 0; i < _splinePoints.Count - 1; ++i)
				{
					Vector3 start = _splinePoints[i];
					Vector3 end = _splinePoints[i + 1];
					Vector3 scaledDirection = end - start;
					_subLengths[i] = scaledDirection.magnitude;
					_length += _subLengths[i];
					_orientations[i] = Quaternion.LookRotation(scaledDirection);
					scaledDirection.y = 0.0f;
					_planarOrientations[i] = Quaternion.LookRotation(scaledDirection);
				}
				
				if (vertexCount >= 2)
					_orientations[vertexCount - 1] = _orientations[vertexCount - 2];
			}
		}
	}
	
	/// <summary>
	/// 初始化关卡
	/// </summary>
	private void InitCombineSpline()
	{

		// Pooled pieces, start pieces and loop connectors are parented under these two scene
		// objects, so both must be found.
		_combineTrack = MRSceneObj.Instance.Find("Combine_Track");
		_loopConnectTrack = MRSceneObj.Instance.Find("Loop_Connect_Track");
		
		foreach(MRTrackResource resource in TrackResource)
		{
			if(!resource.prefab.activeSelf)
			{
				resource.prefab.SetActive(true);
			}
		}
		
		for(int i = 0; i < RandomTrackArray.Count; ++i)
		{
			// Caches each piece's first child mesh for vertex math. PieceIndex restarts at 0 for
			// each list, so indices from the two lists are independent.
			RandomTrackArray[i].mesh = RandomTrackArray[i].prefab.GetComponentInChildren<MeshFilter>().sharedMesh;
			RandomTrackArray[i].PieceIndex = i;
		}
		
		for(int i = 0; i < TrackPieceRes.Count; ++i)
		{
			TrackPieceRes[i].mesh = TrackPieceRes[i].prefab.GetComponentInChildren<MeshFilter>().sharedMesh;
			TrackPieceRes[i].PieceIndex = i;
		}
		
		for(int i = 0; i < TrackPieceRes.Count; ++i)
		{
			// The first piece seen for a levelIndex creates that stage's list.
			if(!_stageLevelTrackPieceRes.ContainsKey(TrackPieceRes[i].levelIndex))
			{
				List<MRTrackPiece> list = new List<MRTrackPiece>();
				_stageLevelTrackPieceRes.Add(TrackPieceRes[i].levelIndex, list);
			}
			
			_stageLevelTrackPieceRes[TrackPieceRes[i].levelIndex].Add(TrackPieceRes[i]);
			
			for(int j = 0; j < _pieceNum; ++j)
			{
				MRExtraPiece extraPiece = new MRExtraPiece();
				
				extraPiece.piece = Instantiate(TrackPieceRes[i].trackPiece) as GameObject;
				extraPiece.piece.transform.parent = _combineTrack.transform;
				// Parked 300 units below the parent until AddRandomTrack moves it to a connect
				// point.
				extraPiece.piece.transform.localPosition = -300.0f * Vector3.up;
				extraPiece.available = true;
				extraPiece.recycleCount = 0;
				// AddRandomTrack matches pool entries to pieces by this index.
				extraPiece.index = TrackPieceRes[i].PieceIndex;
				_extraTrackObj.Add(extraPiece);
			}
		}
		
		foreach(MRTrackResource resource in TrackResource)
		{
			resource.prefab.transform.localPosition = new Vector3(0.0f, -500.0f, 0.0f);
		}
		
		// Resets the piece counter so the first stage starts with a full allowance of pieces.
		_curTrackCount = 0;
	}
	
	/// <summary>
	/// 改变起点赛道
	/// </summary>
	/// <param name='isStart'>
	/// Is start.
	/// </param>
	public void ChangeStartTrack(bool isStart = false)
	{
		if(isStart)
		{
			_levelIndex = 0;
		}
		else
		{
			++_levelIndex;
		}
		
		// Wraps the stage; for example, with 3 start pieces, stage 2 advances to 3 % 3 = 0.
		_levelIndex %= RandomTrackArray.Count;
		
		for(int i = 0; i < RandomTrackArray.Count; ++i)
		{
			if(RandomTrackArray[i].levelIndex == _levelIndex)
			{
				// The old start piece is destroyed only when a matching piece exists; with no
				// match, _startTrack stays as it was.
				if(_startTrack != null)
				{
					DestroyObject(_startTrack);
				}
				int index = i;
				GameObject piece = Instantiate(RandomTrackArray[index].trackPiece) as GameObject;
				piece.transform.parent = _combineTrack.transform;
				piece.transform.localPosition = Vector3.zero;
				_startTrack = piece;

				break;
			}
		}
	}
	
	
	/// <summary>
	/// 第一次初始化
	/// </summary>
	public void CombineSpline()
	{
		// Only the first start piece whose levelIndex equals _levelIndex is used.
		for(int i = 0; i < RandomTrackArray.Count; ++i)
		{
			if(RandomTrackArray[i].levelIndex == _levelIndex)
			{
				if(_startTrack != null)
				{
					DestroyObject(_startTrack);
				}
				int index = i;
				GameObject piece = Instantiate(RandomTrackArray[index].trackPiece) as GameObject;
				piece.transform.parent = _combineTrack.transform;
				// connectPoint is zero before the first piece, so the start piece sits at the
				// parent's origin.
				piece.transform.localPosition = connectPoint;
				_startTrack = piece;

				checkPoint = connectPoint;
				_startRandomPoint.Add(checkPoint);
				
				Vector3[] vertices = RandomTrackArray[index].mesh.vertices;
				
				Vector3 v;
				// meshStart is the vertex with the largest mesh-space x.
				meshStart = vertices[0];
				for(int j = 0; j < vertices.Length; ++j)
				{
					if(meshStart.x < vertices[j].x)
					{
						meshStart = vertices[j];
					}
				}
				// The step from the previous end to this piece's start is remapped as (x, z, -y)
				// and accumulated, so pieces line up end to end.
				Vector3 distance = meshEnd - meshStart;
				meshDistance += new Vector3(distance.x, distance.z, -distance.y);
				RandomTrackArray[index].prefab.transform.localPosition = -meshDistance;
				
				// Starting from zero means only vertices with negative x can replace meshEnd.
				meshEnd = Vector3.zero;
				for(int j = 0; j < vertices.Length; ++j)
				{
					// Subtracts the prefab offset on remapped axes; for example, vertex (0,0,0)
					// with offset (2,3,4) gives (-2,4,-3), which the remap turns into (-4,-3,2).
					v = vertices[j] - RandomTrackArray[index].prefab.transform.localPosition.x * Vector3.right
									- RandomTrackArray[index].prefab.transform.localPosition.y * Vector3.forward
									+ RandomTrackArray[index].prefab.transform.localPosition.z * Vector3.up;
					
					Vector3 current = v;
					Vector3 _v;
					_v.x = -current.y;
					_v.y = current.z;
					_v.z = -current.x;
					
					// Duplicate vertices are skipped, and connectPoint follows the largest z, so
					// the next piece attaches at this piece's far end.
					if(!_trackVertices.Contains(_v))
					{
						_trackVertices.Add(_v);
						if(connectPoint.z < _v.z)
						{
							connectPoint = _v;
						}
					}
					
					if(meshEnd.x > vertices[j].x)
					{
						meshEnd = vertices[j];
					}
				}

				break;
			}
		}
		
		_trackVertices.Sort(new MRSplinePointerComparer());
		
		// This assigns the same list instance, so later additions to _trackVertices also appear
		// through _randomSplinePoints.
		_randomSplinePoints = _trackVertices;
		
		_randomLength = 0.0f;
		
		// With _breakPoint at 0 this covers every segment of the start piece.
		for (int i = _breakPoint; i < _randomSplinePoints.Count - 1; ++i)
		{
			Vector3 start = _randomSplinePoints[i];
			Vector3 end = _randomSplinePoints[i + 1];
			Vector3 scaledDirection = end - start;
			float length = scaledDirection.magnitude;
			_randomSubLengths.Add(length);
			_randomLength += length;
			
			if (scaledDirection != Vector3.zero)
				_randomOrientations.Add(Quaternion.LookRotation(scaledDirection));
			else
				_randomOrientations.Add(Quaternion.identity);
			
			scaledDirection.y = 0.0f;
			
			if (scaledDirection != Vector3.zero)
				_randomPlanarOrientations.Add(Quaternion.LookRotation(scaledDirection));
			else
				_randomPlanarOrientations.Add(Quaternion.identity);
		}
		
		_breakPoint = _randomSplinePoints.Count - 1;
		
		
		// Copies the start-piece state so Reset can return to it without instantiating again.
		_defaultVertices.Clear();
		for(int i = 0; i < _trackVertices.Count; ++i)
		{
			_defaultVertices.Add(_trackVertices[i]);
		}
		_defaultSubLengths.Clear();
		for(int i = 0; i < _randomSubLengths.Count; ++i)
		{
			_defaultSubLengths.Add(_randomSubLengths[i]);
		}
		_defaultOrientations.Clear();
		for(int i = 0; i < _randomOrientations.Count; ++i)
		{
			_defaultOrientations.Add(_randomOrientations[i]);
		}
		_defaultPlanarOrientations.Clear();
		for(int i = 0; i < _randomPlanarOrientations.Count; ++i)
		{
			_defaultPlanarOrientations.Add(_randomPlanarOrientations[i]);
		}
		_defaultBreakPoint = _breakPoint;
		defaultCheckPoint = checkPoint;
		defaultConnectPoint = connectPoint;
		defaultMeshEnd = meshEnd;
		defaultMeshDistance = meshDistance;
	}
	
	/// <summary>
	/// Only clears _isStartRandom on the first call; distance is not read.
	/// </summary>
	public void CheckAddTrack(float distance)
	{
		if(_isStartRandom)
		{
			_isStartRandom = false;
		}
	}
	
	/// <summary>
	/// Always returns false; distance is not read.
	/// </summary>
	public bool CheckTrackLoop(float distance)
	{
		return false;
	}
	
	private int GetLoopTrackCount() 
	{
		// Looks up the selected level's gameplay, then the first member of the group named by
		// MRScene's special data; an empty member list makes the index 0 access throw.
		GamePlayInfo info = GamePlayInfoMgr.GetInstance().getInfoByName(Global.selectedLevel.Gameplay, false);
		int maxLength = 0;
		int trackCount = 0;
		GroupGamePlayMember[] members = info.GetGamePlayGroupInfo(MRScene.Instance.SpecialData.GroupLevel, MRScene.Instance.SpecialData.GroupIndex).members.ToArray();
		info = GamePlayInfoMgr.GetInstance().getInfoByName(members[0].memberGamePlayName, false);
		List<TriggerGroupInfo> groups = info.groups;
		foreach(TriggerGroupInfo group in groups)
		{
			List<TriggerInfo> triggers = group.triggers;
			foreach(TriggerInfo trigger in triggers)
			{
				// The longest reach is found over every trigger, as the group length plus that
				// trigger's length.
				if(maxLength < group.length + trigger.length)
				{
					maxLength = group.length + trigger.length;
				}
			}
		}
		
		// Integer division truncates; for example, a max length of 950 gives 9 pieces.
		trackCount = maxLength / 100;
		
		return trackCount;
	}
	
	
	public void AddLoopTrack(int index = 0)
	{
		// Lets the next CheckCurTrack choose a fresh connector.
		_needCheckLoop = true;
		
		MRTrackPiece trackPiece = _loopConnectRes;
		
		if(_connectTrack != null)
		{
			DestroyObject(_connectTrack);
		}
		
		// The first call uses stage 0's first piece for the vertex math and clones the current
		// start piece; later calls use the connector chosen by CheckCurTrack.
		if(_isStartLoop)
		{
			_isStartLoop = false;
			
			trackPiece = _stageLevelTrackPieceRes[0][0];
			
			_connectTrack = Instantiate(_startTrack) as GameObject;
		}
		else
		{
			_connectTrack = Instantiate(trackPiece.trackPiece) as GameObject;
		}
		_connectTrack.transform.parent = _loopConnectTrack.transform;
		
		Vector3[] endVertices = trackPiece.mesh.vertices;
		
		Vector3 preDistanceVector = Vector3.zero;
		Vector3 distanceVector = Vector3.zero;
		Vector3 preConnectPoint = Vector3.zero;
		Vector3 curConnctPoint = Vector3.zero;
		// Finds the remapped vertices with the smallest and largest z, which mark the piece's near
		// and far ends.
		for(int i = 0; i < endVertices.Length; ++i)
		{
			preDistanceVector = endVertices[i] - trackPiece.prefab.transform.localPosition.x * Vector3.right
							- trackPiece.prefab.transform.localPosition.y * Vector3.forward
							+ trackPiece.prefab.transform.localPosition.z * Vector3.up;
			
			Vector3 current = preDistanceVector;
			Vector3 v;
			v.x = -current.y;
			v.y = current.z;
			v.z = -current.x;
			distanceVector = v;
			
			if(i == 0)
			{
				preConnectPoint = distanceVector;
			}
			else if(preConnectPoint.z > distanceVector.z)
			{
				preConnectPoint = distanceVector;
			}
			
			if(i == 0)
			{
				curConnctPoint = distanceVector;
			}
			else if(curConnctPoint.z < distanceVector.z)
			{
				curConnctPoint = distanceVector;
			}
		}
		
		// Shifts the connector back by its own span; for example, with near z 0 and far z 100, it
		// moves 100 back in z, so its far end meets the path origin.
		_connectTrack.transform.localPosition = (preConnectPoint - curConnctPoint);
	}
	
	
	/// <summary>
	/// 更改天空盒 
	/// </summary>
	private void ChangeSkyBox()
	{
		// Activates only the skyboxes whose Index matches the stage and turns the rest off.
		for(int i = 0; i < TrackResource.Count; ++i)
		{
			if(TrackResource[i].Index == _levelIndex)
			{
				if(!TrackResource[i].SkyBox.activeSelf)
				{
					TrackResource[i].SkyBox.SetActive(true);
				}
			}
			else
			{
				if(TrackResource[i].SkyBox.activeSelf)
				{
					TrackResource[i].SkyBox.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// 更换默认光与雾的颜色
	/// </summary>
	private void ChangeAmbientAndFog()
	{
		// Only the first resource matching the stage sets the ambient light and fog.
		for(int i = 0; i < TrackResource.Count; ++i)
		{
			if(TrackResource[i].Index == _levelIndex)
			{
				RenderSettings.ambientLight = TrackResource[i].AmbientColor;
				RenderSettings.ambientIntensity = TrackResource[i].AmbientIntensity;
				RenderSettings.fogColor = TrackResource[i].FogColor;
				break;
			}
		}
	}
	
	/// <summary>
	/// Appends one piece and returns its index in the stage list; -1 means choose automatically.
	/// </summary>
	public int AddRandomTrack(int index = -1)
	{
		if(index == -1)
		{
			if(PieceIndex >= 0 && PieceIndex < TrackPieceRes.Count)
			{
				index = PieceIndex;
			}
			else 
			{
				// The last looping slot always uses piece 0 of the stage. Once the count reaches
				// _loopTrackCount, no piece is added and 0 is returned.
				if(_curTrackCount == _loopTrackCount - 1) // 最后一个循环赛道放置固定赛道片段0
				{
					index = 0;
				}
				else if(_curTrackCount >= _loopTrackCount)
				{
					return 0;
				}
				else
				{
					// The upper bound of Range is exclusive, so this picks any valid position in
					// the stage list.
					index = UnityEngine.Random.Range(0, _stageLevelTrackPieceRes[_levelIndex].Count);
				}
			}
		}
		MRTrackPiece trackPiece = _stageLevelTrackPieceRes[_levelIndex][index];
		// The count also grows for explicit indices, and those are never refused.
		_curTrackCount++;

		_curUsedTracks.Add(trackPiece);
		
		GameObject obj = null;
		bool isAdded = false;
		// Takes the first free pooled instance of this piece, then bumps recycleCount on every
		// busy entry, including the one just taken.
		for(int i = 0; i < _extraTrackObj.Count; ++i)
		{
			if(!isAdded && _extraTrackObj[i].index == trackPiece.PieceIndex && _extraTrackObj[i].available)
			{
				obj = _extraTrackObj[i].piece;
				_extraTrackObj[i].available = false;
				isAdded = true;
			}
			if(!_extraTrackObj[i].available)
			{
				_extraTrackObj[i].recycleCount++;
			}
		}
		
		// When no pooled copy is free, a new instance is made and joins the pool as busy.
		if(obj == null)
		{
			MRExtraPiece extraPiece = new MRExtraPiece();
			
			obj = extraPiece.piece = Instantiate(trackPiece.trackPiece) as GameObject;
			obj.transform.parent = _combineTrack.transform;
			extraPiece.available = false;
			extraPiece.index = trackPiece.PieceIndex;
			_extraTrackObj.Add(extraPiece);
		}
		
		// The instance's origin is placed at the previous piece's far end.
		obj.transform.localPosition = connectPoint;
		
		trackPiece.prefab.transform.localPosition = meshEnd;
		
		_temporaryVertices.Clear();
		
		checkPoint = connectPoint;
		
		Vector3[] vertices = trackPiece.mesh.vertices;
		
		Vector3 preDistanceVector = Vector3.zero;
		Vector3 distanceVector = Vector3.zero;
		
		meshStart = vertices[0];
		for(int i = 0; i < vertices.Length; ++i)
		{
			if(meshStart.x < vertices[i].x)
			{
				meshStart = vertices[i];
			}
		}
		// Same chaining as in CombineSpline: this piece's start is aligned with the previous end.
		Vector3 distance = meshEnd - meshStart;
		meshDistance += new Vector3(distance.x, distance.z, -distance.y);
		trackPiece.prefab.transform.localPosition = -meshDistance;
		
		meshEnd = Vector3.zero;
		for(int i = 0; i < vertices.Length; ++i)
		{
			preDistanceVector = vertices[i] - trackPiece.prefab.transform.localPosition.x * Vector3.right
						- trackPiece.prefab.transform.localPosition.y * Vector3.forward
						+ trackPiece.prefab.transform.localPosition.z * Vector3.up;
			
			Vector3 current = preDistanceVector;
			Vector3 v;
			v.x = -current.y;
			v.y = current.z;
			v.z = -current.x;
			
			distanceVector = v;
			
			// Vertices are gathered and sorted per piece before merging, so the new points land
			// after the existing ones in the order the comparer gives.
			if(!_temporaryVertices.Contains(distanceVector))
			{
				_temporaryVertices.Add(distanceVector);
				if(connectPoint.z < distanceVector.z)
				{
					connectPoint = distanceVector;
				}
			}
			
			if(meshEnd.x > vertices[i].x)
			{
				meshEnd = vertices[i];
			}
		}
		
		_temporaryVertices.Sort(new MRSplinePointerComparer());
		
		// Only vertices not already on the path are added; shared joint vertices stay single.
		for(int i = 0; i < _temporaryVertices.Count; ++i)
		{
			if(!_trackVertices.Contains(_temporaryVertices[i]))
			{
				_trackVertices.Add(_temporaryVertices[i]);
				if(connectPoint.z < _temporaryVertices[i].z)
				{
					connectPoint = _temporaryVertices[i];
				}
			}
		}
		
		_randomSplinePoints = _trackVertices;
		
		_randomLength = 0.0f;
		
		// Segments from the old last point onward are appended, so earlier lengths and
		// orientations are kept.
		for (int i = _breakPoint; i < _randomSplinePoints.Count - 1; ++i)
		{
			Vector3 start = _randomSplinePoints[i];
			Vector3 end = _randomSplinePoints[i + 1];
			Vector3 scaledDirection = end - start;
			float length = scaledDirection.magnitude;
			_randomSubLengths.Add(length);
			_randomLength += length;
			
			if (scaledDirection != Vector3.zero)
				_randomOrientations.Add(Quaternion.LookRotation(scaledDirection));
			else
				_randomOrientations.Add(Quaternion.identity);
			
			scaledDirection.y = 0.0f;
			
			if (scaledDirection != Vector3.zero)
				_randomPlanarOrientations.Add(Quaternion.LookRotation(scaledDirection));
			else
				_randomPlanarOrientations.Add(Quaternion.identity);
		}
		
		_breakPoint = _randomSplinePoints.Count - 1;
		
		RecycleTrackPiece();
		
		return index;
	}
	
	public void CheckCurTrack(float distance)
	{
		// Runs once after each AddLoopTrack.
		if(_needCheckLoop)
		{
			_needCheckLoop = false;
			
			float trackLength = 100.0f;
			
			int trackCount = GetLoopTrackCount();
			
			for(int i = 0; i < _curUsedTracks.Count; ++i)
			{
				int index = 0;
				// Finds the 100-unit slot containing distance. More than 50 units into the slot,
				// the current piece is used; otherwise the previous one is. The next stage's piece
				// at that position becomes the loop connection. With i equal to 0 there is no
				// previous piece, so the current one is used.
				if(distance < (i + 2) * trackLength)
				{
					// For example, at distance 230 the slot i=1 matches (230 < 300); 230-200=30 is
					// not over 50, so the previous piece is used. At 260, 60 > 50 selects the
					// current piece.
					if(i == 0 || distance - (i + 1) * trackLength > 50)
					{
						// index defaults to 0 if the piece's position in the stage list is not
						// found.
						for(int j = 0; j < _stageLevelTrackPieceRes[_levelIndex].Count; ++j)
						{
							if(_stageLevelTrackPieceRes[_levelIndex][j].PieceIndex == _curUsedTracks[i].PieceIndex)
							{
								index = j;
								break;
							}
						}
					}
					else
					{
						for(int j = 0; j < _stageLevelTrackPieceRes[_levelIndex].Count; ++j)
						{
							if(_stageLevelTrackPieceRes[_levelIndex][j].PieceIndex == _curUsedTracks[i - 1].PieceIndex)
							{
								index = j;
								break;
							}
						}
					}
					
					// The same position in the next stage's list (wrapped by the number of start
					// pieces) becomes the connector.
					_loopConnectRes = _stageLevelTrackPieceRes[(_levelIndex + 1) % RandomTrackArray.Count][index];
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// 参数表示是否第一次不用添加片段
	/// </summary>
	/// <param name='isStart'>
	/// Is start.
	/// </param>
	public void AddConfirmTracks(bool isStart = false)
	{
		// The stage changes first, so the skybox, fog and pieces below use the new _levelIndex.
		ChangeStartTrack(isStart);
		ChangeSkyBox();
		ChangeAmbientAndFog();
		AddLoopTrack();
		
		_curUsedTracks.Clear();
		int trackCount = GetLoopTrackCount();
		// Requests trackCount + 3 pieces; for example, 9 gives 12 calls, but AddRandomTrack
		// refuses automatic picks once _curTrackCount reaches _loopTrackCount.
		for(int i = 0; i < trackCount + 3; ++i)
		{
			if(i == trackCount - 1)
			{
				AddRandomTrack();
			}
			else
			{
				AddRandomTrack();
			}
		}
	}
	
	private void RecycleTrackPiece()
	{
	}
	
	/// <summary>
	/// Returns to stage 0 and re-arms the first-loop path in AddLoopTrack before restoring the
	/// geometry.
	/// </summary>
	public void ReStart()
	{
		_levelIndex = 0;
		_isStart = true;

		_isStartLoop = true;
		_needCheckLoop = true;
		Reset();
	}
	
	/// <summary>
	/// Restores the path to the start-piece snapshot and frees every pooled piece; _curUsedTracks
	/// and PieceIndex are left unchanged.
	/// </summary>
	public void Reset()
	{
		_isStartRandom = true;
		_curTrackCount = 0;
		for(int i = 0; i < _extraTrackObj.Count; ++i)
		{
			// Moves pooled pieces back to the parked position used at creation.
			_extraTrackObj[i].piece.transform.localPosition = -300.0f * Vector3.up;
			_extraTrackObj[i].recycleCount = 0;
			_extraTrackObj[i].available = true;
		}
		_trackVertices.Clear();
		for(int i = 0; i < _defaultVertices.Count; ++i)
		{
			_trackVertices.Add(_defaultVertices[i]);
		}
		// Points the runtime list back at the restored vertex list instance.
		_randomSplinePoints = _trackVertices;
		_randomSubLengths.Clear();
		for(int i = 0; i < _defaultSubLengths.Count; ++i)
		{
			_randomSubLengths.Add(_defaultSubLengths[i]);
		}
		_randomOrientations.Clear();
		for(int i = 0; i < _defaultOrientations.Count; ++i)
		{
			_randomOrientations.Add(_defaultOrientations[i]);
		}
		_randomPlanarOrientations.Clear();
		for(int i = 0; i < _defaultPlanarOrientations.Count; ++i)
		{
			_randomPlanarOrientations.Add(_defaultPlanarOrientations[i]);
		}
		_breakPoint = _defaultBreakPoint;
		checkPoint = defaultCheckPoint;
		connectPoint = defaultConnectPoint;
		meshEnd = defaultMeshEnd;
		meshDistance = defaultMeshDistance;
	}
	
	/// <summary>
	/// Returns a copy of the points, so changes to the array do not affect the path.
	/// </summary>
	public Vector3[] SplinePoints
	{
		get
		{
			if(Global.selectedLevel != null &&
			   Global.selectedLevel.Mode == MRMode.Special)
				return _randomSplinePoints.ToArray();
			else
				return _splinePoints.ToArray();
		}
	}
	
	/// <summary>
	/// Replaces the normal-mode list only; lengths and orientations are not recomputed.
	/// </summary>
	public List<Vector3> NewSplinePoints
	{
		set
		{
			_splinePoints = value;
		}
		
		get
		{
			return _splinePoints;
		}
	}
	
	public Vector3 StartPoint
	{
		get
		{
			if(Global.selectedLevel != null &&
			   Global.selectedLevel.Mode == MRMode.Special)
				return _randomSplinePoints[0];
			else
				return _splinePoints[0];
		}
	}
	
	public Vector3 EndPoint
	{
		get
		{
			if(Global.selectedLevel != null &&
			   Global.selectedLevel.Mode == MRMode.Special)
				return _randomSplinePoints[_randomSplinePoints.Count - 1];
			else
				return _splinePoints[_splinePoints.Count - 1];
		}
	}
	
	/// <summary>
	/// In Special mode this is _randomLength, which covers only the most recent append.
	/// </summary>
	public float Length
	{
		get
		{
			if(Global.selectedLevel != null &&
			   Global.selectedLevel.Mode == MRMode.Special)
				return _randomLength;
			else
				return _length;
		}
	}
	
	public int VertexCount
	{
		get
		{
			if(Global.selectedLevel != null &&
			   Global.selectedLevel.Mode == MRMode.Special)
				return _randomSplinePoints.Count;
			else
				return _splinePoints.Count;
		}
	}
	
	/// <summary>
	/// Out-of-range indices are clamped to the first or last entry; in normal mode the last entry
	/// is the int.MaxValue sentinel.
	/// </summary>
	public float GetSubLength(int index)
	{
		if(Global.selectedLevel != null &&
		   Global.selectedLevel.Mode == MRMode.Special)
		{
			if (index <= -1)
				return _randomSubLengths[0];
			else if (index >= _randomSubLengths.Count)
				return _randomSubLengths[_randomSubLengths.Count - 1];
			else
				return _randomSubLengths[index];
		}
		else
		{
			if (index < 0)
				return _subLengths[0];
			else if (index >= _subLengths.Length)
				return _subLengths[_subLengths.Length - 1];
			else
				return _subLengths[index];
		}
	}
	
	public Quaternion GetOrientation(int index)
	{
		if(Global.selectedLevel != null &&
		   Global.selectedLevel.Mode == MRMode.Special)
		{
			// Bounded by _randomSubLengths.Count, which matches _randomOrientations because both
			// grow in the same loop.
			if (index <= -1)
				return _randomOrientations[0];
			else if (index >= _randomSubLengths.Count)
				return _randomOrientations[_randomSubLengths.Count - 1];
			else
				return _randomOrientations[index];
		}
		else
		{
			if (index < 0)
				return _orientations[0];
			else if (index >= _orientations.Length)
				return _orientations[_orientations.Length - 1];
			else
				return _orientations[index];
		}
	}
	
	/// <summary>
	/// Sums the lengths of segments before index; for example, with lengths [3, 4, MaxValue],
	/// GetDistance(2) is 7. Indices past the end add nothing in Special mode, but in normal mode
	/// they include the sentinel.
	/// </summary>
	public float GetDistance(int index)
	{
		float sum = 0.0f;
		
		for (int i = 0; i < index; ++i)
		{
			if(Global.selectedLevel != null &&
			   Global.selectedLevel.Mode == MRMode.Special)
			{
				if(i < _randomSubLengths.Count)
					sum += _randomSubLengths[i];
			}
			else
			{
				if(i < _subLengths.Length)
					sum += _subLengths[i];
			}
		}
		
		return sum;
	}
	
	public Quaternion GetPlanarOrientation(int index)
	{
		if(Global.selectedLevel != null &&
		   Global.selectedLevel.Mode == MRMode.Special)
		{
			if (index < 0)
				return _randomPlanarOrientations[0];
			else if (index >= _randomPlanarOrientations.Count)
				return _randomPlanarOrientations[_randomPlanarOrientations.Count - 1];
			else
				return _randomPlanarOrientations[index];
		}
		else
		{
			if (index < 0)
				return _planarOrientations[0];
			else if (index >= _planarOrientations.Length)
				return _planarOrientations[_planarOrientations.Length - 1];
			else
				return _planarOrientations[index];
		}
	}
	
	public Vector3 GetPosition(int index)
	{
		if(Global.selectedLevel != null &&
		   Global.selectedLevel.Mode == MRMode.Special)
		{
			if (index <= -1)
				return _randomSplinePoints[0];
			else if (index >= _randomSplinePoints.Count)
				return _randomSplinePoints[_randomSplinePoints.Count - 1];
			else
				return _randomSplinePoints[index];
		}
		else
		{
			if (index < 0)
				return _splinePoints[0];
			else if (index >= _splinePoints.Count)
				return _splinePoints[_splinePoints.Count - 1];
			else
				return _splinePoints[index];
		}
	}
	
	
	/// <summary>
	/// Walks segments while the remaining length covers them; for example, with [3, 4, MaxValue]
	/// and length 5, it steps past 3 and stops at 2 &lt; 4, returning 1.
	/// </summary>
	public int getIndexByLength(float length)
	{
		int index = 0;
		float tempLength = length;
		float subLength = GetSubLength(index);
		
		// In normal mode the sentinel stops the loop at the last point; in Special mode the
		// VertexCount check does.
		while(tempLength >= subLength && index < VertexCount)
		{
			index++;
			tempLength -= subLength;
			subLength = GetSubLength(index);
		}
		return index;
	}
	
	/// <summary>
	/// Rebuilds _splinePoints as a nearest-neighbour chain starting at the origin.
	/// </summary>
	private void SplinePointerCompare()
	{
		Vector3 center = Vector3.zero;
		
		List<Vector3> vertices = new List<Vector3>();
		vertices.Add(center);
		for(int i = 0; i < _splinePoints.Count; ++i)
		{
			if(!vertices.Contains(_splinePoints[i]))
			{
				// Points closer than 1 unit to the origin are dropped, and the origin itself is
				// always the first point.
				if(_splinePoints[i].magnitude >= 1.0f)
				{
					vertices.Add(_splinePoints[i]);
				}
			}
		}
		
		int count = vertices.Count - 1;
		// For each slot, swaps the closest remaining point into i+1; for example, origin, (0,0,5),
		// (0,0,2) becomes origin, (0,0,2), (0,0,5).
		for(int i = 0; i < count; ++i)
		{
			float distance = Vector3.Distance(vertices[i], vertices[i + 1]);
			
			for(int j = i + 1; j <= count; ++j)
			{
				float _distance = Vector3.Distance(vertices[i], vertices[j]);
				if(_distance < distance)
				{
					distance = _distance;
					Vector3 _v = vertices[i + 1];
					vertices[i + 1] = vertices[j];
					vertices[j] = _v;
				}
			}
		}
		
		_splinePoints.Clear();
		for(int i= 0; i < vertices.Count; ++i)
		{
			_splinePoints.Add(vertices[i]);
		}
	}
	
	/// <summary>
	/// 设置赛道线所在的位置
	/// </summary>
	/// <param name='trackLine'>
	/// Track line.
	/// </param>
	/// <param name='distance'>
	/// Distance.
	/// </param>
	public void SetTrackLinePosition(MRTrackLine trackLine, float distance)
	{
		List<Vector3> vertices = new List<Vector3>();
		Vector2 v;
		Vector2 start = Vector2.zero;
		Vector2 end;
		Vector2 dir = Vector2.zero;
		Vector2 _end = Vector2.zero;
		Vector3 v3 = Vector3.zero;
		// Each point is pushed sideways in the xz plane by |distance|, at a right angle to the
		// segment arriving at it; points within 1 unit of the origin are shifted along x instead.
		foreach(Vector3 vector in trackLine.TrackSpline.SplinePoints)
		{
			if(vector.magnitude < 1.0f)
			{
				v3 = vector + new Vector3(distance, 0.0f, 0.0f);
				vertices.Add(v3);
				start = new Vector2(vector.x, vector.z);
			}
			else
			{
				end = new Vector2(vector.x, vector.z);
				dir = end - start;
				if(distance > 0.0f)
				{
					// Positive distance turns the direction clockwise; for example, dir (0,10)
					// with distance 2 gives offset (2,0), so end (0,10) becomes (2,10).
					v = new Vector2(dir.y, -dir.x);
				}
				else
				{
					v = new Vector2(-dir.y, dir.x);
				}
				// Normalizing a zero direction yields zero, so a repeated point gets no offset.
				_end = v.normalized * Mathf.Abs(distance) + end;
				
				v3 = new Vector3(_end.x, vector.y, _end.y);
				vertices.Add(v3);
				
				start = new Vector2(vector.x, vector.z);
			}
		}
		
		// Only the start point and the last offset point are written to the line.
		trackLine.StartPoint = new Vector3(distance, 0.0f, 0.0f);
		trackLine.EndPoint = v3;
	}
	
	private void SetTrackLine()
	{
		for(int i = 0; i < 5; ++i)
		{
			GameObject _trackLine = new GameObject("TrackLine");
			MRTrackLine trackLine = _trackLine.AddComponent<MRTrackLine>();
			trackLine.trackId = i;
			// i from 0 to 4 gives offsets -4, -2, 0, 2, 4.
			int distance = (i * 2 - 4);
			SetTrackLinePosition(trackLine, distance);
		}
	}
	
	void OnDrawGizmos()
	{
	}
}
