// Stands in for Unity's engine: rays and colliders, plainly. A box collider is placed by the scene in
// screen units (center x and y, width and height in size, depth in center z), and a ray from a
// screen point hits the nearest active box that holds the point.
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			foreach (GameObject go in Player.objects)
			{
				BoxCollider box = go.GetComponent<BoxCollider>();
				if (box == null || !go.activeInHierarchy)
				{
					continue;
				}
				if (Mathf.Abs(ray.origin.x - box.center.x) <= box.size.x * 0.5f && Mathf.Abs(ray.origin.y - box.center.y) <= box.size.y * 0.5f)
				{
					if (hit.collider == null || box.center.z < hit.distance)
					{
						hit.collider = box;
						hit.distance = box.center.z;
					}
				}
			}
			return hit.collider != null;
		}
	}
}
