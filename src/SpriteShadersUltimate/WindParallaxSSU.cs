/*
 * Passes the object's world x position at Awake to its renderer's own material instance as
 * _WindXPosition.
 */
using UnityEngine;

namespace SpriteShadersUltimate
{
	[AddComponentMenu("Sprite Shaders Ultimate/Wind/Wind Parallax")]
	public class WindParallaxSSU : MonoBehaviour
	{
		private float originalXPosition;
		
		private void Awake ()
		{
			originalXPosition = transform.position.x;
		}
		
		private void Start ()
		{
			this.GetComponent<Renderer>().material.SetFloat("_WindXPosition", originalXPosition);
		}
	}
}
