/*
 * Owns the game's audio as a single scene component: Awake adds eight AudioSources to its own
 * GameObject as A/B pairs for music, a looping track, sweeteners and ambient sounds, and restores
 * the music and effects volumes from PlayerPrefs. SetAmbientSoundSet compares an AmbiencePlayer's
 * clips with what the current side of each pair is playing, and on a change flips that pair and
 * sets per-side target volumes. One shared CrossFadeCoRoutine then steps all eight sources toward
 * their targets, and a flag stops a second copy from starting while one runs. Separate coroutines
 * replay random sweeteners and ambient sounds at random intervals. PlayClipAtPoint spawns
 * temporary GameObjects for one-shots, records them in a dictionary and destroys them after the
 * clip ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {

	//Volume used by sound effects or UI sounds
	private float effectsVolume = 0.1f;

	//Volume used by music and ambient sounds
	private float musicVolume = 0.01f;

	/// <summary>
	/// CHANGE_TOTAL_TIME / CHANGE_STEP_TIME gives the ten steps used by both the cross-fade and
	/// FadeOutSources, with CHANGE_STEP_TIME seconds between steps.
	/// </summary>
	private float CHANGE_TOTAL_TIME = 0.5f;
	private float CHANGE_STEP_TIME  = 0.05f;

	/// <summary>
	/// Awake overwrites this with the newest instance, so Instance searches the scene only when it
	/// is called before any Awake has run; it returns null if the scene has no SoundManager.
	/// </summary>
	private static SoundManager instance;

	//Perform a one shot of this when the effects volume is changed
	public AudioClip effectChangeSound;

	/// <summary>
	/// The flag picks the current side, so after a swap this same property returns the other
	/// source; a reference taken from it before a change of ambient set can point at the side that
	/// is fading out.
	/// </summary>
	public AudioSource musicAudio {
		get {
			return (aIsCurrentMusicAudioSource) ? musicAudioA : musicAudioB;
		}
	}
	private AudioSource musicAudioA;
	private AudioSource musicAudioB;
	private bool aIsCurrentMusicAudioSource = true;
	/// <summary>
	/// Targets are read by CrossFadeCoRoutine: the current side aims at the playing level and the
	/// other side at zero, which is how an old clip fades out while the new one fades in.
	/// </summary>
	private float musicAudioATargetVolume = 1f;
	private float musicAudioBTargetVolume;

	public AudioSource loopingAudioSource {
		get {
			return (aIsCurrentLoopingAudioSource) ? loopingAudioSourceA : loopingAudioSourceB;
		}
	}
	private AudioSource loopingAudioSourceA;
	private AudioSource loopingAudioSourceB;
	private bool aIsCurrentLoopingAudioSource = true;
	private float loopingAudioSourceATargetVolume = 1f;
	private float loopingAudioSourceBTargetVolume;


	public AudioSource sweetenerAudioSource {
		get {
			return (aIsCurrentSweetenerAudioSource) ? sweetenerAudioSourceA : sweetenerAudioSourceB;
		}
	}
	private AudioSource sweetenerAudioSourceA;
	private AudioSource sweetenerAudioSourceB;
	private bool aIsCurrentSweetenerAudioSource = true;
	private float sweetenerAudioSourceATargetVolume = 1f;
	private float sweetenerAudioSourceBTargetVolume;

	public AudioSource ambientSoundSource {
		get {
			return (aIsCurrentAmbientSoundSource) ? ambientSoundSourceA : ambientSoundSourceB;
		}
	}
	private AudioSource ambientSoundSourceA;
	private AudioSource ambientSoundSourceB;
	private bool aIsCurrentAmbientSoundSource = true;
	private float ambientSoundSourceATargetVolume = 1f;
	private float ambientSoundSourceBTargetVolume;

	//if a sound effect volume change is already playing, this is true
	private bool playingEffectChange;

	//if cross-fading or volume fading is running
	private bool isCrossFadeCoRoutineRunning;

	//Sets and plays whatever is set by SetAmbientSoundSet. 
	private AmbiencePlayer currentAmbientPlayer;

	//Tracks what one-shot sounds are currently playing
	private Dictionary<int, AudioSource> sources = new Dictionary<int, AudioSource>();

	//Generic audio source used for one shots
	private AudioSource OneShotAudioPlayer;

	public static SoundManager Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
			}
			return instance;
		}
	}
	
	void Awake () {
		instance = this;

		// Init music volume
		musicVolume = PlayerPrefs.GetFloat("musicVolume", 0.7f);
		// Saved values below 0.05 snap to zero, the same floor the two setters use, so a near-zero
		// slider setting mutes fully.
		if (musicVolume < 0.05f) 
		{
			musicVolume = 0.0f;
		}

		// The A side of each pair starts at music volume and the B side silent, and the fades aim
		// for the same, so the first scene's ambience keeps the saved level.
		musicAudioATargetVolume = sweetenerAudioSourceATargetVolume = ambientSoundSourceATargetVolume = musicVolume;
		musicAudioA = this.gameObject.AddComponent<AudioSource>();
		// Music-type sources ignore AudioListener.volume, which carries the effects volume, so
		// their loudness depends only on musicVolume.
		musicAudioA.ignoreListenerVolume = true;
		musicAudioA.volume = musicVolume;

		musicAudioB = this.gameObject.AddComponent<AudioSource>();
		musicAudioB.ignoreListenerVolume = true;
		musicAudioB.volume = 0f;

		loopingAudioSourceA = this.gameObject.AddComponent<AudioSource>();
		loopingAudioSourceA.ignoreListenerVolume = true;
		loopingAudioSourceA.volume = musicVolume;

		loopingAudioSourceB = this.gameObject.AddComponent<AudioSource>();
		loopingAudioSourceB.ignoreListenerVolume = true;
		loopingAudioSourceB.volume = 0f;

		sweetenerAudioSourceA = this.gameObject.AddComponent<AudioSource>();
		sweetenerAudioSourceA.ignoreListenerVolume = true;
		sweetenerAudioSourceA.volume = musicVolume;

		sweetenerAudioSourceB = this.gameObject.AddComponent<AudioSource>();
		sweetenerAudioSourceB.ignoreListenerVolume = true;
		sweetenerAudioSourceB.volume = 0f;

		ambientSoundSourceA = this.gameObject.AddComponent<AudioSource>();
		ambientSoundSourceA.ignoreListenerVolume = true;
		ambientSoundSourceA.volume = musicVolume;

		ambientSoundSourceB = this.gameObject.AddComponent<AudioSource>();
		ambientSoundSourceB.ignoreListenerVolume = true;
		ambientSoundSourceB.volume = 0f;


		// Init effects volume
		effectsVolume = PlayerPrefs.GetFloat ("effectsVolume", 0.7f);
		if (effectsVolume < 0.05f) 
		{
			effectsVolume = 0.0f;
		}
		// The listener volume scales every source that does not ignore it, which covers the
		// one-shots.
		AudioListener.volume = effectsVolume;
		}

	/// <summary>
	/// A null set stops everything. For each of the four layers: missing content zeroes both
	/// targets so the layer fades out, a different clip triggers a swap, and a matching clip is
	/// left alone. The looper also gets a volume-only retarget when the clip matches.
	/// </summary>
	public void SetAmbientSoundSet(AmbiencePlayer newSoundSet)
	{
		currentAmbientPlayer = newSoundSet;
		
		//Background music
		if (currentAmbientPlayer == null) {
			StopAmbientSounds();
			return;
		} 
		else if (currentAmbientPlayer.backgroundMusic == null) {
			musicAudioATargetVolume = 0.0f;
			musicAudioBTargetVolume = 0.0f;

			if(!isCrossFadeCoRoutineRunning)
			{
				StartCoroutine("CrossFadeCoRoutine");
			}
		} 
		else if (musicAudio.clip == null || musicAudio.clip.name != currentAmbientPlayer.backgroundMusic.name ) {
			changeMusic();
		}

		//Looping audio for music
		if (currentAmbientPlayer.instantLooper == null) {
			loopingAudioSourceATargetVolume = 0.0f;
			loopingAudioSourceBTargetVolume = 0.0f;

			if(!isCrossFadeCoRoutineRunning)
			{
				StartCoroutine("CrossFadeCoRoutine");
			}
		} 
		else if (loopingAudioSource.clip == null || loopingAudioSource.clip.name != currentAmbientPlayer.instantLooper.name ) {
			startNewLoopingAudio();
		}
		else if(Mathf.Abs(loopingAudioSource.volume - currentAmbientPlayer.instantLooperVolumeMod) > 0.001) {
			changeLoopingAudioVolume();
		}

		//Sweeteners
		if(currentAmbientPlayer.ambientSweeteners == null || currentAmbientPlayer.ambientSweeteners.Length == 0) {
			sweetenerAudioSourceATargetVolume = 0.0f;
			sweetenerAudioSourceBTargetVolume = 0.0f;
			
			if(!isCrossFadeCoRoutineRunning)
			{
				StartCoroutine("CrossFadeCoRoutine");
			}
		}
		else if(sweetenerAudioSource.clip == null || !audioListContainsClip(sweetenerAudioSource.clip, currentAmbientPlayer.ambientSweeteners)){
			changeSweetenerNow();
		}

		//Sound FX
		if(currentAmbientPlayer.ambientSounds == null || currentAmbientPlayer.ambientSounds.Length == 0) {
			ambientSoundSourceATargetVolume = 0.0f;
			ambientSoundSourceBTargetVolume = 0.0f;
			
			if(!isCrossFadeCoRoutineRunning)
			{
				StartCoroutine("CrossFadeCoRoutine");
			}
		}
		else if(ambientSoundSource.clip == null || !audioListContainsClip(ambientSoundSource.clip, currentAmbientPlayer.ambientSounds)){
			changeAmbientSoundsNow();
		}
		
	}

	/// <summary>
	/// Matches by name. Every entry in clips must be non-null, since each entry's name is read.
	/// </summary>
	private bool audioListContainsClip(AudioClip testClip, AudioClip[] clips)
	{
		foreach(AudioClip audio in clips)
		{
			if(audio.name == testClip.name)
			{
				return true;
			}
		}
		return false;
	}
	public float GetEffectsVolume()
	{
		return effectsVolume;
	}

	//set and update effects volume
	public void setEffectsVolume (float v)
	{
		// Values below 0.05 become 0 before they are stored and saved.
		if (v < 0.05f) 
		{
			v = 0f;
		}

		effectsVolume = v;
		AudioListener.volume = effectsVolume;

		//If this isn't already playing, play it now
		if (!playingEffectChange && effectChangeSound != null) 
		{
			// The preview plays at the new volume. The countdown blocks further previews until the
			// clip's length has passed, so dragging a slider plays one preview at a time.
			AudioSource.PlayClipAtPoint (effectChangeSound, this.transform.position, effectsVolume);
			StartCoroutine (effectChangeCountdown());
		}

		// Saved at once so the next Awake restores it.
		PlayerPrefs.SetFloat("effectsVolume", effectsVolume);
	}

	//making sure multiple effect change volume sounds don't play by tracking if one is already playing
	private IEnumerator effectChangeCountdown()
	{
		playingEffectChange = true;
		yield return new WaitForSeconds (effectChangeSound.length);
		playingEffectChange = false;
	}

	//set and update music volume
	public void setMusicVolume (float v)
	{
		if (v < 0.05f) 
		{
			v = 0f;
		}
		
		musicVolume = v;
		// Only the current side of each pair is set directly.
		musicAudio.volume = v;
		sweetenerAudioSource.volume = v;
		ambientSoundSource.volume = v;
		// The current side of each pair changes, and the fades aim for it at the new level; with no
		// ambient set the looper is left unscaled.
		loopingAudioSource.volume = v * (currentAmbientPlayer != null ? currentAmbientPlayer.instantLooperVolumeMod : 1f);
		// Targets are rebuilt so that a fade already running settles at the new level instead of
		// pulling the volume back to the old one.
		musicAudioATargetVolume = aIsCurrentMusicAudioSource ? v : 0f;
		musicAudioBTargetVolume = aIsCurrentMusicAudioSource ? 0f : v;
		sweetenerAudioSourceATargetVolume = aIsCurrentSweetenerAudioSource ? v : 0f;
		sweetenerAudioSourceBTargetVolume = aIsCurrentSweetenerAudioSource ? 0f : v;
		ambientSoundSourceATargetVolume = aIsCurrentAmbientSoundSource ? v : 0f;
		ambientSoundSourceBTargetVolume = aIsCurrentAmbientSoundSource ? 0f : v;
		// The looper target copies the volume just set, modifier included; for example, v = 0.5
		// with a modifier of 0.4 gives 0.2.
		loopingAudioSourceATargetVolume = aIsCurrentLoopingAudioSource ? loopingAudioSource.volume : 0f;
		loopingAudioSourceBTargetVolume = aIsCurrentLoopingAudioSource ? 0f : loopingAudioSource.volume;

		PlayerPrefs.SetFloat("musicVolume", musicVolume);
	}

	public float getMusicVolume()
	{
		return musicVolume;
	}
	

	public void pauseMusic ()
	{
		// Pause and play act only on the current music side, so a side that is fading out is not
		// affected.
		musicAudio.Pause ();
	}

	public void resumeMusic ()
	{
		musicAudio.Play ();
	}

	//called when swapping audio clips
	private void swapAudioSource(ref bool controlBool, ref float sourceATarget, ref float sourceBTarget, float levelModifier = 1f)
	{
		// True means A is current. A aims at 0, and B aims at musicVolume × levelModifier clamped
		// to 0..1; for example, 0.7 × 2 = 1.4 becomes 1.
		if (controlBool) {
			sourceATarget = 0.0f;
			sourceBTarget = boundFloat(musicVolume * levelModifier, 0f, 1f);
		} else {
			sourceATarget = boundFloat(musicVolume * levelModifier, 0f, 1f);
			sourceBTarget = 0.0f;
		}
		
		// The flip comes after the targets, so the properties now return the side that is fading
		// in. Callers assign the new clip after this call, so that clip starts on the quieter
		// side.
		controlBool = !controlBool;

		if(!isCrossFadeCoRoutineRunning)
		{
			StartCoroutine("CrossFadeCoRoutine");
		}

	}
	
	public void playMusic (AudioClip c, bool loopMode = true)
	{
		//if a clip is set or the source was faded to silence, cross-fade over to the other music source
		if(musicAudio.clip != null || musicAudio.volume < 0.01f) {
			swapAudioSource(ref aIsCurrentMusicAudioSource, ref musicAudioATargetVolume, ref musicAudioBTargetVolume);
		}

		// After a swap, musicAudio is the other side, which starts from its leftover volume (0
		// after Awake or a finished fade) and rises.
		musicAudio.loop = loopMode;
		musicAudio.clip = c;

		musicAudio.Play ();
	}
	public void stopMusic ()
	{
		// Only the current side stops; the other side may still be fading out.
		musicAudio.Stop ();
		musicAudio.clip = null;
	}

	private void changeMusic() {
		playMusic(currentAmbientPlayer.backgroundMusic);
	}

	private void startNewLoopingAudio() {
		
		// The first looper clip has nothing to cross-fade from, so it only sets the current side's
		// target to musicVolume × modifier.
		if(loopingAudioSource.clip != null) {
			swapAudioSource(ref aIsCurrentLoopingAudioSource, ref loopingAudioSourceATargetVolume, ref loopingAudioSourceBTargetVolume, currentAmbientPlayer.instantLooperVolumeMod);
		} 
		else {
			changeLoopingAudioVolume();
		}
		
		loopingAudioSource.clip = currentAmbientPlayer.instantLooper;

		loopingAudioSource.loop = true;
		loopingAudioSource.Play();
	}

	private void changeLoopingAudioVolume()
	{
		if(aIsCurrentLoopingAudioSource) {
			loopingAudioSourceATargetVolume = boundFloat(musicVolume * currentAmbientPlayer.instantLooperVolumeMod, 0f, 1f);
		}
		else {
			loopingAudioSourceBTargetVolume = boundFloat(musicVolume * currentAmbientPlayer.instantLooperVolumeMod, 0f, 1f);
		}
		if(!isCrossFadeCoRoutineRunning)
		{
			StartCoroutine("CrossFadeCoRoutine");
		}
	}

	private void changeSweetenerNow() {
		// The coroutine was started by name, so it can be stopped by name. Restarting it also
		// redraws the random start delay.
		StopCoroutine("playAmbientSweeteners");
		
		if(sweetenerAudioSource.clip != null) {
			swapAudioSource(ref aIsCurrentSweetenerAudioSource, ref sweetenerAudioSourceATargetVolume, ref sweetenerAudioSourceBTargetVolume);
		}
		
		StartCoroutine("playAmbientSweeteners");
	}
	
	private void changeAmbientSoundsNow() {
		StopCoroutine("playAmbientSounds");
		
		if(ambientSoundSource.clip != null) {
			swapAudioSource(ref aIsCurrentAmbientSoundSource, ref ambientSoundSourceATargetVolume, ref ambientSoundSourceBTargetVolume);
		}
		
		StartCoroutine("playAmbientSounds");
	}

	public void StopAmbientSounds()
	{
		// Only the ambience's own loops stop; one-shots and the volume preview run on to their end.
		StopCoroutine("CrossFadeCoRoutine");
		StopCoroutine("playAmbientSounds");
		StopCoroutine("playAmbientSweeteners");
		isCrossFadeCoRoutineRunning = false;
		musicAudioA.Stop ();
		musicAudioB.Stop ();

		loopingAudioSourceA.Stop ();
		loopingAudioSourceB.Stop ();

		ambientSoundSourceA.Stop ();
		ambientSoundSourceB.Stop ();

		sweetenerAudioSourceA.Stop ();
		sweetenerAudioSourceB.Stop ();
		// With every clip cleared, the next SetAmbientSoundSet treats every layer as new.
		musicAudioA.clip = musicAudioB.clip = loopingAudioSourceA.clip = loopingAudioSourceB.clip = ambientSoundSourceA.clip = ambientSoundSourceB.clip = sweetenerAudioSourceA.clip = sweetenerAudioSourceB.clip = null;
	}
	
	private IEnumerator playAmbientSounds() {
		// Waits a random 0–10 s before the first clip, so ambience does not start the instant the
		// set changes.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 10f));

		while(true)
		{
			// The current player is read again on each pass, so a set that has lost its sounds
			// ends the loop.
			if(currentAmbientPlayer.ambientSounds == null || currentAmbientPlayer.ambientSounds.Length == 0) {
				yield break;
			}

			// The integer Random.Range excludes its maximum, so the index runs from 0 to Length-1.
			ambientSoundSource.clip = currentAmbientPlayer.ambientSounds[UnityEngine.Random.Range(0, currentAmbientPlayer.ambientSounds.Length)];

			// While a fade is running, the fade controls the volume; otherwise the volume is reset
			// to musicVolume.
			if(!isCrossFadeCoRoutineRunning) {
				ambientSoundSource.volume = musicVolume;
			}

			ambientSoundSource.Play();

			// The next clip starts 40–45 s after this one started, whatever this clip's length.
			yield return new WaitForSeconds(UnityEngine.Random.Range(40f, 45f));
		}
	}
	
	private IEnumerator playAmbientSweeteners() {
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 10f));
		
		while(true) {

			if(currentAmbientPlayer.ambientSweeteners == null || currentAmbientPlayer.ambientSweeteners.Length == 0) {
				yield break;
			}

			sweetenerAudioSource.clip = currentAmbientPlayer.ambientSweeteners[UnityEngine.Random.Range(0, currentAmbientPlayer.ambientSweeteners.Length)];
			
			if(!isCrossFadeCoRoutineRunning) {
				sweetenerAudioSource.volume = musicVolume;
			}
			
			sweetenerAudioSource.Play();
			
			// Sweeteners repeat every 25–40 s.
			yield return new WaitForSeconds(UnityEngine.Random.Range(25f, 40f));
		}
	}
	
	//sick of being subject to rounding errors so im using a tolerance of 0.001
	private static int compareFloats(float a, float b) {
		// Values within 0.001 count as equal; for example, 0.3 and 0.3005 return 0.
		if(Math.Abs(a - b) < 0.001) {
			return 0;
		}
		return a < b ? -1 : 1;
	}
	
	//bound a float to an range - min and max included
	private static float boundFloat(float a, float min, float max) {
		// Both bounds are inclusive, so a value exactly at min or max returns that bound.
		if(a <= min) {
			return min;
		}
		if(a >= max) {
			return max;
		}
		return a;
	}

	//Return true if more steps are required, false if the target volume is reached
	private static bool modifyVolumeByOneStep(AudioSource sourceToModify, float targetVolume, float stepSize) {
		// A volume already within 0.001 of the target is left unchanged and returns false.
		switch (compareFloats(sourceToModify.volume, targetVolume)) {
			case -1:
				//Increase Volume
				sourceToModify.volume += stepSize;
				
				// An overshoot is clamped to the target; for example, 0.65 + 0.07 = 0.72 against a
				// target of 0.7 ends at 0.7, and the method returns false.
				if(sourceToModify.volume >= targetVolume) {
					sourceToModify.volume = targetVolume;
				}
				else {
					return true;
				}
				break;
			case 1:
				//Decrease Volume
				sourceToModify.volume -= stepSize;
				
				// The tolerance lets a leftover such as 0.0004 above the target count as reached.
				if(compareFloats(sourceToModify.volume, targetVolume) <= 0) {
					sourceToModify.volume = targetVolume;

					// A source faded to near silence is stopped and its clip cleared, which is the
					// null clip that playMusic and the layer checks look for.
					if(targetVolume < 0.01f) {
						sourceToModify.Stop();
						sourceToModify.clip = null;
					}
				}
				else {
					return true;
				}
				break;
		}
		return false;
	}
	
	private IEnumerator CrossFadeCoRoutine() {
		
		// This flag is cleared when the loop ends, and by StopAmbientSounds, which stops the loop.
		isCrossFadeCoRoutineRunning = true;

		bool needsToContinue = false;
		// Each pass steps all eight sources once, so the slowest source decides when the loop
		// ends.
		do {
			needsToContinue = false;

			// Step is a fixed share of the current music volume, so every fade takes about
			// CHANGE_TOTAL_TIME whatever the level: 0.7 / (0.5 / 0.05) = 0.07 per 0.05 s step, ten
			// steps from full to silent. Muted music steps as the lowest level, 0.05, so the fade
			// still ends.
			float generalStepSize = boundFloat(musicVolume, 0.05f, 1f)/(CHANGE_TOTAL_TIME/CHANGE_STEP_TIME);

			if(modifyVolumeByOneStep(musicAudioA, musicAudioATargetVolume, generalStepSize))
			{
				needsToContinue = true;
			}

			if(modifyVolumeByOneStep(musicAudioB, musicAudioBTargetVolume, generalStepSize))
			{
				needsToContinue = true;
			}

			if(modifyVolumeByOneStep(sweetenerAudioSourceA, sweetenerAudioSourceATargetVolume, generalStepSize))
			{
				needsToContinue = true;
			}

			if(modifyVolumeByOneStep(sweetenerAudioSourceB, sweetenerAudioSourceBTargetVolume, generalStepSize))
			{
				needsToContinue = true;
			}

			if(modifyVolumeByOneStep(ambientSoundSourceA, ambientSoundSourceATargetVolume, generalStepSize))
			{
				needsToContinue = true;
			}

			if(modifyVolumeByOneStep(ambientSoundSourceB, ambientSoundSourceBTargetVolume, generalStepSize))
			{
				needsToContinue = true;
			}

			// Looper steps are scaled by its volume modifier (unscaled with no ambient set) so it
			// finishes with the others, but are held to at least 0.01 so a tiny modifier cannot
			// stall the fade.
			float looperStepSize = boundFloat(generalStepSize * (currentAmbientPlayer != null ? currentAmbientPlayer.instantLooperVolumeMod : 1f), 0.01f, 1f);
			if(modifyVolumeByOneStep(loopingAudioSourceA, loopingAudioSourceATargetVolume, looperStepSize))
			{
				needsToContinue = true;
			}
			
			if(modifyVolumeByOneStep(loopingAudioSourceB, loopingAudioSourceBTargetVolume, looperStepSize))
			{
				needsToContinue = true;
			}

			// The final pass, where no source moved, ends without waiting.
			if(needsToContinue)
			{
				yield return new WaitForSeconds(CHANGE_STEP_TIME);
			}

		} while (needsToContinue);


		isCrossFadeCoRoutineRunning = false;
	}

	public AudioSource PlayClipAtPoint(AudioClip clip, Vector3 pos, AudioType audioType = AudioType.SOUND_EFFECT)
	{
		float volume;
		// The category chooses which stored volume the one-shot uses.
		if (audioType == AudioType.SOUND_EFFECT) {
			volume = GetEffectsVolume ();
		} else {
			volume = getMusicVolume ();
		}

		// At zero volume nothing is created and null is returned, so callers must handle null.
		if(volume <= 0) {
			return null;
		}

		// A new GameObject named after the clip is placed at pos to carry the source.
		GameObject go = new GameObject(clip.name);
		go.transform.position = pos;
		AudioSource source = go.AddComponent<AudioSource>();

		source.clip = clip;
		source.volume = volume;

		// The coroutine runs on the manager, so the cleanup depends on the manager staying active.
		StartCoroutine (PlayClipThenDestory(source));
		return source;

	}

	private IEnumerator PlayClipThenDestory(AudioSource audioSource)
	{
		AddSourceToManager(audioSource);
		audioSource.Play();	
		// Half a second of margin is added after the clip's length before the source is removed.
		yield return new WaitForSeconds (audioSource.clip.length + 0.5f);
		RemoveSourceFromManager(audioSource);
	}

	private void AddSourceToManager(AudioSource source)
	{
		// Keyed by instance ID, which is unique per object, so adding the same source twice only
		// logs a warning.
		int instanceID = source.GetInstanceID();
		if (!sources.ContainsKey (instanceID)) {
			sources.Add(instanceID, source);
		}
		else {
			Debug.LogWarning("Attempting to re-add an audio source to the SoundManager");
		}
	}

	private void RemoveSourceFromManager(AudioSource source)
	{
		// Unity's overloaded null check also catches sources that were already destroyed.
		if (source != null && source.gameObject != null) {
			int instanceID = source.GetInstanceID();
			if (sources.ContainsKey (instanceID)) {
				sources.Remove(instanceID);
			}
			else {
				Debug.LogWarning("Failed to find and remove an audio source from the SoundManager");
			}
			// The whole temporary GameObject is destroyed, not just its AudioSource.
			Destroy(source.gameObject);
		}
		else {
			Debug.LogWarning("Trying to remove a null source from the SoundManager");
		}
	}

	public void FadeOutSources()
	{
		StartCoroutine (FadeOutSourceCoRoutine ());
	}

	private IEnumerator FadeOutSourceCoRoutine()
	{
		float volume = GetEffectsVolume ();
		// Every tracked source falls from the effects volume in ten equal steps; for example, 0.7
		// drops 0.07 every 0.05 s. With the volume at 0, the loop is skipped.
		float volumeStepSize = volume / (CHANGE_TOTAL_TIME / CHANGE_STEP_TIME);
		while (volume > 0) {
			volume-= volumeStepSize;
			foreach (KeyValuePair<int, AudioSource> keyValue in sources) {
				AudioSource source = keyValue.Value;
				if (source != null) {
					// The loop has no yield inside it, so the dictionary cannot change while it is
					// being iterated.
					source.volume = volume;
				}
			}
			yield return new WaitForSeconds (CHANGE_STEP_TIME);
		}
		
		//Stop all audio
		foreach (KeyValuePair<int, AudioSource> keyValue in sources) {
			if (keyValue.Value != null) {
				Destroy(keyValue.Value);
			}
		}
		sources.Clear ();
	}
	
	

	/// <summary>
	/// Selects whether PlayClipAtPoint uses the effects volume or the music volume.
	/// </summary>
	public enum AudioType {
		SOUND_EFFECT,
		MUSIC
	}
}
