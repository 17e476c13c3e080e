/*
 * Plays the game's four audio channels: sound effects (SE), looping background music (BGM) and
 * background sound (BGS), and music effects (ME). Each is an XNA SoundEffectInstance created from
 * an asset loaded through the ContentManager passed to init. init must run before play_SE,
 * play_BGM, play_BGS or play_ME, because it creates the caches of loaded assets and the lists of
 * names that failed to load. update has to be called repeatedly: it steps the fades started by
 * bgm_fade, bgs_fade and fade_ME by a fixed 16 per call, finishes stops requested by stop_BGM and
 * stop_BGS, and restores a BGM that an ME muted. Requested volumes are percentages scaled by the
 * global music or sound level.
 */
using System;
using GenericsPlus;
using RGSS_XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using RPG;

namespace RGSS_XNA
{
    public static class Sound
    {
        #region Variables

        //Fading
        public static bool BGSfading = false;
        /// <summary>
        /// Set by bgm_fade. Cleared by update when the fade ends or BGM is null, and by play_BGM,
        /// which cancels a running fade.
        /// </summary>
        public static bool BGMfading = false;
        public static bool MEfading = false;

        //Sound effect instances
        public static RGSS_XNA.RPG.System data_system;
        /// <summary>
        /// Set by init; every cached asset below is loaded through it.
        /// </summary>
        private static Microsoft.Xna.Framework.Content.ContentManager Content;
        /// <summary>
        /// Holds only the most recently started effect, so stop_SE and the soundVolume rescale
        /// reach that one instance alone.
        /// </summary>
        private static Microsoft.Xna.Framework.Audio.SoundEffectInstance SE;
        private static Microsoft.Xna.Framework.Audio.SoundEffectInstance ME;
        private static Microsoft.Xna.Framework.Audio.SoundEffectInstance BGM;
        private static Microsoft.Xna.Framework.Audio.SoundEffectInstance BGS;

        //Fade volumes
        private static float BGSvolume = 0F;
        /// <summary>
        /// Start levels for the fades, which update interpolates down to zero. BGMvolume is
        /// recorded only when a new track starts, while BGSvolume and MEvolume are recorded on
        /// every play call.
        /// </summary>
        private static float BGMvolume = 0F;
        private static float MEvolume = 0F;

        //State of fading
        private static float BGStime = 0F;
        /// <summary>
        /// Elapsed fade time, reset to 0 by the fade methods and raised by 16 on each update call.
        /// </summary>
        private static float BGMtime = 0F;
        private static float MEtime = 0F;

        //Fade offs
        private static float BGSfadeoff = 0F;
        /// <summary>
        /// Fade length in the same units; a fade ends on the first update where the elapsed time
        /// reaches it.
        /// </summary>
        private static float BGMfadeoff = 0F;
        private static float MEfadeoff = 0F;

        //If it's stopping BGM
        private static bool meStoppingBGM = false;

        //Sound effect instance stopper
        private static Microsoft.Xna.Framework.Audio.SoundEffectInstance BGMtoSTOP = null;
        private static Microsoft.Xna.Framework.Audio.SoundEffectInstance BGStoSTOP = null;

        //Containers
        private static SDictionary<string, SoundEffect> SElist;
        /// <summary>
        /// Loaded assets keyed by name. Each asset is loaded once, and a fresh instance is created
        /// from it at every start.
        /// </summary>
        private static SDictionary<string, SoundEffect> MElist;
        private static SDictionary<string, SoundEffect> BGMlist;
        private static SDictionary<string, SoundEffect> BGSlist;

        //Sounds that couldn't be loaded yet
        private static RList<string> NASElist;
        /// <summary>
        /// Names whose load threw ContentLoadException. The play methods return at once for these,
        /// so a missing asset is not retried.
        /// </summary>
        private static RList<string> NAMElist;
        private static RList<string> NABGMlist;
        private static RList<string> NABGSlist;

        //Last playing
        public static global::RPG.BGS LastBGS;
        /// <summary>
        /// Recorded by play_BGM for bgm_replay and set to null when a BGM fails to load. Within
        /// this class, LastBGS is only ever set to null, by ClearLastBGS.
        /// </summary>
        public static global::RPG.BGM LastBGM;

        //Playing sound names
        private static string BGM_name;
        private static string ME_name;
        private static string BGS_name;
        private static string SE_name;

        //Managers
        private static float _musicVolume = 1.0F;
        /// <summary>
        /// Global levels between 0.01 and 1. They are kept above zero so the rescaling in the
        /// setters below never divides by zero.
        /// </summary>
        private static float _soundVolume = 1.0F;

        #endregion

        #region Sounds

        /// <summary>
        /// Requires data_system to be assigned first. The wrappers below give each game event a
        /// fixed slot, 0 through 23.
        /// </summary>
        public static void play_system_sound(int n)
        {
            data_system.sounds[n].play();
        }

        public static void play_cursor() { play_system_sound(0); }
        public static void play_ok() { play_system_sound(1); }
        public static void play_cancel() { play_system_sound(2); }
        public static void play_buzzer() { play_system_sound(3); }
        public static void play_equip() { play_system_sound(4); }
        public static void play_save() { play_system_sound(5); }
        public static void play_load() { play_system_sound(6); }
        public static void play_battle_start() { play_system_sound(7); }
        public static void play_escape() { play_system_sound(8); }
        public static void play_enemy_attack() { play_system_sound(9); }
        public static void play_enemy_damage() { play_system_sound(10); }
        public static void play_enemy_collapse() { play_system_sound(11); }
        public static void play_boss_collapse1() { play_system_sound(12); }
        public static void play_boss_collapse2() { play_system_sound(13); }
        public static void play_actor_damage() { play_system_sound(14); }
        public static void play_actor_collapse() { play_system_sound(15); }
        public static void play_recovery() { play_system_sound(16); }
        public static void play_miss() { play_system_sound(17); }
        public static void play_evasion() { play_system_sound(18); }
        public static void play_magic_evasion() { play_system_sound(19); }
        public static void play_reflection() { play_system_sound(20); }
        public static void play_shop() { play_system_sound(21); }
        public static void play_use_item() { play_system_sound(22); }
        public static void play_use_skill() { play_system_sound(23); }

        #endregion


        /// <summary>
        /// Calling it again replaces every cache, so loaded assets and recorded load failures are
        /// all forgotten.
        /// </summary>
        public static void init(Microsoft.Xna.Framework.Content.ContentManager ContentManager)
        {
            //Initializes Sound Class
            Content = ContentManager;
            SElist = new SDictionary<string, SoundEffect>();
            BGMlist = new SDictionary<string, SoundEffect>();
            BGSlist = new SDictionary<string, SoundEffect>();
            MElist = new SDictionary<string, SoundEffect>();
            NASElist = new RList<string>();
            NABGMlist = new RList<string>();
            NABGSlist = new RList<string>();
            NAMElist = new RList<string>();
        }

        public static void update()
        {
            //Update sound things
            if (BGSfading == true)
            {
                if (BGS != null)
                {
                    // Example: bgs_fade(1000) ends on the 63rd call, since 16 × 62 = 992 is still
                    // below 1000 and 16 × 63 = 1008 is not. A length of 0 or less ends on the
                    // first call.
                    BGStime += 16F;
                    if (BGSfadeoff <= BGStime)
                    {
                        // The instance is dropped after stopping, so later play and fade calls see
                        // an empty channel.
                        BGS.Stop();
                        BGSfading = false;
                        BGS = null;
                    }
                    else
                    {
                        // This branch runs only while elapsed time is below the length, so the
                        // fraction stays under 1.
                        BGS.Volume = MathHelper.Lerp(BGSvolume, 0, BGStime* 1F / BGSfadeoff);
                    }
                }
                else
                    BGSfading = false;

            }
            if (BGMfading == true)
            {
                if (BGM != null)
                {
                    
                    BGMtime += 16F;
                    if (BGMfadeoff <= BGMtime)
                    {
                        BGM.Stop();
                        BGMfading = false;
                        BGM = null;
                    }
                    else
                    {
                        // Linear fade to zero. With a start level of 0.8, a length of 1000 and 400
                        // elapsed, the volume is 0.8 + (0 − 0.8) × 0.4 = 0.48.
                        BGM.Volume = MathHelper.Lerp(BGMvolume, 0, Math.Min(BGMtime  * 1F / BGMfadeoff, 1F));
                    }
                }
                else
                    BGMfading = false;
                    
            }
            if (MEfading == true)
            {
                if (ME != null)
                {
                    MEtime += 16F;
                    if (MEfadeoff <= MEtime)
                    {
                        ME.Stop();
                        MEfading = false;
                        ME = null;
                    }
                    else
                    {
                        ME.Volume = MathHelper.Lerp(MEvolume, 0, MEtime * 1F / MEfadeoff);
                    }
                }
                else
                    MEfading = false;
            }
            // A stop requested by stop_BGM is reissued on each update while the instance still
            // reports Playing. Once it does not, the reference is released.
            if (BGMtoSTOP != null)
            {
                if (BGMtoSTOP.State == SoundState.Playing)
                    BGMtoSTOP.Stop();
                else
                    BGMtoSTOP = null;
            }
            if (BGStoSTOP != null)
            {
                if (BGStoSTOP.State == SoundState.Playing)
                    BGStoSTOP.Stop();
                else
                    BGStoSTOP = null;
            }
                
            

            // This check runs on each update until the ME has stopped or faded out. The BGM is
            // then raised back to the global music level and the flag is cleared.
            if (meStoppingBGM == true)
            {
                if (ME == null || ME.State == SoundState.Stopped)
                {
                    if (BGM != null)
                    {
                        BGM.Volume = musicVolume;
                    }
                    meStoppingBGM = false;
                }
            }
        }

        public static void play_SE(string name, int volume, int pitch)
        {
            // Names that failed to load before are skipped without playing anything.
            if (NASElist.Contains(name))
                return;
            if (SElist.ContainsKey(name) == false)
            {
                try
                {
                    // The asset is loaded on its first request. If loading throws, the name is
                    // recorded and nothing plays.
                    SElist.Add(name, Content.Load<SoundEffect>(name));
                }
                catch (ContentLoadException)
                {
                    NASElist.Add(name);
                    return;
                }
            }
            // A new instance on each call lets effects overlap. Earlier ones keep playing but are
            // no longer referenced here.
            SE = SElist[name].CreateInstance();
            // Pitch 100 maps to 0, meaning unchanged, and 50 and 150 map to -0.5 and 0.5. For
            // volume, 80 with a sound level of 0.5 gives 0.4.
            SE.Pitch = ((float)pitch - 100F) / 100F;
            SE.Volume = ((float)volume / 100F) * soundVolume;
            SE.Play();
            SE_name = name;
        }

        public static void play_BGM(string name, int volume, int pitch)
        {
            // If the same name is already playing, the instance is kept and only gets the new
            // pitch and volume. A paused track counts as not playing, so requesting it again
            // starts it over on a new instance.
            bool startNew = !((BGM_name == name) && (BGM_is_playing));
            if (startNew)
            {
                // Only an instance in the Playing state is stopped and disposed before it is
                // replaced.
                if (BGM != null && BGM.State == SoundState.Playing)
                {
                    BGM.Stop(true);
                    BGM.Dispose();
                    BGM = null;
                }
                if (BGMlist.ContainsKey(name))
                {
                    BGM = BGMlist[name].CreateInstance();
                }
                else
                {
                    if (NABGMlist.Contains(name))
                        return;
                    try
                    {
                        BGMlist.Add(name, Content.Load<SoundEffect>(name));
                        BGM = BGMlist[name].CreateInstance();
                    }
                    catch (ContentLoadException)
                    {
                        // A failed load leaves no BGM and clears LastBGM, so bgm_replay then does
                        // nothing.
                        NABGMlist.Add(name);
                        BGM = null;
                        LastBGM = null;
                        return;
                    }
                }
                // Starting a new track cancels any fade in progress, and the new instance loops.
                BGMfading = false;
                BGM.IsLooped = true;
            }
            else
            {
                // Requesting the track that is already playing also cancels its fade.
                BGMfading = false;
            }
            BGM.Pitch = ((float)pitch - 100F) / 100F;
            BGM.Volume = ((float)volume / 100F) * musicVolume;
            if (startNew)
            {

                    // Because the fade start level is recorded only here, a volume change on the
                    // same track leaves later bgm_fade calls starting from the track's first
                    // level.
                    BGMvolume = BGM.Volume;
                    BGM.Play();
                    // LastBGM keeps the requested percentages, not the scaled instance volume.
                    LastBGM = new global::RPG.BGM(name, volume, pitch);
                    BGM_name = name;
            }
                
        }

        public static void play_BGS(string name, int volume, int pitch)
        {
            bool startNew = !((BGS_name == name) && (BGS_is_playing));
            if (startNew)
            {
                if (BGS_is_playing)
                {
                    BGS.Stop(true);
                    BGS.Dispose();
                    BGS = null;
                }
                if (BGSlist.ContainsKey(name))
                {
                    BGS = BGSlist[name].CreateInstance();
                }
                else
                {
                    if (NABGSlist.Contains(name))
                        return;
                    try
                    {
                        BGSlist.Add(name, Content.Load<SoundEffect>(name));
                        BGS = BGSlist[name].CreateInstance();

                    }
                    catch (ContentLoadException)
                    {
                        NABGSlist.Add(name);
                        return;
                    }
                }
                // Each new BGS resets the fade length to 1000; bgs_fade overwrites it.
                BGSfadeoff = 1000F;
                BGSfading = false;
                BGS.IsLooped = true;
            }
            BGS.Pitch = ((float)pitch - 100F) / 100F;
            BGS.Volume = ((float)volume / 100F) * soundVolume;
            // Unlike play_BGM, this updates the fade start level on every call, including volume
            // changes on the sound already playing.
            BGSvolume = BGS.Volume;
            if (startNew)
            {
                BGS.Play();
                BGS_name = name;
            }
        }

        public static void play_ME(string name, int volume, int pitch)
        {
            bool startNew = !((ME_name == name) && (ME_is_playing));
            if (startNew)
            {
                if (ME != null && ME.State == SoundState.Playing)
                {
                    ME.Stop(true);
                    ME.Dispose();
                    ME = null;
                }
                if (MElist.ContainsKey(name))
                {
                    ME = MElist[name].CreateInstance();
                }
                else
                {
                    if (NAMElist.Contains(name))
                        return;
                    try
                    {
                        MElist.Add(name, Content.Load<SoundEffect>(name));
                        ME = MElist[name].CreateInstance();
                    }
                    catch (ContentLoadException)
                    {
                        NAMElist.Add(name);
                        return;
                    }
                }
            }
            ME.Pitch = ((float)pitch - 100F) / 100F;
            // ME volume follows the sound level, not the music level, and the instance is not set
            // to loop.
            ME.Volume = ((float)volume / 100F) * soundVolume;
            MEvolume = ME.Volume;
            if (startNew)
            {
                ME.Play();
                ME_name = name;
                // A playing BGM is muted rather than stopped, so update can bring it back when the
                // ME ends.
                if (BGM_is_playing)
                {
                    BGM.Volume = 0F;
                    meStoppingBGM = true;
                }
            }
        }

        /// <summary>
        /// Only the Playing state counts; paused and stopped instances read as not playing.
        /// </summary>
        private static bool BGM_is_playing { get { return (BGM != null && BGM.State == SoundState.Playing); } }
        private static bool ME_is_playing { get { return (ME != null && ME.State == SoundState.Playing); } }
        private static bool BGS_is_playing { get { return (BGS != null && BGS.State == SoundState.Playing); } }

        /// <summary>
        /// Stops at once but keeps the reference. update's meStoppingBGM check then sees a stopped
        /// ME and restores the BGM.
        /// </summary>
        public static void stop_ME()
        {
            if (ME != null)
                ME.Stop(true);
        }

        public static void stop_SE()
        {
            if (SE != null)
                SE.Stop(true);
        }

        /// <summary>
        /// Mutes the BGM and hands it to BGMtoSTOP, which update keeps stopping until it leaves
        /// Playing. BGM becomes null at once so the next play_BGM starts fresh, while LastBGM stays
        /// set for bgm_replay.
        /// </summary>
        public static void stop_BGM()
        {
            if (BGM != null)
            {
                BGM.Stop(true);
                BGM.Volume = 0F;
                BGMtoSTOP = BGM;
                BGM = null;
                
            }
        }

        /// <summary>
        /// Same hand-off as stop_BGM, but without muting first.
        /// </summary>
        public static void stop_BGS()
        {
            if (BGS != null)
            {
                BGS.Stop(true);
                BGStoSTOP = BGS;
                BGS = null;
            }
        }

        //Maintain support
        public static void stop_BGM(string p) { stop_BGM(); }
        /// <summary>
        /// Both string overloads ignore their argument.
        /// </summary>
        public static void stop_ME(string p) { stop_ME(); }

        /// <summary>
        /// Restarts the fade at zero elapsed time. The fade runs down from BGMvolume, the level
        /// recorded when the track started, not from the current volume.
        /// </summary>
        public static void bgm_fade(int time)
        {
            BGMfadeoff = time;
            BGMtime = 0;
            BGMfading = true;
        }

        public static void bgm_pause()
        {
            if (BGM != null)
                BGM.Pause();
        }

        public static void bgm_unpause()
        {
            if (BGM != null)
                BGM.Resume();
        }

        public static void bgs_fade(int time)
        {
            BGSfadeoff = time;
            BGStime = 0;
            BGSfading = true;
        }

        public static void bgs_pause()
        {
            if (BGS != null)
                BGS.Pause();
        }

        public static void bgs_unpause()
        {
            if (BGS != null)
                BGS.Resume();
        }

        /// <summary>
        /// Works like bgm_fade for the ME, starting from MEvolume.
        /// </summary>
        public static void fade_ME(int time)
        {
            MEfadeoff = time;
            MEtime = 0;
            MEfading = true;
        }

        public static void ClearLastBGS()
        {
            LastBGS = null;
        }

        public static void ClearLastBGM()
        {
            LastBGM = null;
        }

        #region Strange managers
        
        /// <summary>
        /// Clamps the level to 0.01–1 and rescales the current BGM by the ratio of the new level to
        /// the old one. For example, a BGM at 0.4 under level 0.5 becomes 0.8 when the level is set
        /// to 1.
        /// </summary>
        private static float musicVolume
        {
            get { return _musicVolume; }
            set
            {
                float val = MathHelper.Min(MathHelper.Max(value, 0.01F), 1F);
                if (BGM != null)
                {
                    BGM.Volume = BGM.Volume * val / _musicVolume;
                }
                _musicVolume = val;
            }
        }
        /// <summary>
        /// Uses the same clamping and rescaling, applied to the BGS, the ME and the most recent SE.
        /// </summary>
        private static float soundVolume
        {
            get { return _soundVolume; }
            set
            {
                float val = MathHelper.Min(MathHelper.Max(value, 0.01F), 1F);
                if (BGS != null)
                {
                    BGS.Volume = BGS.Volume * val / _soundVolume;
                }
                if (ME != null)
                {
                    ME.Volume = ME.Volume * val / _soundVolume;
                }
                if (SE != null)
                {
                    SE.Volume = SE.Volume * val / _soundVolume;
                }
                _soundVolume = val;
            }
        }
        #endregion

        #region Managers
        
        /// <summary>
        /// Percent view of the level. Setting 50 stores 0.5, setting 0 stores the minimum 0.01, and
        /// anything over 100 stores 1. The getter truncates toward zero.
        /// </summary>
        public static int MusicVolume
        {
            get { return (int)(musicVolume* 100F); }
            set { musicVolume = value / 100F; }
        }

        public static int SoundVolume
        {
            get { return (int)(soundVolume * 100F); }
            set { soundVolume = value / 100F; }
        }
        #endregion

        #region Replays and Resumes
        
        /// <summary>
        /// Hands the recorded BGM to its own play method. Nothing happens after a failed load or
        /// after ClearLastBGM.
        /// </summary>
        public static void bgm_replay()
        {
            if (LastBGM != null) { LastBGM.play(); }
        }
        #endregion
    }
}
