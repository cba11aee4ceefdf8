// Stand-in for the CocosSharp engine: content lookup, sprites, sprite sheets, labels, draw nodes, particles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace CocosSharp
{
	public class CCContentManager
	{
		List<string> searchPaths = new List<string>();

		internal CCContentManager() { }

		public List<string> SearchPaths { set { searchPaths = value ?? new List<string>(); } }

		// The current game view's manager (sprites are made before they join a scene).
		internal static CCContentManager Shared { get { return CCGameView.Current?.ContentManager ?? new CCContentManager(); } }

		// Each search path in order, then the content root; a name without extension also finds name.png.
		internal string Find(string name)
		{
			string root = Path.Combine(AppContext.BaseDirectory, "Content");
			foreach (var dir in searchPaths.Append(""))
			{
				foreach (var file in Path.HasExtension(name) ? new[] { name } : new[] { name, name + ".png" })
				{
					string path = Path.Combine(root, dir, file);
					if (File.Exists(path)) return path;
				}
			}
			return null;
		}

		public Stream GetAssetStream(string assetName)
		{
			string path = Find(assetName);
			if (path == null) throw new FileNotFoundException("Content not found: " + assetName);
			return File.OpenRead(path);
		}
	}

	public class CCTexture2D
	{
		/// <summary>
		/// Keeps nothing from data, where CocosSharp decodes it into a texture.
		/// </summary>
		public CCTexture2D(byte[] data, CCSurfaceFormat pixelFormat, bool mipMap) { }
	}

	public class CCSpriteFrame
	{
		internal readonly CCSize PixelSize;

		internal CCSpriteFrame(string name, CCSize pixelSize)
		{
			TextureFilename = name;
			PixelSize = pixelSize;
		}

		public string TextureFilename { get; private set; }
	}

	public class CCSpriteSheet
	{
		public CCSpriteSheet(string fileName, string textureFileName) { Frames = ReadPlist(fileName); }

		/// <summary>
		/// The texture is ignored; frames come from the plist alone.
		/// </summary>
		public CCSpriteSheet(string fileName, CCTexture2D texture) { Frames = ReadPlist(fileName); }

		public List<CCSpriteFrame> Frames { get; private set; }

		// Cocos2d/TexturePacker plist: frames dict of key -> dict; size = untrimmed source size.
		static List<CCSpriteFrame> ReadPlist(string fileName)
		{
			XElement root;
			using (var stream = CCContentManager.Shared.GetAssetStream(fileName))
			using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
				root = XDocument.Load(reader).Root.Element("dict");
			var frames = new List<CCSpriteFrame>();
			var dict = Value(root, "frames");
			if (dict == null) return frames;
			foreach (var key in dict.Elements("key"))
			{
				var frame = key.ElementsAfterSelf().First();
				var size = Value(frame, "sourceSize") ?? Value(frame, "spriteSourceSize") ?? Value(frame, "frame") ?? Value(frame, "textureRect");
				var numbers = size == null ? new float[2] : Regex.Matches(size.Value, @"-?[0-9.]+").Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
				frames.Add(new CCSpriteFrame(key.Value, new CCSize(numbers[numbers.Length - 2], numbers[numbers.Length - 1])));
			}
			return frames;
		}

		static XElement Value(XElement dict, string key)
		{
			var k = dict.Elements("key").FirstOrDefault(e => e.Value == key);
			return k == null ? null : k.ElementsAfterSelf().FirstOrDefault();
		}
	}

	public class CCAnimation
	{
		internal readonly List<CCSpriteFrame> Frames;
		internal readonly float Delay;

		public CCAnimation(List<CCSpriteFrame> frames, float delay)
		{
			Frames = frames;
			Delay = delay;
		}
	}

	public class CCSprite : CCNode
	{
		readonly string name;
		static float texelRatio = 1;

		public static float DefaultTexelToContentSizeRatio { set { texelRatio = value; } }

		public CCSprite(string fileName) : base(new CCPoint(0.5f, 0.5f))
		{
			name = fileName;
			var px = PngSize(fileName);
			ContentSize = new CCSize(px.Width / texelRatio, px.Height / texelRatio);
		}

		public CCSprite(CCSpriteFrame spriteFrame) : base(new CCPoint(0.5f, 0.5f))
		{
			name = spriteFrame.TextureFilename;
			ContentSize = new CCSize(spriteFrame.PixelSize.Width / texelRatio, spriteFrame.PixelSize.Height / texelRatio);
		}

		/// <summary>
		/// Both setters ignore their value; CocosSharp uses them when rendering the sprite.
		/// </summary>
		public bool IsAntialiased { set { } }
		public CCBlendFunc BlendFunc { set { } }

		// Width and height from the PNG's IHDR chunk; a missing or unreadable image gives 0x0.
		static CCSize PngSize(string fileName)
		{
			string path = CCContentManager.Shared.Find(fileName);
			var head = new byte[24];
			if (path != null)
				using (var f = File.OpenRead(path))
					if (f.Read(head, 0, 24) == 24 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
						return new CCSize(BigEndian(head, 16), BigEndian(head, 20));
			Console.WriteLine("warning: image not found or not a PNG: " + fileName);
			return new CCSize();
		}

		static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

		internal override void DescribeSelf(StringBuilder sb) { DescribeItem(sb, "sprite " + name, LocalBox); }
	}

	public class CCLabel : CCNode
	{
		const float Advance = 22, LineHeight = 53;
		string text;
		CCSize dimensions;

		/// <summary>
		/// The font file, size and format are ignored, so the metrics are fixed per character.
		/// CocosSharp measures the font's glyphs.
		/// </summary>
		public CCLabel(string str, string fntFile, float size, CCLabelFormat labelFormat) : base(new CCPoint(0.5f, 0.5f)) { text = str ?? ""; }

		public string Text { get { return text; } set { text = value ?? ""; } }
		public bool IsAntialiased { set { } }
		public CCTextAlignment HorizontalAlignment { get; set; }
		public CCLabelLineBreak LineBreak { set { } }
		public CCSize Dimensions { set { dimensions = value; } }

		// Native-font units (size 44): longest line x advance, lines x line height. Word wrap to
		// Dimensions.Width / ScaleX, so it follows Text, Scale and Dimensions at once.
		public override CCSize ContentSize
		{
			get
			{
				if (text.Length == 0) return new CCSize();
				var lines = Lines();
				return new CCSize(lines.Max(l => l.Length) * Advance, lines.Count * LineHeight);
			}
			set { }
		}

		List<string> Lines()
		{
			int max = dimensions.Width > 0 && ScaleX != 0 ? (int)Math.Floor(dimensions.Width / Math.Abs(ScaleX) / Advance + 1e-4) : int.MaxValue;
			var lines = new List<string>();
			foreach (var paragraph in text.Replace("\r", "").Split('\n'))
			{
				string line = null;
				foreach (var word in paragraph.Split(' '))
				{
					if (line == null) line = word;
					else if (line.Length + 1 + word.Length <= max) line += " " + word;
					else { lines.Add(line); line = word; }
				}
				lines.Add(line);
			}
			return lines;
		}

		internal override void DescribeSelf(StringBuilder sb) { DescribeItem(sb, "label \"" + text.Replace("\n", "\\n") + "\"", LocalBox); }
	}

	public class CCDrawNode : CCNode
	{
		readonly List<CCRect> rects = new List<CCRect>();

		public CCDrawNode() { }

		/// <summary>
		/// Only the rectangle is kept and the fill color is dropped, where CocosSharp draws a
		/// filled rectangle.
		/// </summary>
		public void DrawRect(CCRect rect, CCColor4B fillColor) { rects.Add(rect); }

		public void Clear() { rects.Clear(); }

		internal override void DescribeSelf(StringBuilder sb) { foreach (var r in rects) DescribeItem(sb, "rect", r); }
	}

	public class CCParticleSystem : CCNode
	{
		internal CCParticleSystem() { }

		/// <summary>
		/// Ignored, where CocosSharp removes the node once the particle system has finished.
		/// </summary>
		public bool AutoRemoveOnFinish { set { } }
	}

	// Draws nothing and reads nothing: an empty node.
	public class CCParticleSystemQuad : CCParticleSystem
	{
		public CCParticleSystemQuad(string plistFile, string directoryName = null) { }
	}
}
