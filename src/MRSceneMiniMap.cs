/*
 * Moves minimap markers along a track to show each runner's progress. MRStart must run first,
 * because Update does nothing while _percentages is null. MRStart finds the track sprite, the
 * main-runner sprite and four AI sprites on the panel. It takes the track sprite's x scale as the
 * distance a marker travels upward, and the main sprite's position at the track's height as the
 * start point. The track length comes from the first controller's spline. During a race, each
 * Update turns every runner's distance into a 0–1 fraction and raises its marker by that fraction;
 * the main runner's fraction also drives the slider.
 */
using UnityEngine;

public class MRSceneMiniMap : MonoBehaviour
{
#region Private Variables
    MRScene _scene = null;
    MRTrackSpline _spline = null;
    float _trackLength = 0;
    MRRunnerController[] _controllers;
    float[] _percentages = null;
    float _distanceFactor;
    UIPanel _miniMapPanel = null;
    GameObject _trackSprite = null;
    GameObject _mainRunnerSprite = null;
    /// <summary>
    /// Exactly four AI markers, found by the names minimapAISprite0 to minimapAISprite3.
    /// </summary>
    GameObject[] _aiSprites = new GameObject[4];
    Vector3 _runnerStartPosition;
    UIProgressBar _miniMapSlider = null;
#endregion
#region Public Properties
    public UIPanel MiniMapPanel { get { return _miniMapPanel; } }
#endregion
#region Public Methods
    public void MRStart()
    {
        _scene = MRScene.Instance;
        _miniMapPanel = _scene.SceneGUI.MinimapPanel.GetComponent<UIPanel>();
        _miniMapSlider = _scene.SceneGUI.MinimapPanel.GetComponent<UIProgressBar>();
        _trackSprite = _miniMapPanel.transform.FindChild("minimapTrackSprite").gameObject;
        _mainRunnerSprite = _miniMapPanel.transform.FindChild("minimapMainRunnerSprite").gameObject;
        for (int i = 0; i < 4; i++)
        {
            _aiSprites[i] = _miniMapPanel.transform.FindChild("minimapAISprite" + i).gameObject;
        }
        // Example: with an x scale of 200, a runner a quarter of the way along sits 50 units above
        // the start point.
        _distanceFactor = _trackSprite.transform.localScale.x;
        _runnerStartPosition = _mainRunnerSprite.transform.localPosition;
        // Every marker starts at the track sprite's height, keeping the main sprite's x.
        _runnerStartPosition.y = _trackSprite.transform.localPosition.y;
        _controllers = _scene.GetRunnerControllers();
        _spline = _controllers[0].Runner.TrackLine.TrackSpline;
        _trackLength = _spline.Length;
        _percentages = new float[_controllers.Length];
        _scene.RaceEventHandler += new MREventHandler(RaceEnded);
        // Puts all markers at the start and the slider at zero before the first frame.
        Reset();
    }
    public void RaceEnded(object sender, MREventArgs arg)
    {
    }
    /// <summary>
    /// 将标志move到原点
    /// </summary>
    public void Reset()
    {
        // All four AI markers return to the start point, whether or not a runner is assigned to
        // them.
        _mainRunnerSprite.transform.localPosition = _runnerStartPosition;
        _miniMapSlider.value = 0;
        foreach (GameObject obj in _aiSprites)
        {
            obj.transform.localPosition = _runnerStartPosition;
        }
    }
    void Update()
    {
        if (_percentages == null)
            return;
        // Markers update only in the InRace state, so they stay where they were when the race
        // leaves that state.
        if (_scene.State == MRRaceState.InRace)
        {
            if (_scene.State==MRRaceState.Starting
                || _scene.State == MRRaceState.InRace
                || _scene.State == MRRaceState.Ending
                || _scene.State == MRRaceState.Ended)
            {
                int ai = 0;
                for (int i = 0; i < _percentages.Length; i++)
                {
                    // In Special mode the denominator becomes the scene's SpecialMaxDistance
                    // instead of the spline length, and the field keeps that value on later
                    // frames.
                    if (_scene.CurrentLevel.Mode == MRMode.Special)
                    {
                        _trackLength = _scene.SpecialMaxDistance;
                    }
                    if (!_scene.IsForward)
                    {
                        //分母为路程，值越大，应该走得越远
                        _percentages[i] = Mathf.Clamp(-_controllers[i].Runner.Distance / _trackLength, 0, 1);
                    }
                    else
                    {
                        // Clamping keeps markers between start and end. For example, 1500 on a
                        // 1200 track gives 1, and a negative distance gives 0.
                        _percentages[i] = Mathf.Clamp(_controllers[i].Runner.Distance / _trackLength, 0, 1);
                    }
                    Vector3 offset = _runnerStartPosition;
                    offset.y = offset.y + _distanceFactor * _percentages[i];
                    if (_controllers[i].isMainRunner)
                    {
                        _mainRunnerSprite.transform.localPosition = offset;
                        _miniMapSlider.value = _percentages[i];
                    }
                    else
                    {
                        // ai advances only for non-main runners, so AI markers are filled in
                        // controller order starting at 0.
                        _aiSprites[ai++].transform.localPosition = offset;
                    }
                }
            }
        }
    }
#endregion
}
