/*
 * Stores a track as a list of points and derives, per segment, its length, its full orientation
 * and its yaw-only orientation. It then answers position, orientation and distance queries by
 * point index, clamping out-of-range indices. Awake takes start, end and length from the scene's
 * MRTrackSpline, offset by this object's position; InitTrackSpline later replaces them from a
 * given point array. The per-segment arrays exist only after InitTrackSpline runs, so it must be
 * called before those accessors. Update draws debug lines for the enabled display flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class MRTrackLine : MonoBehaviour ,System.IComparable<MRTrackLine>{
	public int trackId;
	private Vector3 _start;
	private Vector3 _end;
	private Vector3 _startTrack;
	
	private float _length;
	private float[] _subLengths;
	private Quaternion[] _orientations;
	private Quaternion[] _planarOrientations;
	private List<Vector3> _splinePoints = new List<Vector3>();
	
	private MRTrackSpline _spline;
	
	public TrackLineType lineType;
	
	public bool isLock = false;
	
	public bool _isShowRunnerTrackLine = false;
	public bool _isShowCameraTrackLine = false;
	public bool _isShowTestTrackLine = false;
	
	public Vector3 StartPoint
	{
		get { return _start; }
		set { _start = value; }
	}
	public Vector3 EndPoint
	{ 
		get { return _end; }
		set { _end = value; }
	}
	
	public Vector3 StartTrack
	{ 
		get { return _startTrack; }
		set { _startTrack = value; }
	}
	
	public float Length {
		get { return _length; }
	}
	
	public Quaternion Rotation {
		get { return transform.rotation; }
	}
	
	public Vector3[] SplinePoints {
		get { return _splinePoints.ToArray (); }
	}
	
	public List<Vector3> NewSplinePoints {
		get { return _splinePoints;  }
		set { _splinePoints = value;  }
	}
	
	public int VertexCount {
		get { return _splinePoints.Count;}
	}
	
	/// <summary>
	/// Indices below 0 read the first segment and indices past the end read the last, whose value
	/// is the int.MaxValue sentinel set in InitTrackSpline.
	/// </summary>
	public float GetSubLength (int index) {
		int pos = index;
		if (pos < 0) {
			pos = 0;
		}else if (pos >= _subLengths.Length) {
			pos = _subLengths.Length - 1;
		}
		return _subLengths [pos];
	}
	
	public Quaternion GetOrientation (int index) {
		int pos = index;
		if (pos < 0) {
			pos = 0;
		}else if (pos >= _orientations.Length) {
			pos = _orientations.Length - 1;
		}
		return _orientations [pos];
	}
	
	/// <summary>
	/// Gets 起点到index个点的距离
	/// </summary>
	/// <returns>The distance.</returns>
	/// <param name="index">Index.</param>
	public float GetDistance (int index) {
		// Returns the arc length from the first point to point index: with segments 2 and 3,
		// GetDistance(2) is 5 and GetDistance(0) is 0. Indices up to VertexCount - 1 sum real
		// segments only.
		float sum = 0;
		
		for (int i = 0; i < index; i++) {
			if (i < _subLengths.Length) {
				sum += _subLengths [i];	
			}
		}
		
		return sum;
	}
	
	/// <summary>
	/// This is the yaw-only counterpart of GetOrientation and is clamped the same way.
	/// </summary>
	public Quaternion GetPlanarOrientation(int index)
	{
		int pos = index;
		if (pos < 0)
		{
			pos = 0;
		}
		else if (pos >= _planarOrientations.Length)
		{
			pos = _planarOrientations.Length - 1;
		}
		return _planarOrientations[pos];
	}
	
	public Vector3 GetPosition (int index) {
		int pos = index;
		if (pos < 0) {
			pos = 0;
		}else if (pos >= _splinePoints.Count) {
			pos = _splinePoints.Count - 1;	
		}
		return _splinePoints [pos];
	}
	
	//根据路丝点的长度计算出前面有几个点
	public int getIndexByLength(float length)
	{
		// Counts the whole segments that fit in length. With segments 2, 3 and the sentinel,
		// length 4 passes the first segment, leaves 2 < 3 and returns 1; length 5 passes both and
		// returns 2, where the sentinel stops the loop.
		int index = 0;
		float currLength = length;
		float subLength = GetSubLength (index);
		
		while (currLength >= subLength && index < VertexCount) 
		{
			index++;
			currLength -= subLength;
			subLength = GetSubLength (index);
		}
		
		return index;
	}
	
	/// <summary>
	/// Orders lines by trackId ascending; equal ids compare as 0.
	/// </summary>
	public int CompareTo(MRTrackLine line)
	{
		if( this.trackId < line.trackId)
		{
			return -1;
		}
		else if( this.trackId == line.trackId)
		{
			return 0;
		}
		else
		{
			return 1;
		}
	}

	public MRTrackSpline TrackSpline
	{
		get{ return _spline;}
	}
	
	void Awake (){
		updateStartPoint();
	}
	
	public void updateStartPoint(){
		// Looks up the first MRTrackSpline found in the scene on each call, and treats the
		// spline's start and end as relative to this object's position.
		_spline = FindObjectOfType(typeof(MRTrackSpline)) as MRTrackSpline;
		this._start = transform.position + _spline.StartPoint;
		this._end = transform.position + _spline.EndPoint;
		this._length = _spline.Length;
	}
	
	public void InitTrackSpline(Vector3[] points)
	{
		_splinePoints.Clear();
		for (int i = 0; i < points.Length; i++) 
		{
			_splinePoints.Add(points[i]);
		}
		
		_spline = FindObjectOfType(typeof(MRTrackSpline)) as MRTrackSpline;
		// This length is discarded by the reset below; the final _length is the sum of the segment
		// lengths.
		_length = _spline.Length;
		
		_start = _splinePoints[0];
		_end = _splinePoints[_splinePoints.Count - 1] ;
		
		int nPointCount = _splinePoints.Count;
		
		_length = 0;
		_subLengths = new float[nPointCount];
		_orientations = new Quaternion[nPointCount];
		_planarOrientations = new Quaternion[nPointCount];
		
		// The last point has no outgoing segment, so its length is a huge sentinel that stops
		// length walks there, and its orientations start as identity.
		_subLengths[nPointCount-1] = int.MaxValue;
		_orientations[nPointCount-1] = Quaternion.identity;
		_planarOrientations[nPointCount-1] = Quaternion.identity;
		
		if (_splinePoints.Count > 1)
		{
			for (int i = 0; i < _splinePoints.Count -1; i++)
			{
				Vector3 start = _splinePoints[i];
				Vector3 end = _splinePoints[i + 1];
				
				Vector3 delta = end - start;
				_subLengths[i] = delta.magnitude;
				_length += _subLengths[i];
				
				// A zero-length segment leaves its orientation entry at the default value instead
				// of calling LookRotation with a zero vector.
				if (delta != Vector3.zero)
				{
					_orientations[i] = Quaternion.LookRotation(delta);
				}
				
				// Dropping the height gives a heading in the horizontal plane; a purely vertical
				// segment leaves its planar entry at the default.
				delta.y = 0;
				
				if (delta != Vector3.zero)
				{
					_planarOrientations[i] = Quaternion.LookRotation(delta);
				}
			}
			
			if(nPointCount >= 2)
			{
				// The last point copies the final segment's direction, while its planar
				// orientation stays identity.
				_orientations[nPointCount-1] = _orientations[nPointCount-2];
			}
		}
	}
	
	void Update(){
		if (_isShowCameraTrackLine && this.lineType == TrackLineType.CameraLine)
		{
			// The (-1,-1,-1) marker means there is no previous point yet, so the first point only
			// seeds the next line.
			Vector3 first = new Vector3(-1,-1,-1);
			foreach(Vector3 oneline in _spline.SplinePoints)
			{
				if(first != new Vector3(-1,-1,-1))
					Debug.DrawLine(first+_start, oneline+_start,Color.white);
				
				first = oneline;
			}
		}
		if (_isShowRunnerTrackLine && this.lineType == TrackLineType.RunnerLine)
		{
			Vector3 first = new Vector3(-1,-1,-1);
			foreach(Vector3 oneline in _spline.SplinePoints)
			{
				if(first != new Vector3(-1,-1,-1))
					Debug.DrawLine(first+_start, oneline+_start,Color.red);
				
				first = oneline;
			}
		}
		if (_isShowTestTrackLine)
		{
			// Unlike the two blocks above, this draws this object's own points without the start
			// offset.
			Vector3 first = new Vector3(-1,-1,-1);
			foreach(Vector3 oneline in _splinePoints)
			{
				if(first != new Vector3(-1,-1,-1))
					Debug.DrawLine(first, oneline,Color.red);
				
				first = oneline;
			}
		}
	}
}

/// <summary>
/// Orders points by z ascending; points with equal z compare as equal.
/// </summary>
internal class MRSplinePointerComparer : IComparer<Vector3>
{
    public int Compare(Vector3 x, Vector3 y)
    {
        if (x.z < y.z)
        {
            return -1;
        }
        else if (x.z == y.z)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }
}
