// Stand-in for EvolveGames' first-person PlayerController: while canMove it walks with W/A/S/D
// along the world's x and z axes and runs with LeftShift held, and reports its speed.
using UnityEngine;

namespace EvolveGames
{
	public class PlayerController : MonoBehaviour
	{
		public bool canMove = true;
		public bool targetView;
		public float walkingSpeed = 3f;
		public float runningSpeed = 6f;

		public float Velocity { get; private set; }
		public float MaxSpeed => runningSpeed;
		public bool IsRunning { get; private set; }

		void Update()
		{
			var input = new Vector3(Axis(KeyCode.D, KeyCode.A), 0, Axis(KeyCode.W, KeyCode.S));
			bool moving = canMove && input.sqrMagnitude > 0;
			IsRunning = moving && Input.GetKey(KeyCode.LeftShift);
			Velocity = moving ? (IsRunning ? runningSpeed : walkingSpeed) : 0;
			transform.position += input.normalized * Velocity * Time.deltaTime;
		}

		static float Axis(KeyCode positive, KeyCode negative) => (Input.GetKey(positive) ? 1 : 0) - (Input.GetKey(negative) ? 1 : 0);
	}
}
