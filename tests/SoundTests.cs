/*
 * Tests SoundManager through PlayTest. The tests boot to the menu, change scenes with GoTo on
 * levels whose AmbiencePlayer sets the music and its loops, and run engine time so fades can
 * finish before volumes are read. Music plays on a pair of sources, and the new clip starts on the
 * partner source while the old one fades to zero. The looper, sweetener and ambient sound fade
 * with a scene change. One-shots come from PlayClipAtPoint, and the chosen levels are kept in
 * PlayerPrefs across a reset.
 */
using UnityEngine;
using Xunit;

/// <summary>Each scene's ambience through SoundManager, one-shot sounds, and the saved volumes.</summary>
public class SoundTests : PlayTest
{
	/// <summary>A level whose ambience has music, a looper at half level, a sweetener and an ambient sound.</summary>
	static void Harbour()
	{
		AmbiencePlayer ambience = Level(Scene.NY_port, Clip("harbour")).GetComponentInChildren<AmbiencePlayer>();
		ambience.instantLooper = Clip("waves");
		// The looper plays at this share of the music level: 0.5 × 0.7 gives the 0.35 checked
		// below.
		ambience.instantLooperVolumeMod = 0.5f;
		ambience.ambientSweeteners = new[] { Clip("gull", 2) };
		ambience.ambientSounds = new[] { Clip("horn", 3) };
	}

	static AudioSource[] Sources()
	{
		return SoundManager.Instance.GetComponentsInChildren<AudioSource>();
	}

	/// <summary>The manager's sources other than the current one of a pair (A and B lie side by side).</summary>
	static AudioSource Other(AudioSource current)
	{
		AudioSource[] sources = Sources();
		int i = System.Array.IndexOf(sources, current);
		// Sources come in adjacent pairs, so an even index pairs with the next one and an odd
		// index with the one before, e.g. 2 with 3 and 3 with 2. If current is not among them,
		// IndexOf gives -1 and the index becomes -2, which throws.
		return sources[i % 2 == 0 ? i + 1 : i - 1];
	}

	[Fact]
	public void ASceneStartsItsAmbienceAndTheNextSceneCrossFadesToItsOwn()
	{
		BootToMenu();
		SoundManager sound = SoundManager.Instance;
		AudioSource menuMusic = sound.musicAudio;
		Assert.Equal("music_MainMenu", menuMusic.clip.name);
		Assert.True(menuMusic.isPlaying);
		// 0.7 is the default music level that the following tests expect.
		Assert.Equal(0.7f, menuMusic.volume, 3);

		GoTo(Scene.NY_port, Harbour);
		// Ten seconds lets the crossfade to the port's music run to its end.
		Engine.Run(10f);

		// The new music starts on the other source of the pair, which is why the menu's source can
		// be checked for silence.
		Assert.NotSame(menuMusic, sound.musicAudio);
		Assert.Equal("harbour", sound.musicAudio.clip.name);
		Assert.True(sound.musicAudio.isPlaying);
		Assert.True(sound.musicAudio.loop);
		Assert.Equal(0.7f, sound.musicAudio.volume, 3);
		// The menu's music faded to silence.
		Assert.Equal(0f, menuMusic.volume, 3);
		Assert.Equal("waves", sound.loopingAudioSource.clip.name);
		Assert.True(sound.loopingAudioSource.isPlaying);
		Assert.Equal(0.35f, sound.loopingAudioSource.volume, 3);
		Assert.Equal("gull", sound.sweetenerAudioSource.clip.name);
		Assert.Equal(0.7f, sound.sweetenerAudioSource.volume, 3);
		Assert.Equal("horn", sound.ambientSoundSource.clip.name);
		Assert.Equal(0.7f, sound.ambientSoundSource.volume, 3);
		Assert.All(Sources(), source => Assert.True(source.ignoreListenerVolume));
	}

	[Theory]
	[InlineData("harbour")]
	[InlineData(null)]
	public void TheSameMusicPlaysOnAndASceneWithoutMusicFadesItOut(string nextMusic)
	{
		BootToMenu();
		GoTo(Scene.NY_port, Harbour);
		AudioSource music = SoundManager.Instance.musicAudio;

		// With "harbour", the lounge keeps the port's music on the same source. With null, the
		// lounge has no music and the current source fades to zero.
		GoTo(Scene.sub_Lounge, () => Level(Scene.sub_Lounge).GetComponentInChildren<AmbiencePlayer>().backgroundMusic = nextMusic == null ? null : Clip(nextMusic));
		Engine.Run(2f);

		Assert.Same(music, SoundManager.Instance.musicAudio);
		Assert.Equal(nextMusic != null ? 0.7f : 0f, music.volume, 3);
		Assert.Equal(0f, Other(music).volume, 3);
		Assert.True(nextMusic == null || music.isPlaying);
		// The port's looper, sweetener and ambient sound fade out with it.
		Assert.Equal(0f, SoundManager.Instance.loopingAudioSource.volume, 3);
		Assert.Equal(0f, SoundManager.Instance.sweetenerAudioSource.volume, 3);
		Assert.Equal(0f, SoundManager.Instance.ambientSoundSource.volume, 3);
	}

	[Fact]
	public void TheMusicLevelSetHoldsInTheNextSceneWithTheSameMusic()
	{
		BootToMenu();
		GoTo(Scene.NY_port, Harbour);
		// The level is set after the port's music started, and it must carry over unchanged into a
		// scene with the same clip.
		SoundManager.Instance.setMusicVolume(0.2f);

		GoTo(Scene.sub_Lounge, () => Level(Scene.sub_Lounge, Clip("harbour")));
		Engine.Run(2f);

		Assert.Equal(0.2f, SoundManager.Instance.musicAudio.volume, 3);
	}

	[Fact]
	public void MusicFadedOutByASceneWithoutMusicComesBackInTheNextSceneWithIt()
	{
		BootToMenu();
		GoTo(Scene.NY_port, Harbour);
		GoTo(Scene.sub_Lounge, () => Level(Scene.sub_Lounge).GetComponentInChildren<AmbiencePlayer>().backgroundMusic = null);
		Engine.Run(2f);

		GoTo(Scene.NY_port, Harbour);
		Engine.Run(2f);

		Assert.True(SoundManager.Instance.musicAudio.isPlaying);
		Assert.Equal(0.7f, SoundManager.Instance.musicAudio.volume, 3);
	}

	[Fact]
	public void AStoryVideoPlayedDuringAFadeLeavesTheNextSceneWithTheSameMusicPlayingAtItsLevel()
	{
		BootToMenu();
		Engine.RegisterScene("NY_port", Harbour);
		SceneManager.Instance.OnLoadScene(Scene.NY_port, false, true);
		Assert.True(Engine.RunUntil(() => SoundManager.Instance.musicAudio.clip.name == "harbour", 30f));

		// The story video starts while the scene change is still fading. The check is that the
		// music comes through at its own level anyway.
		Bootloader.Instance.StartCoroutine(Bootloader.Instance.playPrecachedVideo());
		Settle(Scene.NY_port);
		GoTo(Scene.sub_Lounge, () => Level(Scene.sub_Lounge, Clip("harbour")));
		Engine.Run(2f);

		Assert.True(SoundManager.Instance.musicAudio.isPlaying);
		Assert.Equal(0.7f, SoundManager.Instance.musicAudio.volume, 3);
	}

	[Fact]
	public void AStoryVideoLetsOneShotsAndTheEffectsPreviewRunToTheirEnd()
	{
		BootToMenu();
		SoundManager sound = SoundManager.Instance;
		sound.effectChangeSound = Clip("tick", 1);
		sound.setEffectsVolume(0.4f);
		AudioSource effect = sound.PlayClipAtPoint(Clip("crate", 1), Vector3.zero);

		Bootloader.Instance.StartCoroutine(Bootloader.Instance.playPrecachedVideo());
		// Waits until time scale is back to 1, then gives the sounds two more seconds.
		Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 15f));
		Engine.Run(2f);
		sound.setEffectsVolume(0.5f);

		// Unity's overloaded equality reports a destroyed source as null, so this shows the
		// one-shot finished and was removed.
		Assert.True(effect == null);
		// One preview tick per setEffectsVolume call: one before the video and one after it.
		Assert.Equal(new[] { "tick", "tick" }, AudioSource.PlayedAtPoint);
	}

	[Fact]
	public void MusicMutedDuringAFadeStillFadesTheOldMusicOut()
	{
		BootToMenu();
		AudioSource menuMusic = SoundManager.Instance.musicAudio;
		Engine.RegisterScene("NY_port", Harbour);
		SceneManager.Instance.OnLoadScene(Scene.NY_port, false, true);
		Assert.True(Engine.RunUntil(() => SoundManager.Instance.musicAudio.clip.name == "harbour", 30f));

		// Muting while the crossfade is running must still end with the menu music silent and its
		// clip cleared.
		SoundManager.Instance.setMusicVolume(0f);
		Engine.Run(10f);

		Assert.Equal(0f, menuMusic.volume, 3);
		Assert.Null(menuMusic.clip);
	}

	[Fact]
	public void WithTheAmbienceClearedTheMusicLevelIsSavedAndMusicPlayedInTurnCrossFades()
	{
		BootToMenu();
		SoundManager sound = SoundManager.Instance;
		// With no ambient set, playMusic crossfades on its own, and setMusicVolume is stored under
		// "musicVolume".
		sound.SetAmbientSoundSet(null);
		sound.setMusicVolume(0.4f);
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("musicVolume"), 3);

		sound.playMusic(Clip("locker"));
		AudioSource locker = sound.musicAudio;
		sound.playMusic(Clip("fish"));
		Engine.Run(2f);

		Assert.Equal(0f, locker.volume, 3);
		Assert.Equal("fish", sound.musicAudio.clip.name);
		Assert.Equal(0.4f, sound.musicAudio.volume, 3);
	}

	[Fact]
	public void OneShotsPlayAtTheirVolumeAndFadeOutOnTheNextSceneChange()
	{
		BootToMenu();
		GoTo(Scene.NY_port, Harbour);
		SoundManager sound = SoundManager.Instance;
		sound.setEffectsVolume(0.4f);

		AudioSource effect = sound.PlayClipAtPoint(Clip("crate"), Vector3.zero);
		// A one-shot of type MUSIC takes the music level (0.7) rather than the effects level.
		AudioSource sting = sound.PlayClipAtPoint(Clip("sting"), Vector3.zero, SoundManager.AudioType.MUSIC);
		// 0.01 is below one twentieth, so the next one-shot does not play and PlayClipAtPoint
		// returns null.
		sound.setEffectsVolume(0.01f);
		AudioSource muted = sound.PlayClipAtPoint(Clip("knock"), Vector3.zero);

		Assert.Equal(0.4f, effect.volume, 3);
		Assert.True(effect.isPlaying);
		Assert.Equal(0.7f, sting.volume, 3);
		Assert.Null(muted);
		Engine.RegisterScene("sub_Lounge", () => Level(Scene.sub_Lounge));
		SceneManager.Instance.OnLoadScene(Scene.sub_Lounge, false, true);

		// Both one-shots must be destroyed within five seconds of the scene change starting.
		Assert.True(Engine.RunUntil(() => effect == null && sting == null, 5f));
		Assert.Equal(Scene.sub_Lounge, SceneManager.Instance.currentScene);
	}

	[Fact]
	public void TheVolumesAreSavedAndALevelUnderOneTwentiethIsSilence()
	{
		BootToMenu();
		SoundManager.Instance.setMusicVolume(0.3f);
		// 0.04 is under 0.05, so effects count as silent and AudioListener.volume drops to 0.
		// After the reset that level reads back as 0.
		SoundManager.Instance.setEffectsVolume(0.04f);
		Assert.Equal(0f, AudioListener.volume);

		Engine.Reset();
		BootToMenu();

		Assert.Equal(0.3f, SoundManager.Instance.getMusicVolume(), 3);
		Assert.Equal(0.3f, SoundManager.Instance.musicAudio.volume, 3);
		Assert.Equal(0f, SoundManager.Instance.GetEffectsVolume());
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void AnimationEventsPlayAClipOrANamedSoundAndStartAndStopTheirSource()
	{
		GameObject crate = new GameObject("crate");
		PlaySound sounds = crate.AddComponent<PlaySound>();
		// PlaySoundOne plays audioClips[0], "lid". PlaySoundTwo finds no clip at index 1 and plays
		// the named sound there, "door", so "ignored" never sounds.
		sounds.audioClips.Add(Clip("lid"));
		sounds.audioClips.Add(null);
		sounds.sounds.Add("ignored");
		sounds.sounds.Add("door");
		AudioSource hum = crate.AddComponent<AudioSource>();
		hum.clip = Clip("hum");
		// AudioEvent starts and stops the AudioSource on the same object, here the "hum" clip.
		crate.AddComponent<AudioEvent>();

		crate.SendMessage("PlaySoundOne");
		crate.SendMessage("PlaySoundTwo");
		crate.SendMessage("AudioEventPlay");

		Assert.Equal(new[] { "lid", "door" }, AudioSource.PlayedAtPoint);
		Assert.True(hum.isPlaying);
		crate.SendMessage("AudioEventStop");
		Assert.False(hum.isPlaying);
	}
}
