/*
 * Plays a sound effect from Audio/SE at its volume and pitch; an empty name plays nothing.
 */
using System.IO;
using RGSS_XNA;

namespace RPG {
	public class SE : AudioFile {
		public SE() { }
		public SE(BinaryReader br) : base(br) { }
		public SE(string name, int volume) : base(name, volume) { }

		public override void play() {
			if (name != "") { Sound.play_SE("Audio/SE/" + name, volume, pitch); }
		}
	}
}
