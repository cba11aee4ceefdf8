// Stand-in for the CocosSharp engine: value types and enums.
using System;

namespace CocosSharp
{
	public struct CCPoint
	{
		public float X, Y;
		public static readonly CCPoint AnchorUpperLeft = new CCPoint(0, 1);

		public CCPoint(float x, float y) { X = x; Y = y; }

		public static CCPoint operator +(CCPoint a, CCPoint b) { return new CCPoint(a.X + b.X, a.Y + b.Y); }
		public static CCPoint operator -(CCPoint a, CCPoint b) { return new CCPoint(a.X - b.X, a.Y - b.Y); }
	}

	public struct CCSize
	{
		public float Width, Height;

		public CCSize(float width, float height) { Width = width; Height = height; }
	}

	public struct CCSizeI
	{
		public int Width, Height;

		public CCSizeI(int width, int height) { Width = width; Height = height; }
	}

	public struct CCRect
	{
		public CCPoint Origin;
		public CCSize Size;

		public CCRect(float x, float y, float width, float height)
		{
			Origin = new CCPoint(x, y);
			Size = new CCSize(width, height);
		}

		public float MinX { get { return Origin.X; } }
		public float MaxX { get { return Origin.X + Size.Width; } }
		public float MinY { get { return Origin.Y; } }
		public float MaxY { get { return Origin.Y + Size.Height; } }

		public bool ContainsPoint(CCPoint point)
		{
			return point.X >= MinX && point.X <= MaxX && point.Y >= MinY && point.Y <= MaxY;
		}
	}

	public struct CCColor3B
	{
		readonly byte r, g, b;
		public static readonly CCColor3B White = new CCColor3B(255, 255, 255);
		public static readonly CCColor3B Black = new CCColor3B(0, 0, 0);
		public static readonly CCColor3B Blue = new CCColor3B(0, 0, 255);
		public static readonly CCColor3B Red = new CCColor3B(255, 0, 0);
		public static readonly CCColor3B Gray = new CCColor3B(166, 166, 166);

		public CCColor3B(byte r, byte g, byte b) { this.r = r; this.g = g; this.b = b; }

		public static bool operator ==(CCColor3B a, CCColor3B b) { return a.r == b.r && a.g == b.g && a.b == b.b; }
		public static bool operator !=(CCColor3B a, CCColor3B b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is CCColor3B && (CCColor3B)obj == this; }
		public override int GetHashCode() { return (r << 16) | (g << 8) | b; }
	}

	public struct CCColor4B
	{
		internal readonly byte R, G, B, A;

		public CCColor4B(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
		public CCColor4B(float r, float g, float b, float a) : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a)) { }

		internal static byte ToByte(float v) { return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255); }
	}

	public struct CCColor4F
	{
		readonly float r, g, b, a;

		public CCColor4F(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator CCColor4B(CCColor4F c) { return new CCColor4B(c.r, c.g, c.b, c.a); }
	}

	public struct CCBlendFunc
	{
		/// <summary>
		/// NonPremultiplied is an empty default value here, unlike CocosSharp, where it blends by
		/// source alpha and one minus source alpha.
		/// </summary>
		public static readonly CCBlendFunc NonPremultiplied = new CCBlendFunc();
	}

	public enum CCTextAlignment { Left, Center, Right }

	public enum CCLabelLineBreak { Word }

	public enum CCLabelFormat { SpriteFont, SystemFont }

	public enum CCSurfaceFormat { Color, Bgra32 }
}
