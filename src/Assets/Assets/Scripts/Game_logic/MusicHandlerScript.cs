/*
 * Cycles background audio through music, a pause, ambience and another pause, and swaps in a
 * looping fight beat on demand. Update polls whether the current source has stopped and calls
 * StartTrack. StartTrack either starts a source or, for a pause, stops one and has a coroutine
 * start the next track after `silence` seconds. Mute and fight state are kept in two separate
 * flags so that leaving a fight does not unmute a muted mix.
 */
using UnityEngine;
using System.Collections;

public class MusicHandlerScript : MonoBehaviour 
{

	private TrackType currentTrack;
	private bool triggerFighting;
	private bool muted;

	public AudioSource ambience;
	public AudioSource fightBeat;
	public AudioSource music;

	private float silence = 3f;
	/// <summary>
	/// The last instance to run Awake wins. The getter only logs when none exists and still returns
	/// null.
	/// </summary>
	private static MusicHandlerScript instance;
	public bool onlyPlayMusicOnLoop;

	public bool noMusic;


	public static MusicHandlerScript Instance {  
		get { 
			if(instance == null)
			{
				Debug.LogError("BEEB BOOP no MusicHandler instance!");
			}
			return instance; 
		}
	}

	void Awake()
	{
		instance = this;
	}



	void Start () 
	{
		// Volume is applied even when noMusic is set, since that check returns only afterwards.
		SetVolume(GameHandler.Instance.musicVolume);
		if(noMusic)
		{
			return;
		}

		if(GameHandler.Instance.muteMusic)
		{
			MuteMusic(true);
		}

		if(onlyPlayMusicOnLoop)
		{
			music.loop = true;
		}

		if(fightBeat)
		{
			fightBeat.loop = true;
		}

		StartTrack (TrackType.MUSIC);


	}

	void StartTrack(TrackType track)
	{
		if(noMusic)
		{
			return;
		}


		switch (track) {
		case TrackType.MUSIC:
			music.Play ();
				break;
		case TrackType.SILENCE_1:
			music.Stop ();
			StartCoroutine(StartTrack(TrackType.ABMBIENCE, silence));
				break;
		case TrackType.ABMBIENCE:
			ambience.Play ();
				break;
		case TrackType.SILENCE_2:
			ambience.Stop ();
			StartCoroutine(StartTrack(TrackType.MUSIC, silence));
				break;
		default:
				break;
		}

		currentTrack = track;
	}


	void Update () 
	{
		if(noMusic)
		{
			return;
		}



		// Pause states do nothing here, because the coroutine started by StartTrack alone moves
		// them on. Example with silence at 3: music ends, SILENCE_1 stops it, and 3 seconds later
		// ambience plays.
		switch (currentTrack) {
		case TrackType.MUSIC:
			// With onlyPlayMusicOnLoop the source loops, so the cycle never leaves MUSIC.
			if(music.isPlaying == false && onlyPlayMusicOnLoop == false)
			{
				StartTrack(TrackType.SILENCE_1);
			}

			break;
		case TrackType.SILENCE_1:
			break;
		case TrackType.ABMBIENCE:
			if(ambience.isPlaying == false)
			{
				StartTrack(TrackType.SILENCE_2);
			}
			break;
		case TrackType.SILENCE_2:
			break;
		default:
			break;
		}
	}

	public void StartTriggerFightMusic()
	{
		triggerFighting = true;
		if(fightBeat)
		{
			fightBeat.Play();
		}

		if(music)
		{
			music.mute = true;
		}

		if(ambience)
		{
			ambience.mute = true;
		}
	}

	public void StopTriggerFightMusic()
	{
		triggerFighting = false;
		if(fightBeat)
		{
			fightBeat.Stop();
		}

		// A mute requested through MuteMusic during the fight stays in force.
		if(!muted)
		{
			if(music)
			{
				music.mute = false;
			}
			
			if(ambience)
			{
				ambience.mute = false;
			}
		}




	}





	IEnumerator StartTrack(TrackType track, float after)
	{
		yield return new WaitForSeconds (after);
		StartTrack (track);
	}

	public void SetVolume(float vol)
	{
		if(ambience)
		{
			ambience.volume = vol;
		}
		
		if(fightBeat)
		{
			fightBeat.volume = vol;
		}
		
		if(music)
		{
			music.volume = vol;
		}

		

	}
	

	public void MuteMusic(bool mute)
	{
		muted = mute;
		if(noMusic)
		{
			return;
		}

		// During a fight, music and ambience are already muted and stay so. muted is stored above
		// so that StopTriggerFightMusic restores the requested state.
		if(!triggerFighting)
		{
			if(music)
			{
				music.mute = mute;
			}
			
			if(ambience)
			{
				ambience.mute = mute;
			}
		}

		if(fightBeat)
		{
			fightBeat.mute = mute;
		}

		




	}



	public enum TrackType 
	{
		MUSIC, 
		SILENCE_1,
		ABMBIENCE,
		SILENCE_2,
	}

}
