using System.Collections.Generic;
using Dravinix;
using Dravinix.Base.EF5;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 001: music, unit sounds and the hangar ambience, with the audio config read through Loader's AudioConfigLoader.
    public class AudioJobTests
    {
        /// <summary>
        /// Every test starts from a reset loop and the default package. Loader is initialised
        /// before LoadAudioConfigData, which reads the config through it, and both switches are
        /// turned on because earlier tests flip these static flags.
        /// </summary>
        static void Boot()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            BGMController.MusicOn = true;
            BGMController.SoundOn = true;
            UnitsAudioHelper.LoadAudioConfigData();
        }

        [Fact]
        public void BgmPlaysTheTrackOfTheModeAndKeepsTheSavedMute()
        {
            Boot();
            var bgm = new GameObject("BGM").AddComponent<BGMController>();
            // The step comes before the AudioSource is fetched, so the controller's start-up has
            // run by then.
            EngineLoop.Step();
            var source = bgm.GetComponent<AudioSource>();

            bgm.PlayInGameMusic(GameMode.GM_TEST2V2_DARE);
            Assert.Equal("audio_InGameMusic_2v2", source.clip.name);
            Assert.True(source.isPlaying && source.loop);
            // Blitz has no track of its own and gets the general in-game track.
            bgm.PlayInGameMusic(GameMode.Blitz);
            Assert.Equal("audio_InGameMusic", source.clip.name);

            // Turning music off mutes the source rather than stopping it, and a clip switched in
            // while off stays muted.
            BGMController.MusicOn = false;
            Assert.True(source.mute);
            bgm.PlayMainMenuMusic();
            Assert.Equal("audio_MainMenuMusic", source.clip.name);
            Assert.True(source.mute);
            BGMController.MusicOn = true;
        }

        [Fact]
        public void UnitSoundsPlayFromTheConfigInAPoolOfThreePerClip()
        {
            Boot();
            new GameObject("Audio").AddComponent<AudioManager>();
            var ids = new List<int>();
            // Four plays of one clip share three sources. The fourth takes over the source of the
            // second play, so ids[1] is missing from the list.
            for (int i = 0; i < 4; i++) ids.Add(UnitsAudioHelper.PlayClip("Missile_exp", new Vector3(i, 0, 0)));
            var playing = UnitsAudioHelper.GetAudioSourceList(ids);
            Assert.Equal(3, playing.Count);  // the fourth play took over one of the three sources
            Assert.All(playing, s => Assert.Equal("audio_Missile_exp", s.audioSource.clip.name));
            Assert.DoesNotContain(playing, s => s.PlayID == ids[1]);

            // A stopped play keeps its id on its source but reports inactive.
            UnitsAudioHelper.StopClip(ids[3]);
            Assert.Contains(UnitsAudioHelper.GetAudioSourceList(ids), s => s.PlayID == ids[3] && !s.IsActive);
            BGMController.SoundOn = false;
            // -1 means nothing was played; with sound off, PlayClip never starts a clip.
            Assert.Equal(-1, UnitsAudioHelper.PlayClip("Missile_exp", Vector3.zero));
            BGMController.SoundOn = true;
        }

        [Fact]
        public void ConfigEntriesGiveClipVolumeAndTypedUnitSounds()
        {
            Boot();
            var saved = UnitsAudioHelper.AudioConfigLoader;
            // An entry is "clip,volume", and without a volume it reads as 1. "none" silences that
            // typed sound, and a typed sound is keyed as code_type, e.g. B08 with fire gives
            // "B08_fire".
            UnitsAudioHelper.AudioConfigLoader = () => "{\"B08_fire\":\"Cannon_fire,0.5\",\"B08_die\":\"none\",\"Missile_exp\":\"Missile_exp\"}";
            // The finally restores the real loader and reloads, so later tests do not see this
            // three-entry config.
            try
            {
                UnitsAudioHelper.LoadAudioConfigData();
                Assert.Equal("Cannon_fire", UnitsAudioHelper.GetAudioName("B08", SoundType.fire));
                Assert.Equal(0.5f, UnitsAudioHelper.GetAudioVolume("B08", SoundType.fire));
                Assert.Equal(1f, UnitsAudioHelper.GetAudioVolume("Missile_exp"));
                Assert.Null(UnitsAudioHelper.GetAudioName("MainMenuMusic"));  // a reload drops what the new config lacks
                new GameObject("Audio").AddComponent<AudioManager>();
                Assert.Equal(-1, UnitsAudioHelper.PlayClip("B08", Vector3.zero, SoundType.die));
                Assert.True(UnitsAudioHelper.PlayClip("B08", Vector3.zero, SoundType.fire) > 0);
            }
            finally { UnitsAudioHelper.AudioConfigLoader = saved; UnitsAudioHelper.LoadAudioConfigData(); }
        }

        [Fact]
        public void GarageAmbienceFadesInMutesWithSoundAndCallsBirds()
        {
            Boot();
            var garage = new GameObject("Garage").AddComponent<GarageEnvSound>();
            var env = garage.GetComponent<AudioSource>();
            Assert.Equal("audio_GarageEnv", env.clip.name);
            Assert.True(env.isPlaying && env.loop);
            // The ambience starts silent and reaches the volume scale within one second of loop
            // time.
            Assert.Equal(0f, env.volume);

            UnitsAudioHelper.SetGarageEnvVolumeScale(1f);
            EngineLoop.Run(1f);
            Assert.Equal(1f, env.volume);

            // Birds are called only while this hook answers true. 16 seconds of loop add one
            // second source with a bird clip, and the hook is cleared afterwards.
            BGMController.CanPlayBirdSound = () => true;
            try { EngineLoop.Run(16f); }
            finally { BGMController.CanPlayBirdSound = null; }
            var sources = garage.GetComponents<AudioSource>();
            Assert.Equal(2, sources.Length);
            Assert.StartsWith("audio_BirdSound", sources[1].clip.name);

            // SoundOn mutes every source on the garage object, the bird source included.
            BGMController.SoundOn = false;
            Assert.All(garage.GetComponents<AudioSource>(), s => Assert.True(s.mute));
            BGMController.SoundOn = true;
        }
    }
}
