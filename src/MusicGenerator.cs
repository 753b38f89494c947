/*
 * Plays the game's music through two AudioSources created on the first Init call. Source 1 carries
 * menu, intro, stage, pre-round, sundown and game-over clips; source 2 plays the post-stage
 * one-shot. Every music volume comes from a per-source fade target multiplied by the user and
 * default volumes in UpdateSourceVolumes, and FadeMusic moves those targets frame by frame in
 * coroutines. Game events choose clips and fades, while Update turns player x movement into
 * grid-subdivision crossings that start each stage's melody once NextStageLogic has fetched the
 * spawn manager. Init must run before anything touches the sources; SetGameState and EndStage(-1)
 * call it.
 */
using System.Collections;
using UnityEngine;

public class MusicGenerator : MonoBehaviour {
//
// Publics
//
    // Set these in the inspector.
	public AudioClip IntroTrack;
	public AudioClip menuLoopSound;
	public AudioClip PostStageTrack;
	public AudioClip PreRoundTrack;

	public int NoteSequenceLength;
	/// <summary>
	/// Splits each grid chunk into this many equal parts when ProcessPlayerMovement looks for
	/// crossings.
	/// </summary>
	public int ChunkSubdivisions;
	public int RandomNoteFrequency;
    public bool DebugDisplay = false;

	/// <summary>
	/// Final source volume is fade target × UserMusicVolume × DefaultMusicVolume, e.g. 1.0 × 1.0 ×
	/// 0.4 = 0.4.
	/// </summary>
	public float DefaultMusicVolume = 0.4f;	
	public float UserMusicVolume = 1.0f;
	public float SFXVolume = 1.0f;
//
// Privates
//
    AudioClip[] ProceduralToneSequence;
	int CurrentStage;
	int BeatCount;
	bool initialized;
	/// <summary>
	/// Fade multipliers for source 1 and source 2, animated by FadeMusicInternal.
	/// </summary>
	float MusicVolumeTarget1 = 1.0f;
	float MusicVolumeTarget2 = 1.0f;
	int lastNote;
	AudioSource source;
	bool source1Paused;
	AudioSource source2;
	bool source2Paused;
	WorldSpawnManager mSpawnManager;
	Vector3 mLastPlayerPos;

    public StageMelodyInfo[] allStageMelodyInfo;
    public AudioClip mSundownMusic;
    public float mSunDownMusicSunAngle;
    /// <summary>
    /// Once set, stage melodies, jump ducking and the pre-round and post-stage tracks are
    /// suppressed until StartRound clears it.
    /// </summary>
    bool bSundownMusic;

    public void Init() {
		// The guard stops repeated calls from adding more AudioSources.
		if (!initialized) {
			this.source = gameObject.AddComponent<AudioSource>();
			this.source2 = gameObject.AddComponent<AudioSource>();
			this.source.priority = 0;
			this.source2.priority = 0;
			// Music ignores AudioListener.volume, which SetSfxVolume uses for effects, so only
			// UpdateSourceVolumes controls music loudness.
			this.source.ignoreListenerVolume = true;
			this.source2.ignoreListenerVolume = true;
			GameOptions opt = GameState.Instance().mOptions;
			SetMusicVolume(opt.mMusicVolume);
			SetSfxVolume(opt.mSfXVolume);
			this.initialized = true;
		}
    }

	public void SetGameState(CurrentGameState state) {
		Init();
		if (state == CurrentGameState.GS_Menu) {
			source.clip = menuLoopSound;
			// Starts silent so the fade below rises from zero to 0.2 over 5 seconds.
			MusicVolumeTarget1 = 0.0f;
			UpdateSourceVolumes();
			source.loop = true;
			source.Play();
			FadeMusic(0.2f, 5f, 1);
		}
		// The menu state also matches here, so a 0.5 s fade of source 1 to zero starts alongside
		// the menu fade-in, and both write MusicVolumeTarget1 every frame.
		if ((state != CurrentGameState.GS_Playing) && (state != CurrentGameState.GS_GameOver)) {
			FadeMusic(0.0f, 0.5f, 2);
			FadeMusic(0.0f, 0.5f, 1);
		}
	}

	public void Destroy() {
		StopAll();
		GameObject.Destroy(gameObject);
	}

    public void StopAll() {
        if (source.isPlaying) {
            source.Stop();
        }
		if (source2.isPlaying) {
			source2.Stop();
		}
		// Also ends running fades, stage logic and jump handling, leaving volumes wherever they
		// were.
		StopAllCoroutines();
    }

    public void NotifySunAngle(float angle) {
        // Runs once per round, because the flag stays set until StartRound; the clip check stops a
        // restart when sundown music is already loaded.
        if (!bSundownMusic && angle > mSunDownMusicSunAngle && source.clip != mSundownMusic) {
            bSundownMusic = true;
            StartCoroutine(TransitionToSunDown());
        }
    }

    /// <summary>
    /// Fades both sources out over one second, waits that long, swaps source 1 to the sundown clip
    /// and fades it back to full.
    /// </summary>
    IEnumerator TransitionToSunDown() {
        FadeMusic(0.0f, 1.0f, 1);
        FadeMusic(0.0f, 1.0f, 2);
        yield return new WaitForSeconds(1f);
        source.clip = mSundownMusic;
        source.Play();
        FadeMusic(1.0f, 1.0f, 1);

    }

	void Update() {
		if (mSpawnManager) {
			Player p = GameState.Instance().mPlayer;
			if (!p) {
				return;
			}
			float gridsize = SpawnPatternUtils.mGridSize;
			// Snaps x to a grid line by truncating toward zero, e.g. x = -25 with grid 10 gives
			// -20, so the offset passed on is -5.
			float currentGridPos = (int)(p.transform.position.x / gridsize) * gridsize;
			ProcessPlayerMovement(mLastPlayerPos, p.transform.position, p.transform.position.x - currentGridPos, gridsize);
			mLastPlayerPos = p.transform.position;
		}
	}

	void UpdateSourceVolumes() {
		source.volume = MusicVolumeTarget1 * UserMusicVolume * DefaultMusicVolume;
		source2.volume = MusicVolumeTarget2 * UserMusicVolume * DefaultMusicVolume;		
	}

	void FadeMusic(float targetVolume, float fadeTime, int sourceIndex = 1) {
		StartCoroutine(FadeMusicInternal(targetVolume, fadeTime, sourceIndex));
	}

	/// <summary>
	/// Interpolates linearly from the current target by elapsed fraction, e.g. start 1.0, target
	/// 0.3, fadeTime 0.5: after 0.25 s the target is 0.65.
	/// </summary>
	IEnumerator FadeMusicInternal(float targetVolume, float fadeTime, int sourceIndex) {
		float start = MusicVolumeTarget1;
		if (sourceIndex == 2) {
			start = MusicVolumeTarget2;
		}
		float timeLeft = fadeTime;

		while (timeLeft > 0.0f) {
			// Clamping at zero makes the last pass reach a fraction of exactly 1.
			timeLeft = Mathf.Max(0.0f, timeLeft - Time.deltaTime);

			float newVol = Mathf.Lerp(start, targetVolume, (fadeTime - timeLeft) / fadeTime);
			if (sourceIndex == 1) {
				MusicVolumeTarget1 = newVol;
			}
			else {
				MusicVolumeTarget2 = newVol;
			}
			UpdateSourceVolumes();
			yield return new WaitForEndOfFrame();
		}
		// A fadeTime of zero or less skips the loop, so source 1 jumps straight to the target
		// while source 2 keeps its old value.
		if (sourceIndex == 1) {
			MusicVolumeTarget1 = targetVolume;
		}
		UpdateSourceVolumes();
	}
		
	// Handle End Stage
	public void EndStage(int stageNum) {
		if (stageNum == -1)  { // whoops we need to initialize the audio system if you dont go through the game ui.
			Init();
		}
		BeatCount = 0;
		// Started by name with stageNum + 1, so EndStage(-1) runs stage 0, which skips the
		// post-stage track.
		StartCoroutine("NextStageLogic", stageNum+1);
	}

	IEnumerator NextStageLogic(int newStage) {
		var worldDef = this.WorldDef();
		while (GameState.Instance().mCurrentState != CurrentGameState.GS_Playing) {
			yield return new WaitForEndOfFrame();
		}
		if (!mSpawnManager) {
			mSpawnManager = GameState.Instance().SpawnManager();
		}
		// Stopping by name works because PlayerJumped starts HandleJumpMusic by name too.
		StopCoroutine("HandleJumpMusic"); // stop jump music, whatever state it was in... 
		if (!worldDef.overrideMusic) {
			if (PostStageTrack && (newStage > 0) && !bSundownMusic) {
				// Source 1 fades out over one second; after half of it, source 2 plays the
				// post-stage track at full level.
				FadeMusic(0f, 1.0f, 1);
				yield return new WaitForSeconds (0.5f);
				MusicVolumeTarget2 = 1.0f;
				UpdateSourceVolumes();
				source2.PlayOneShot (PostStageTrack);	
			}
			yield return new WaitForSeconds (0.5f);

			// Make sure player is still alive.
			Player p = GameState.Instance().mPlayer;
			if (!p) {
				yield break;
			}
			CharacterController c = p.GetComponent<CharacterController>();

			// compute grid size
			float gridSize = mSpawnManager.GridSize();
		
			if (PreRoundTrack) {
				// Enqueue pre round message.
				float len = PreRoundTrack.length;
				// Begin playing pre-stage track when player is within predetermined distance.
				while ((GameState.Instance().mCurrentState == CurrentGameState.GS_Playing) && (c != null)) {
					// compute dist along stage
					float speed = c.velocity.x;
					float currGrid = (int)(p.transform.position.x / gridSize) * gridSize;
					float currDist = p.transform.position.x - currGrid;
					// Distance to the stage boundary, e.g. progress -3, grid 10, currDist 4 gives
					// (3 - 1) × 10 + 6 = 26.
					float distToGo = ((-mSpawnManager.GetStageGridProgress()-1) * gridSize + (gridSize-currDist));
					float timeToGo = distToGo / speed;
					// Starting the pre-round track when the seconds left fall below its length
					// makes it end near the boundary; the player also gets the time remaining.
					if (timeToGo < len) {
                        if (!bSundownMusic) {
							source.clip = PreRoundTrack;
                            MusicVolumeTarget1 = 1.0f;
                            UpdateSourceVolumes();
                            source.loop = false;
                            source.Play();
							UpdateSourceVolumes();
						}
						GameState.Instance().mPlayer.BeginStageMessage(timeToGo);
						break;
					}
					// A negative distance means the boundary is already behind, so stop waiting.
					if (distToGo < 0.0f) {
						break;
					}
					yield return null;
				}
			}
		}
	}

	public void PlayerDied() {
        source.clip = GameState.Instance().mAudio_GameOver;
        source.loop = true;
        MusicVolumeTarget1 = 1.0f;
        UpdateSourceVolumes();
        source.Play();
	}

	public void PlayerJumped() {
        if (!bSundownMusic) {
            // Ducks source 1 to 0.3 over half a second; HandleJumpMusic restores it.
            FadeMusic(0.3f, 0.5f, 1);
            StartCoroutine("HandleJumpMusic");
        }
	}

	IEnumerator HandleJumpMusic() {
		// Waits half a second for the jump to rise, holds while the player is above y = 10, then
		// fades back to full if still playing.
		Player p = GameState.Instance().mPlayer;
		// wait for player to jump a bit
		yield return new WaitForSeconds(0.5f);
		if (p) {
			while (p.transform.position.y > 10.0f) {
				yield return null;
			}
			if (GameState.Instance().mCurrentState == CurrentGameState.GS_Playing) {
				FadeMusic(1.0f, 0.5f, 1);
			}
		}
	}

	public void StartRound() {
        bSundownMusic = false;
		// Seeds the last position so the first Update measures movement from the start point.
		mLastPlayerPos = GameState.Instance().mPlayerStartPoint.position;
		var worldDef = this.WorldDef();
		if (!worldDef.overrideMusic) {
			source.clip = IntroTrack;
			MusicVolumeTarget1 = 0.0f;
			UpdateSourceVolumes();
			source.loop = true;
			source.Play();
			FadeMusic(0.2f, 5f, 1);
			// Both fades start from zero; until this one ends after one second, both write the
			// target each frame, then only the 5 s fade toward 0.2 remains.
			FadeMusic(0.0f, 1f, 1);
		}
		else {
			MusicVolumeTarget1 = 0.0f;
			UpdateSourceVolumes();
			source.clip = GameState.Instance().mAssetLibrary.FindMusicClip(worldDef.overrideMusicId);
            source.loop = true;
            source.Play();
			// An override clip fades in from silence to full over two seconds.
			FadeMusic(1.0f, 2f, 1);
		}
	}
	
	public void PlayerStartedSpeedPowerup() {
	}
	
	public void PlayerEndingSpeedPowerup() {
	}

	/// <summary>
	/// Distances run along -x from the chunk start. A crossing is reported when the subdivision
	/// index changes or the distance turns from negative to positive, since truncation maps both
	/// -0.5 and 0.5 to index 0. E.g. chunk 10 with 4 subdivisions is 2.5 wide: 2.0 → 2.6 moves
	/// index 0 → 1 and reports 1.
	/// </summary>
	public void ProcessPlayerMovement(Vector3 frameStartPos, Vector3 frameEndPos, float chunkStartDist, float chunkSize) {
		float chunkSubSize = chunkSize / ChunkSubdivisions;
		float playerStartDist = -frameStartPos.x - chunkStartDist;
		float playerEndDist = -frameEndPos.x - chunkStartDist;
		int chunkNum = (int)(playerStartDist / chunkSubSize);

		int endChunkNum= (int)(playerEndDist / chunkSubSize);

		if ((chunkNum != endChunkNum) || ((playerStartDist < 0.0f) && (playerEndDist > 0.0f))) {
			PlayerPassedGridSubdivision(endChunkNum);
		}
	}
		
	public void SetMusicVolume(float v) {
		UserMusicVolume = v;
		UpdateSourceVolumes();		
	}

	public void SetSfxVolume(float v) {
		// Scales to 75 % and applies it globally to listener and NGUI sounds, e.g. 1.0 becomes
		// 0.75.
		SFXVolume = v * 0.75f;
		AudioListener.volume = SFXVolume;
		NGUITools.soundVolume = SFXVolume;
	}

	public void PlayerPassedGridSubdivision(int subDiv) {
		var worldDef = this.WorldDef();
		if ((worldDef != null) && worldDef.overrideMusic) {
			return;
		}
		int playerProgress = mSpawnManager.GetStageGridProgress();

        if (GameState.Instance().mCurrentState != CurrentGameState.GS_Playing) return;

		var stage = GameState.Instance().mPlayer.Stage();
		if (playerProgress >= 0) {
			// Restarts the melody when the stage changes, or at progress 0 when nothing is
			// playing.
			if (((playerProgress == 0) && !source.isPlaying) || (CurrentStage != stage) ) {
				MusicVolumeTarget1 = 1.0f;
				UpdateSourceVolumes();
				CurrentStage = stage;
	            if (allStageMelodyInfo.Length > 0 && !bSundownMusic) {
	                // Wraps the stage index, e.g. stage 5 with 3 melodies uses index 2.
	                int index = CurrentStage % allStageMelodyInfo.Length;
	                var track = allStageMelodyInfo[index].mMusicTrack;
	                if (track) {
	                    source.GetComponent<AudioSource>().clip = track;
	                    source.loop = true;
	                    source.Play();
	                }
	            }	
			}
		}

        if (DebugDisplay) {
            GameState.Instance().mPlayer.SetPlayerMessage("beat: " + BeatCount, -1f, 0, false);
        }
	}

	WorldDefinition WorldDef() {
		return GameState.Instance().worldDef;
	}

	public void PlayOneShotFX(AudioClip clip, AudioSource source, float volume = 1.0f) {
		// The parameter hides the field, so only the given source changes, scaled by the effects
		// volume.
		source.volume = volume * SFXVolume;
		source.PlayOneShot(clip);
	}
}
