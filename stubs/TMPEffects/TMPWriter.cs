// Stand-in for TMPEffects: TMPWriter is a component that can be turned on and off; it writes nothing.
using UnityEngine;

namespace TMPEffects.Components
{
	public class TMPWriter : MonoBehaviour { }
}
