// Stand-in for UnityEngine.Camera, Ray, RaycastHit and Physics.Raycast: a plain screen-to-world mapping, nothing rendered.
//
// Mapping (see EngineHost.WorldHalfWidth/WorldHalfHeight, defaults 1.5 and 2.5): a screen pixel (px, py), with
// W = Screen.width and H = Screen.height (origin bottom-left, as Unity's touches), gives the ray
//   origin    = (x, y, -10), direction = (0, 0, 1), where x = (px / W * 2 - 1) * WorldHalfWidth,
//                                                    y = (py / H * 2 - 1) * WorldHalfHeight,
// whatever the camera's transform. Physics.Raycast hits the plane z = 0 at (x, y, 0) and always returns true
// (the game's objects carry no colliders). So a touch at world (x, y) is fed at
//   px = (x / WorldHalfWidth + 1) / 2 * W,  py = (y / WorldHalfHeight + 1) / 2 * H   (EngineHost.WorldToScreen).
// NoteController judges hits at y <= -0.8 (the judgement band) and at lane x = 1.14 * sin(35 deg * pos)
// (BasicNote bounds); e.g. the band's centre line y = -1.2 is py = 0.26 * H.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;

		/// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Runtime.FindObjects(typeof(Camera)))
				{
					if (!c.enabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public void CopyFrom(Camera other)
		{
			if (other == null) return;
			backgroundColor = other.backgroundColor; clearFlags = other.clearFlags; cullingMask = other.cullingMask;
			transform.position = other.transform.position; transform.rotation = other.transform.rotation;
		}

		public Ray ScreenPointToRay(Vector3 pos)
		{
			float x = (pos.x / Screen.width * 2f - 1f) * EngineHost.WorldHalfWidth;
			float y = (pos.y / Screen.height * 2f - 1f) * EngineHost.WorldHalfHeight;
			return new Ray(new Vector3(x, y, -10f), Vector3.forward);
		}
	}

	public struct Ray
	{
		Vector3 dir;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction => dir;
		public Vector3 GetPoint(float distance) => origin + dir * distance;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
	}

	public static class Physics
	{
		/// <summary>Hits the plane z = 0 (see the mapping above).</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			hitInfo = default;
			if (Mathf.Abs(ray.direction.z) < 1e-6f) return false;
			float d = -ray.origin.z / ray.direction.z;
			if (d < 0 || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d) };
			return true;
		}
	}
}
