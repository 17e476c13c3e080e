// Stand-in for XNA 4.0's content pipeline runtime: reads uncompressed XNB files and XML .spritefont descriptions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
	public class ContentLoadException : Exception
	{
		public ContentLoadException(string message, Exception innerException = null) : base(message, innerException) { }
	}

	public abstract class ContentTypeReader
	{
		internal abstract object read_object(ContentReader input);
	}

	public abstract class ContentTypeReader<T> : ContentTypeReader
	{
		protected internal abstract T Read(ContentReader input, T existingInstance);
		internal override object read_object(ContentReader input) { return Read(input, default(T)); }
	}

	public sealed class ContentReader : BinaryReader
	{
		internal readonly ContentManager manager;
		internal ContentReader(Stream stream, ContentManager manager) : base(stream, Encoding.UTF8) { this.manager = manager; }
		internal new int Read7BitEncodedInt() { return base.Read7BitEncodedInt(); }
	}

	public class ContentManager
	{
		readonly Game game;
		readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

		public string RootDirectory { get; set; } = "";

		internal ContentManager(Game game) { this.game = game; }
		internal GraphicsDevice device { get { return game.GraphicsDevice; } }

		/// <summary>
		/// Loads RootDirectory/name.xnb once (a SpriteFont from name.spritefont); every failure is a ContentLoadException.
		/// </summary>
		public T Load<T>(string assetName)
		{
			string name = assetName.Replace('\\', '/');
			object asset;
			lock (loaded)
			{
				if (!loaded.TryGetValue(name.ToLowerInvariant(), out asset))
				{
					string path = Path.Combine(RootDirectory, name) + (typeof(T) == typeof(SpriteFont) ? ".spritefont" : ".xnb");
					if (!File.Exists(path)) throw new ContentLoadException("Asset not found: " + path);
					try { asset = typeof(T) == typeof(SpriteFont) ? new SpriteFont(path, device) : read_xnb(path); }
					catch (Exception e) { throw new ContentLoadException("Cannot load " + path + ": " + e.Message, e); }
					loaded[name.ToLowerInvariant()] = asset;
				}
			}
			if (!(asset is T)) throw new ContentLoadException(assetName + " is a " + asset.GetType() + ", not a " + typeof(T));
			return (T)asset;
		}

		/// <summary>
		/// XNB: "XNB", platform, version, flags (0x80 = compressed, not supported), uint32 size, the readers' type names,
		/// the shared resource count, then the primary object as reader index + 1 and that reader's data.
		/// </summary>
		object read_xnb(string path)
		{
			using (var input = new ContentReader(File.OpenRead(path), this))
			{
				if (new string(input.ReadChars(3)) != "XNB") throw new InvalidDataException("Not an XNB file");
				input.ReadByte();
				input.ReadByte();
				if ((input.ReadByte() & 0x80) != 0) throw new NotSupportedException("Compressed XNB files are not supported");
				input.ReadUInt32();
				var readers = new ContentTypeReader[input.Read7BitEncodedInt()];
				for (int i = 0; i < readers.Length; i++)
				{
					readers[i] = reader(input.ReadString());
					input.ReadInt32();
				}
				if (input.Read7BitEncodedInt() != 0) throw new NotSupportedException("Shared resources are not supported");
				int index = input.Read7BitEncodedInt();
				return index == 0 ? null : readers[index - 1].read_object(input);
			}
		}

		/// <summary>
		/// A reader by its type name, ignoring the assembly part: built in, or a public type of any loaded assembly.
		/// </summary>
		static ContentTypeReader reader(string type_name)
		{
			int depth = 0, end = type_name.Length;
			for (int i = 0; i < type_name.Length && end == type_name.Length; i++)
				if (type_name[i] == '[') depth++;
				else if (type_name[i] == ']') depth--;
				else if (type_name[i] == ',' && depth == 0) end = i;
			string name = type_name.Substring(0, end).Trim();
			if (name == "Microsoft.Xna.Framework.Content.Texture2DReader") return new Texture2DReader();
			if (name == "Microsoft.Xna.Framework.Content.SoundEffectReader") return new SoundEffectReader();
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var type = assembly.GetType(name);
				if (type != null) return (ContentTypeReader)Activator.CreateInstance(type);
			}
			throw new InvalidDataException("Unknown content reader " + type_name);
		}
	}

	/// <summary>
	/// int32 SurfaceFormat (Color only), uint32 width, height, mip levels, then per level uint32 size and RGBA bytes.
	/// </summary>
	class Texture2DReader : ContentTypeReader<Texture2D>
	{
		protected internal override Texture2D Read(ContentReader input, Texture2D existingInstance)
		{
			if (input.ReadInt32() != (int)SurfaceFormat.Color) throw new NotSupportedException("Only SurfaceFormat.Color textures are supported");
			int width = (int)input.ReadUInt32(), height = (int)input.ReadUInt32(), levels = (int)input.ReadUInt32();
			var texture = new Texture2D(input.manager.device, width, height);
			for (int level = 0; level < levels; level++)
			{
				var bytes = input.ReadBytes((int)input.ReadUInt32());
				if (level > 0) continue;
				var pixels = texture.pixels;
				for (int i = 0; i < pixels.Length; i++)
					pixels[i] = new Color(bytes[i * 4], bytes[i * 4 + 1], bytes[i * 4 + 2], bytes[i * 4 + 3]);
			}
			return texture;
		}
	}

	/// <summary>
	/// uint32 format size, WAVEFORMATEX, uint32 data size, samples, int32 loop start, loop length, duration in ms.
	/// </summary>
	class SoundEffectReader : ContentTypeReader<SoundEffect>
	{
		protected internal override SoundEffect Read(ContentReader input, SoundEffect existingInstance)
		{
			input.ReadBytes(input.ReadInt32());
			input.ReadBytes(input.ReadInt32());
			input.ReadInt32();
			input.ReadInt32();
			return new SoundEffect(TimeSpan.FromMilliseconds(input.ReadInt32()));
		}
	}
}
