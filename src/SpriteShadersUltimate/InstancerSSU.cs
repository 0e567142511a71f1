/*
 * Base component storing one object's runtime material; one per GameObject.
 */
using UnityEngine;

namespace SpriteShadersUltimate
{
	[DisallowMultipleComponent]
	public class InstancerSSU : MonoBehaviour
	{
		[HideInInspector] 
		public Material runtimeMaterial;
	}
}
