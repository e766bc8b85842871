// Stand-in for HOTween's paths (Holoville.HOTween.Path.HOPath, Holoville.HOTween.Plugins.PlugVector3Path).
using System.Collections.Generic;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Path
{
	// A path drawn in the editor: its points in its parent's space.
	public class HOPath : MonoBehaviour
	{
		public List<Vector3> nodes = new List<Vector3>();

		public PlugVector3Path MakeLocalAbsPlugVector3Path() { return new PlugVector3Path(nodes.ToArray()); }
	}
}

namespace Holoville.HOTween.Plugins
{
	// A tween along points: it ends at the last one.
	public class PlugVector3Path
	{
		internal readonly Vector3[] points;

		internal PlugVector3Path(Vector3[] points) { this.points = points; }

		public PlugVector3Path Is2D(bool is2D) { return this; }

		public PlugVector3Path OrientToPath() { return this; }
	}
}
