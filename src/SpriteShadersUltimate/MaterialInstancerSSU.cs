/*
 * On Awake, swaps a UI Graphic's material and every material of a Renderer for copies, storing one
 * in runtimeMaterial; if both components exist, the Renderer's first copy is the one stored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpriteShadersUltimate
{
	[AddComponentMenu("Sprite Shaders Ultimate/Utility/Material Instancer")]
	public class MaterialInstancerSSU : InstancerSSU
	{
		void Awake ()
		{
			Graphic uiObj = GetComponent<Graphic>();
			
			if(uiObj != null)
			{
				uiObj.material = Instantiate(uiObj.material);	
				runtimeMaterial = uiObj.materialForRendering;
			}
			
			Renderer meshObj = GetComponent<Renderer>();
			
			if(meshObj != null)
			{
				Material[] mats = meshObj.sharedMaterials;
				
				for(int i=0; i<(mats.Length); i++)
				{
					mats[i] = Instantiate(mats[i]);
				}
				
				meshObj.materials = meshObj.sharedMaterials = mats;
				runtimeMaterial = mats[0];
			}
		}
	}
}
