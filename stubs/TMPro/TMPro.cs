// Stand-in for TextMesh Pro (TMPro): text components with a colour, and ForceMeshUpdate laying out
// one unit quad per character (whitespace invisible) into textInfo; UpdateGeometry takes the mesh
// back as the one the text shows.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		public string text { get; set; } = "";
		[field: NonSerialized] public TMP_TextInfo textInfo { get; private set; } = new TMP_TextInfo();
		[field: NonSerialized] public Mesh mesh { get; private set; }

		public void ForceMeshUpdate()
		{
			int n = text.Length;
			var info = new TMP_CharacterInfo[n];
			var vertices = new Vector3[n * 4];
			for (int i = 0; i < n; i++)
			{
				float left = i - n / 2f;
				vertices[4 * i] = new Vector3(left, -0.5f, 0);
				vertices[4 * i + 1] = new Vector3(left, 0.5f, 0);
				vertices[4 * i + 2] = new Vector3(left + 1, 0.5f, 0);
				vertices[4 * i + 3] = new Vector3(left + 1, -0.5f, 0);
				info[i] = new TMP_CharacterInfo { isVisible = !char.IsWhiteSpace(text[i]), vertexIndex = 4 * i };
			}
			var mesh = new Mesh { vertices = (Vector3[])vertices.Clone() };
			textInfo = new TMP_TextInfo { characterCount = n, characterInfo = info, meshInfo = new[] { new TMP_MeshInfo { mesh = mesh, vertices = vertices } } };
		}

		public void UpdateGeometry(Mesh mesh, int index) => this.mesh = mesh;
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }

	public class TMP_TextInfo
	{
		public int characterCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
	}

	public struct TMP_CharacterInfo
	{
		public bool isVisible;
		public int materialReferenceIndex;
		public int vertexIndex;
	}

	public struct TMP_MeshInfo
	{
		public Mesh mesh;
		public Vector3[] vertices;
	}
}
