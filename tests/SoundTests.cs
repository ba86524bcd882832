using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SoundTests
    {
        // AudioManager wakes with the game: its clips by name, its three sources and its pool of
        // effect sources routed to the mixer's groups; at Start the mixer follows the saved music
        // and sound settings (nothing saved: GameManager saves both on).
        [Theory]
        [InlineData(0, 0, 0f, 0f, -2f)]
        [InlineData(1, -1, 0f, -80f, -80f)]
        [InlineData(-1, 1, -80f, 0f, -2f)]
        public void AudioManagerWakesWithTheGameAndFollowsTheSavedSettings(int music, int sound, float ambientVol, float fxVol, float engineVol)
        {
            using (var s = new Sound("kick", "grent_looped"))
            {
                if (music != 0)
                {
                    PlayerPrefs.SetInt(PlayerPrefsKeys.MUSIC_ENABLED, music);
                    PlayerPrefs.SetInt(PlayerPrefsKeys.SOUND_FX_ENABLED, sound);
                    s.Run.Restart();
                }
                s.Run.Frames(1);
                AudioManager audio = s.Audio;
                Assert.Equal(new[] { "grent_looped", "kick" }, audio.audioEntries.Keys.OrderBy(k => k, StringComparer.Ordinal));
                Assert.Same(s.Group("Ambient"), audio.ambient2.outputAudioMixerGroup);
                Assert.Same(s.Group("Ambient"), audio.ambient3.outputAudioMixerGroup);
                Assert.Same(s.Group("FX"), audio.fx.outputAudioMixerGroup);
                Assert.True(audio.ambient2.loop && !audio.fx.loop && !audio.ambient2.isPlaying);
                AudioSource[] pool = s.Pool();
                Assert.Equal(10, pool.Length);
                Assert.All(pool, p => Assert.Same(s.Group("FX"), p.outputAudioMixerGroup));
                Assert.All(pool, p => Assert.False(p.gameObject.activeSelf));

                Assert.Equal(ambientVol, s.Level("ambientVol"));
                Assert.Equal(fxVol, s.Level("fxVol"));
                Assert.Equal(engineVol, s.Level("carEngineVol"));
            }
        }

        // The settings screen's music and sound buttons: each click flips the stored setting and
        // mutes or restores its mixer channel (the car engines go with the effects). The game
        // starts with the shipped mixer and logs no exception.
        [Fact]
        public void TheSettingsSwitchesMuteAndRestoreTheMusicAndTheEffects()
        {
            Sound started = null;
            string log = GameRun.ErrorLog(() => { started = new Sound(); started.Run.Frames(1); });
            Assert.DoesNotContain("Exception", log);
            using (var s = started)
            {
                SettingsMenu menu = SettingsTests.Settings(s.Run);
                s.Run.Frames(1);
                Button music = menu.scrollViewContent.GetChild(0).Find("Button").GetComponent<Button>();
                Button sound = menu.scrollViewContent.GetChild(1).Find("Button").GetComponent<Button>();

                music.onClick.Invoke();
                Assert.Equal(-1, PlayerPrefs.GetInt(PlayerPrefsKeys.MUSIC_ENABLED));
                Assert.Equal(-80f, s.Level("ambientVol"));
                Assert.Equal(0f, s.Level("fxVol"));

                sound.onClick.Invoke();
                Assert.Equal(-1, PlayerPrefs.GetInt(PlayerPrefsKeys.SOUND_FX_ENABLED));
                Assert.Equal(-80f, s.Level("fxVol"));
                Assert.Equal(-80f, s.Level("carEngineVol"));

                music.onClick.Invoke();
                sound.onClick.Invoke();
                Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.MUSIC_ENABLED));
                Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.SOUND_FX_ENABLED));
                Assert.Equal(0f, s.Level("ambientVol"));
                Assert.Equal(0f, s.Level("fxVol"));
                Assert.Equal(-2f, s.Level("carEngineVol"));
            }
        }

        // An effect with its own volume, pitch and pan (the car scroll view's swap sound): a pooled
        // source of the FX group, which the sound setting mutes, plays it and goes back to the pool
        // when the clip has played.
        [Fact]
        public void AnEffectPlaysOnAPooledSourceOfTheFXGroupUntilItsClipEnds()
        {
            using (var s = new Sound("char_swap"))
            {
                PlayerPrefs.SetInt(PlayerPrefsKeys.SOUND_FX_ENABLED, -1);
                s.Run.Frames(1);

                s.Audio.FXPlayOneShot("char_swap", 0.4f, 1.5f, -0.25f, true);

                AudioSource source = s.Pool().Single(p => p.gameObject.activeSelf);
                Assert.Equal("char_swap", source.clip.name);
                Assert.True(source.isPlaying);
                Assert.Equal(new[] { 0.4f, 1.5f, -0.25f }, new[] { source.volume, source.pitch, source.panStereo });
                Assert.Same(s.Group("FX"), source.outputAudioMixerGroup);
                Assert.Equal(-80f, s.Level("fxVol"));
                s.Run.Frames(5);
                Assert.True(source.gameObject.activeSelf);
                s.Run.Frames(2);
                Assert.False(source.gameObject.activeSelf);
            }
        }

        // A goal's crowd cheer: one of the named clips, picked at random, each of them in turn.
        [Fact]
        public void ARandomEffectPlaysOneOfTheNamedClips()
        {
            using (var s = new Sound("Crowd_Goal_01", "Crowd_Goal_02"))
            {
                s.Run.Frames(1);
                for (int i = 0; i < 30; i++)
                    s.Audio.PlayRandomFXOneShot(new[] { "Crowd_Goal_01", "Crowd_Goal_02" }, 1f, 1f, 0f);

                AudioSource[] playing = s.Pool().Where(p => p.gameObject.activeSelf).ToArray();
                Assert.Equal(30, playing.Length);
                Assert.Equal(new[] { "Crowd_Goal_01", "Crowd_Goal_02" }, playing.Select(p => p.clip.name).Distinct().OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        // The demo match behind the menus plays no game effects; the menus' own effects still play;
        // random effects are game effects.
        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 0)]
        public void InDemoModeOnlyTheMenusEffectsPlay(bool random, int played)
        {
            using (var s = new Sound("kick"))
            {
                s.Run.Frames(1);
                s.Run.Game.matchSettings.demoMode = true;

                s.Audio.FXPlayOneShot("kick", 1f);
                if (random) s.Audio.PlayRandomFXOneShot(new[] { "kick" }, 1f);
                else s.Audio.FXPlayOneShot("kick", 1f, 1f, 0f, true);

                Assert.Equal(played, s.Pool().Count(p => p.gameObject.activeSelf));
            }
        }

        // More effects at once than the pool holds, after the menu scene has loaded: the pool
        // grows from its template and plays them all.
        [Fact]
        public void ThePoolGrowsAfterASceneLoad()
        {
            using (var s = new Sound("char_swap"))
            {
                s.Run.Frames(1);
                UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
                s.Run.Frames(1);

                for (int i = 0; i < 11; i++) s.Audio.FXPlayOneShot("char_swap", 0.4f, 1f, 0f, true);

                Assert.Equal(11, s.Pool().Count(p => p.gameObject.activeSelf && p.isPlaying));
                Assert.Equal(20, s.Pool().Length);
            }
        }

        // An effect without a clip is reported by name and takes no source.
        [Fact]
        public void AnUnknownEffectIsReportedAndPlaysNothing()
        {
            using (var s = new Sound("kick"))
            {
                s.Run.Frames(1);
                string log = GameRun.ErrorLog(() =>
                {
                    s.Audio.PlayRandomFXOneShot("nope");
                    s.Audio.FXPlayOneShot("gone", 1f);
                });
                Assert.Contains("nope doesn't exist", log);
                Assert.Contains("gone doesn't exist", log);
                Assert.Equal(0, s.Pool().Count(p => p.gameObject.activeSelf));
            }
        }

        // The music: the menu music as AudioManager wakes, the basic music when football is picked,
        // the arena's music crossfaded in over a second as the match starts (the other source then
        // stops), and the next change played on the source that faded in.
        [Fact]
        public void TheMusicIsChosenAndCrossfadedToTheArenasTheme()
        {
            using (var s = new Sound("menu_loop", "basic_loop", AudioManager.SoccerMusic))
            {
                AudioManager audio = s.SceneAudioManager("menu_loop", "basic_loop");
                Assert.Equal("menu_loop", audio.ambient2.clip.name);
                Assert.True(audio.ambient2.isPlaying);

                ModeSelectionMenu modes = new GameObject("ModeSelection", typeof(RectTransform)).AddComponent<ModeSelectionMenu>();
                modes.OnClickFootball();
                UnityEngine.Object.DestroyImmediate(modes.gameObject);
                Assert.Equal("basic_loop", audio.ambient2.clip.name);
                Assert.True(audio.ambient2.isPlaying);

                audio.ChangeMusicTo(Utils.LevelTheme.Football);
                s.Run.Frames(30);
                Assert.Equal(AudioManager.SoccerMusic, audio.ambient3.clip.name);
                Assert.True(audio.ambient2.isPlaying && audio.ambient3.isPlaying);
                Assert.InRange(audio.ambient2.volume, 0.4f, 0.6f);
                Assert.InRange(audio.ambient3.volume, 0.65f, 0.85f);
                s.Run.Frames(32);
                Assert.False(audio.ambient2.isPlaying);
                Assert.Equal(1f, audio.ambient3.volume);

                audio.ChangeMusic("basic_loop");
                Assert.Equal("basic_loop", audio.ambient3.clip.name);
                Assert.True(audio.ambient3.isPlaying);
                Assert.False(audio.ambient2.isPlaying);
            }
        }

        // The arenas' themes: a sport's own track, else the default music; with no music playing
        // it starts at once.
        [Theory]
        [InlineData(Utils.LevelTheme.Golf, AudioManager.GolfMusic)]
        [InlineData(Utils.LevelTheme.Locked, "jacky_dodreams")]
        public void EachThemeHasItsMusic(Utils.LevelTheme theme, string song)
        {
            using (var s = new Sound(AudioManager.GolfMusic, "jacky_dodreams"))
            {
                s.Run.Frames(1);
                s.Audio.ChangeMusicTo(theme);
                Assert.Equal(song, s.Audio.ambient2.clip.name);
                Assert.True(s.Audio.ambient2.isPlaying);
            }
        }

        // A change asked for during a crossfade ends the fade: the new song plays at once on the
        // source that was fading out, and the one fading in stops.
        [Fact]
        public void AChangeDuringACrossfadeSwitchesAtOnce()
        {
            using (var s = new Sound("basic_loop", AudioManager.SoccerMusic, AudioManager.IcehockeyMusic))
            {
                s.Run.Frames(1);
                AudioManager audio = s.Audio;
                audio.ChangeMusic("basic_loop");
                audio.ChangeMusicTo(Utils.LevelTheme.Football);
                s.Run.Frames(10);

                audio.ChangeMusicTo(Utils.LevelTheme.Icehockey);
                s.Run.Frames(1);

                Assert.Equal(AudioManager.IcehockeyMusic, audio.ambient2.clip.name);
                Assert.True(audio.ambient2.isPlaying);
                Assert.Equal(1f, audio.ambient2.volume);
                Assert.False(audio.ambient3.isPlaying);
                s.Run.Frames(60);
                Assert.True(audio.ambient2.isPlaying);
                Assert.False(audio.ambient3.isPlaying);
            }
        }

        // A song without a clip is reported; the music playing goes on, directly or by crossfade.
        [Fact]
        public void AnUnknownSongIsReportedAndTheMusicGoesOn()
        {
            using (var s = new Sound("basic_loop"))
            {
                s.Run.Frames(1);
                AudioManager audio = s.Audio;
                audio.ChangeMusic("basic_loop");
                string log = GameRun.ErrorLog(() =>
                {
                    audio.ChangeMusic("no_song");
                    audio.ChangeMusicTo(Utils.LevelTheme.Icehockey);
                    s.Run.Frames(2);
                });
                Assert.Contains("audio resources! no_song", log);
                Assert.Contains("audio resources! " + AudioManager.IcehockeyMusic, log);
                Assert.Equal("basic_loop", audio.ambient2.clip.name);
                Assert.True(audio.ambient2.isPlaying);
                Assert.Equal(1f, audio.ambient2.volume);
                Assert.False(audio.ambient3.isPlaying);
            }
        }

        // The mixer's levels set from outside (a match's retry sets the music level): dropped
        // while the channel is muted, so the mute holds.
        [Theory]
        [InlineData(-1, "ambientVol", -80f)]
        [InlineData(1, "ambientVol", -6f)]
        [InlineData(-1, "fxVol", -80f)]
        public void ALevelIsNotChangedWhileItsChannelIsMuted(int enabled, string level, float expected)
        {
            using (var s = new Sound())
            {
                PlayerPrefs.SetInt(PlayerPrefsKeys.MUSIC_ENABLED, enabled);
                PlayerPrefs.SetInt(PlayerPrefsKeys.SOUND_FX_ENABLED, enabled);
                s.Run.Frames(1);
                s.Audio.SetEffectFloat(level, -6f);
                Assert.Equal(expected, s.Level(level));
            }
        }

        // After an ad (which mutes everything), only the channels the settings keep on come back.
        [Fact]
        public void AfterAnAdOnlyTheEnabledChannelsComeBack()
        {
            using (var s = new Sound())
            {
                PlayerPrefs.SetInt(PlayerPrefsKeys.SOUND_FX_ENABLED, -1);
                s.Run.Frames(1);
                s.Audio.MuteMusic();
                s.Audio.MuteFX();

                SingletonBase<AdsHelper>.Instance.RewardPlayer(false);

                Assert.Equal(0f, s.Level("ambientVol"));
                Assert.Equal(-80f, s.Level("fxVol"));
                Assert.Equal(-80f, s.Level("carEngineVol"));
            }
        }

        // The game started with the named clips under Resources/Audio (a tenth of a second each).
        // Dispose quits the game and removes the art.
        sealed class Sound : IDisposable
        {
            public readonly GameRun Run;
            readonly List<UnityEngine.Object> art = new List<UnityEngine.Object>();

            public Sound(params string[] clips)
            {
                foreach (string name in clips)
                {
                    var clip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
                    clip.name = name;
                    typeof(AudioClip).GetProperty("length").SetValue(clip, 0.1f);
                    Place("Audio/" + name, clip);
                }
                Run = new GameRun();
            }

            public AudioManager Audio { get { return SingletonBase<AudioManager>.Instance; } }

            public AudioMixerGroup Group(string name) { return Audio.audioMixer.FindMatchingGroups(name)[0]; }

            public float Level(string name)
            {
                float value;
                Assert.True(Audio.audioMixer.GetFloat(name, out value));
                return value;
            }

            // The pooled effect sources, AudioManager's children.
            public AudioSource[] Pool()
            {
                return Audio.transform.Cast<Transform>().Select(t => t.GetComponent<AudioSource>()).ToArray();
            }

            // The start-up scene's AudioManager with its music files, in place of the player's.
            public AudioManager SceneAudioManager(string menuMusic, string basicMusic)
            {
                UnityEngine.Object.DestroyImmediate(Audio.gameObject);
                var go = new GameObject("AudioManager");
                go.SetActive(false);
                AudioManager audio = go.AddComponent<AudioManager>();
                go.AddComponent<AudioSource>();
                go.AddComponent<AudioSource>();
                go.AddComponent<AudioSource>();
                audio.menuMusicFile = menuMusic;
                audio.basicMusicFile = basicMusic;
                go.SetActive(true);
                Run.Frames(1);
                return audio;
            }

            void Place(string path, UnityEngine.Object asset)
            {
                Resources.PlaceForTest(path, asset);
                art.Add(asset);
            }

            public void Dispose()
            {
                Run.Dispose();
                foreach (UnityEngine.Object asset in art) UnityEngine.Object.DestroyImmediate(asset);
            }
        }
    }
}
