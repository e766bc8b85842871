// Stand-in for the engine's rendering, animation, particle, physics and audio components: they keep
// their settings and state, and draw, animate or play nothing.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// Any Camera found counts, where Unity's Camera.main takes only an enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }

		/// <summary>
		/// The position comes back unchanged, where Unity projects it into screen pixels.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public class Renderer : Component
	{
		Material materialField;

		public Material sharedMaterial { get; set; }

		public Material material
		{
			get { return materialField ?? (materialField = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null)); }
			set { materialField = value; }
		}

		/// <summary>
		/// Only the first material set is kept, unlike Unity, where a renderer holds every material
		/// it is given.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
	}

	// Holds no particles: it plays and stops, and is alive while it plays.
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Color32 color;
		}

		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; } = true;
		public int maxParticles { get; set; } = 1000;
		public ParticleSystemSimulationSpace simulationSpace { get; set; }

		public void Play() { isPlaying = true; isPaused = false; }

		public void Stop() { isPlaying = false; isPaused = false; }

		public void Pause() { isPaused = isPlaying; isPlaying = false; }

		public bool IsAlive(bool withChildren) { return isPlaying; }

		public int GetParticles(Particle[] particles) { return 0; }

		public void SetParticles(Particle[] particles, int size) { }
	}

	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
	}

	// Remembers the clip it plays; the clips themselves are art that is not here.
	public class Animation : Behaviour
	{
		public string playing { get; private set; }

		public bool Play() { playing = "default"; return true; }

		public bool Play(string animation) { playing = animation; return true; }

		public void CrossFade(string animation) { playing = animation; }

		public void Stop() { playing = null; }
	}

	public class Animator : Behaviour
	{
		public string playing { get; private set; }

		public void Play(string stateName) { playing = stateName; }
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; }
		public Vector2 center { get; set; }
	}

	public sealed class AudioListener : Behaviour
	{
	}

	public enum RenderTextureFormat
	{
	}

	public class RenderTexture : Texture
	{
		public RenderTextureFormat format { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			return new RenderTexture { width = width, height = height, format = format };
		}

		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
	}

	// The immediate-mode GUI draws nothing.
	public static class GUI
	{
		public static Color color { get; set; }
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
	}
}
