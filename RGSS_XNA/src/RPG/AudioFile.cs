/*
 * Describes a sound file by name, volume and pitch, read and written in that order. Subclasses for
 * music effects, background music and background sounds build an asset path under Audio/ and pass
 * playback, stopping and fading to Sound.
 */
using System.IO;
using RGSS_XNA;
using GenericsPlus;

namespace RPG {
	public class AudioFile : IBinarizable {
		public string name;
		public int volume;
		public int pitch;

		public AudioFile(BinaryReader br) {  binary_read(br); }
        public void binary_read(BinaryReader br) {
			name = br.ReadString();
			volume = br.ReadInt32();
			pitch = br.ReadInt32();
        }
        public void binary_write(BinaryWriter bw) {
			bw.Write(name);
			bw.Write(volume);
			bw.Write(pitch);
        }

        /// <summary>
        /// Defaults to no name, volume 100 and pitch 100.
        /// </summary>
        public AudioFile() { initialize("", 100, 100); }
		public AudioFile(string name, int volume) { initialize(name, volume, 100); }
		public void initialize(string name, int volume, int pitch) {
			this.name = name;
			this.volume = volume;
			this.pitch = pitch;
		}
		public virtual void play() { }

		/// <summary>
		/// Writes the same layout with an empty name and zeros. Read back, it gives a file whose
		/// play does nothing for BGM and BGS and stops the ME.
		/// </summary>
		public static void WriteEmpty(BinaryWriter bw) {
			bw.Write("");
			bw.Write(0);
			bw.Write(0);
		}
	}
	

	public class ME : AudioFile
    {
        public ME() { }
        public ME(BinaryReader br) : base(br) { }

		public override void play() {
			// An empty name stops the current music effect instead of playing one.
			if (name == "") { Sound.stop_ME(); }
			else { Sound.play_ME("Audio/ME/" + name, volume, pitch); }
        }

        public static void stop() { Sound.stop_ME(); }
        public static void fade(int time) { Sound.fade_ME(time); }
    }

	public class BGM : AudioFile {
		public static BGM last;

		public BGM() { }
		public BGM(BinaryReader br) : base(br) { }
		/// <summary>
		/// Strips the folder prefix, so "Audio/BGM/Title" is stored as "Title" and play does not
		/// add the prefix twice.
		/// </summary>
		public BGM(string name, int volume, int pitch) { this.name = name.Replace("Audio/BGM/", ""); this.volume = volume; this.pitch = pitch; }

		public override void play() {
			// An empty name does nothing here, leaving any current music playing.
			if (name != "") {
				Sound.play_BGM("Audio/BGM/" + name, volume, pitch);
			}
		}

		public static void stop() { Sound.stop_BGM(); }
		public static void fade(int time) { Sound.bgm_fade(time); }

		public static void pause() { Sound.bgm_pause(); }
		public static void unpause() { Sound.bgm_unpause(); }

        public void replay() { Sound.bgm_replay(); }
    }

	public class BGS : AudioFile {
		public static BGS last;

		public BGS() { }
		public BGS(BinaryReader br) : base(br) { }

		public override void play() {
			// As with BGM, an empty name leaves the current background sound as it is.
			if (name != "") {
				Sound.play_BGS("Audio/BGS/" + name, volume, pitch);
			}
		}

		public static void stop() { Sound.stop_BGS(); }
		public static void fade(int time) { Sound.bgs_fade(time); }


		public static void Pause() { Sound.bgs_pause(); }
		public static void Unpause() { Sound.bgs_unpause(); }
    }
}
