// Stand-in for the Unity engine: the few types this project calls; no rendering.
using System;
using System.Buffers.Binary;

namespace UnityEngine
{
	public class MonoBehaviour
	{
	}

	public struct Vector2(float x, float y)
	{
		public float x = x, y = y;
	}

	public struct Rect(float x, float y, float width, float height)
	{
		public float x = x, y = y, width = width, height = height;
	}

	public class Texture2D(int width, int height)
	{
		private static readonly byte[] PngSignature = [137, 80, 78, 71, 13, 10, 26, 10];
		public int width = width, height = height;

		// Takes the size from the PNG header; pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			if (data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(PngSignature))
				return false;
			width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			return true;
		}
	}

	public class Sprite
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect, pivot = pivot };
	}
}
