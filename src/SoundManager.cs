/*
 * Keeps one persistent audio manager across scenes and plays short effect clips for table actions.
 * The first instance survives scene loads and reads the music and sound settings from PlayerPrefs,
 * and any later instance destroys itself. Callers pass a SoundType to PlayButtonSound, which maps
 * it to a clip and plays it as a one-shot on the gameplay source while sound is enabled.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; other scripts reach the manager through it.
    /// </summary>
    public static SoundManager _instance;

    public AudioSource backGroundAudioSource;
    public AudioSource gameplayAudioSource;

    public bool isMusicEnabled;
    public bool isSoundEnabled;

    /// <summary>
    /// Each value except CardShow maps to one clip field in PlayButtonSound.
    /// </summary>
    public enum SoundType
    {
        DefaultSound,
        Check,
        Call,
        Fold,
        Bet,
        Raise,
        Allin,
        CardDeal,
        CardShow,
        CardShuffle,
        ChipsWin,
        CardFlip,
        Flop,
        AfterFlop,
        TourrnamentComplete,
        Slider
    }

    public AudioClip defaultButtonSound;
    public AudioClip checkSound;
    public AudioClip callSound;
    public AudioClip foldSound;
    public AudioClip betSound;
    public AudioClip raiseSound;
    public AudioClip allInSound;
    public AudioClip cardDealSound;
    public AudioClip chipsWinSound;
    public AudioClip cardShuffleSound;
    public AudioClip tournamentCompleteSound;
    public AudioClip cardFlipSound;
    public AudioClip flopSound;
    public AudioClip afterFlopSound;
    public AudioClip sliderSound;

    void Awake()
    {
        // Both flags start off and are turned on below only when their setting is absent or stored
        // as 0.
        if (_instance == null)
        {
            isMusicEnabled = false;
            isSoundEnabled = false;

            _instance = this;
            DontDestroyOnLoad(gameObject);        //mark root as DontDestroyOnLoad();
        }
        else
        {
            // Returning here keeps the duplicate from reading settings or starting a second music
            // track.
            DestroyImmediate(gameObject);
            return;
        }

        // A stored 0 means on, so music is enabled and the background track starts; any other
        // stored value leaves music off and silent.
        if (PlayerPrefs.HasKey("IsMusicEnabled"))
        {
            if (PlayerPrefs.GetInt("IsMusicEnabled") == 0)
            {
                isMusicEnabled = true;
                backGroundAudioSource.Play();
            }
        }
        else
        {
            isMusicEnabled = true;
            backGroundAudioSource.Play();
        }

        // Effects follow the same rule: an absent setting or a stored 0 turns sound on.
        if (PlayerPrefs.HasKey("IsSoundEnabled"))
        {
            if (PlayerPrefs.GetInt("IsSoundEnabled") == 0)
            {
                isSoundEnabled = true;
            }
        }
        else
        {
            isSoundEnabled = true;
        }
    }

    public void PlayButtonSound(SoundType type)
    {
        // With sound off every request is dropped, including the button click.
        if (!isSoundEnabled)
        {
            return;
        }

        switch (type)
        {
            case SoundType.DefaultSound:
                // The generic button click plays at half volume, and every other clip plays at
                // full volume.
                gameplayAudioSource.PlayOneShot(defaultButtonSound, 0.5f);
                break;

            case SoundType.Check:
                gameplayAudioSource.PlayOneShot(checkSound, 1f);
                break;

            case SoundType.Call:
                gameplayAudioSource.PlayOneShot(callSound,1f);
                break;

            case SoundType.Fold:
                gameplayAudioSource.PlayOneShot(foldSound,1f);
                break;

            case SoundType.Bet:
                gameplayAudioSource.PlayOneShot(betSound, 1f);
                break;

            case SoundType.Raise:
                gameplayAudioSource.PlayOneShot(raiseSound, 1f);
                break;

            case SoundType.Allin:
                gameplayAudioSource.PlayOneShot(allInSound, 1f);
                break;

            case SoundType.CardDeal:
                gameplayAudioSource.PlayOneShot(cardDealSound, 1f);
                break;

            // CardShow has no clip and plays nothing.
            case SoundType.CardShow:
                
                break;

            case SoundType.CardShuffle:
                gameplayAudioSource.PlayOneShot(cardShuffleSound, 1f);
                break;

            case SoundType.ChipsWin:
                gameplayAudioSource.PlayOneShot(chipsWinSound,1f);
                break;

            case SoundType.CardFlip:
                gameplayAudioSource.PlayOneShot(cardFlipSound, 1f);
                break;

            case SoundType.Flop:
                gameplayAudioSource.PlayOneShot(flopSound, 1f);
                break;

            case SoundType.AfterFlop:
                gameplayAudioSource.PlayOneShot(afterFlopSound, 1f);
                break;

            case SoundType.TourrnamentComplete:
                gameplayAudioSource.PlayOneShot(tournamentCompleteSound, 1f);
                break;
            case SoundType.Slider:
                gameplayAudioSource.PlayOneShot(sliderSound, 1f);
                break;
        }
    }
}
