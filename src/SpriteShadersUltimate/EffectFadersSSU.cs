/*
 * Serializable records that describe a shader property fade, each holding a material property
 * name, a normalized time window and start and end values of float, Vector4 or Color type.
 */
using System;
using UnityEngine;

namespace SpriteShadersUltimate
{
	[Serializable]
	public class BaseFaderSSU
	{
		[Header("Property Name:")]
		public string propertyName;
		/// <summary>
		/// Both times are limited to 0..1 in the Inspector by Range, and each constructor below
		/// resets them to the full 0 to 1 window.
		/// </summary>
		[Header("Time:")]
		[Range(0f, 1f)]
		public float fromTime = 0f;
		[Range(0f, 1f)]
		public float toTime = 1f;
	}
	
	[Serializable]
	public class FloatFaderSSU : BaseFaderSSU
	{
		[Header("Range:")]
		public float fromValue;
		public float toValue;
		
		public FloatFaderSSU (string newName, float newFrom, float newTo)
		{
			propertyName = newName;
			fromValue = newFrom;
			toValue = newTo;
			fromTime = 0f;
			toTime = 1f;
		}
	}
	
	[Serializable]
	public class VectorFaderSSU : BaseFaderSSU
	{
		[Header("Range:")]
		public Vector4 fromValue;
		public Vector4 toValue;
		
		public VectorFaderSSU (string newName, Vector4 newFrom, Vector4 newTo)
		{
			propertyName = newName;
			fromValue = newFrom;
			toValue = newTo;
			fromTime = 0f;
			toTime = 1f;
		}
	}
	
	[Serializable]
	public class ColorFaderSSU : BaseFaderSSU
	{
		[Header("Range:")]
		[ColorUsage(true, true)] public Color fromValue;
		[ColorUsage(true, true)] public Color toValue;
		
		public ColorFaderSSU (string newName, Color newFrom, Color newTo)
		{
			propertyName = newName;
			fromValue = newFrom;
			toValue = newTo;
			fromTime = 0f;
			toTime = 1f;
		}
	}
}
