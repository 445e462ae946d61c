// Stand-in for Unity's UnityEngine.ParticleSystem and ParticleSystemRenderer: hold their settings and play state; no particles are made.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool _playing, _paused;
		float _startTime, _pausedTime;
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float playbackSpeed = 1f;
		public Color startColor = Color.white;

		// A non-looping system stops once its duration has passed.
		public bool isPlaying { get { return _playing && !_paused && (loop || time < duration); } }
		public bool isStopped { get { return !_playing || (!_paused && !loop && time >= duration); } }
		public float time
		{
			get { return !_playing ? 0f : _paused ? _pausedTime : (Time.time - _startTime) * playbackSpeed; }
			set { _pausedTime = value; _startTime = Time.time - (playbackSpeed != 0f ? value / playbackSpeed : 0f); }
		}

		ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this }; }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (p._paused) { p._paused = false; p.time = p._pausedTime; }
				else if (!p.isPlaying) { p._playing = true; p.time = 0f; }
			}
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p._playing = false; p._paused = false; } }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p._playing && !p._paused) { p._pausedTime = p.time; p._paused = true; } }
		/// <summary>
		/// Unity's Clear removes the live particles and leaves the play state alone; with no
		/// particles made here, it does nothing at all.
		/// </summary>
		public void Clear() { }
		public void Simulate(float t) { Simulate(t, true, true); }
		// Leaves the systems paused at the simulated time, as Unity does.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				float from = restart || !p._playing ? 0f : p.time;
				p._playing = true;
				p._paused = true;
				p._pausedTime = from + t;
			}
		}
	}

	public class ParticleSystemRenderer : Renderer { }
}
