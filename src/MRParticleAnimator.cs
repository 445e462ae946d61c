/*
 * Advances every child particle system by hand using real time, so playback does not depend on
 * Time.timeScale.
 */
using UnityEngine;

/// <summary>
/// 控制粒子动画播放
/// </summary>
public class MRParticleAnimator : MonoBehaviour {

	private float lastTime;
	private float duration = 0;
	
	private bool _isPlaying = false;
	public bool IsPlaying {
		get { return _isPlaying;}
	}
	
	private ParticleSystem[] _particles = null;
	
	void Awake () {
		_particles = GetComponentsInChildren<ParticleSystem>();
	}
	
	void Start () {
		lastTime = Time.realtimeSinceStartup;
		foreach (ParticleSystem particle in _particles) {
			duration = Mathf.Max(duration, particle.duration);
		}
		
	}
	
	public void Play () {
		if (_isPlaying) {
			return;
		}
		foreach (ParticleSystem particle in _particles) {
			// Simulate with time 0 and restart set rewinds each system; Update then moves them
			// forward by the real time since the previous frame.
			particle.Simulate(0f, false, true); 
		}
		_isPlaying = true;
	}
	
	public void Stop () {
		foreach (ParticleSystem particle in _particles) {
			particle.Simulate(0f, false, true);
		}
		_isPlaying = false;
	}
	
	void Update () {
		// lastTime is updated every frame even while stopped, so resuming does not jump ahead by
		// the paused time.
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		if (_isPlaying) {
			foreach (ParticleSystem particle in _particles) {
				particle.Simulate(deltaTime, false, false);
			}
		}

		lastTime = Time.realtimeSinceStartup;
	}

}
