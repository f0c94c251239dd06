/*
 * Music player kept across scene loads that shuffles Tracks and plays them in a loop, lowering the
 * volume outside scene 0. Awake removes duplicates, and Start picks the order and registers the
 * scene-load handler that sets defaultVolume. Update moves to the next clip when one ends.
 * LateUpdate fades the music out and pauses it while the menu object is active, then fades it back
 * up to defaultVolume.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioPlayer : MonoBehaviour
{
    public AudioClip[] Tracks;
    private bool play;
    private int track;
    [HideInInspector]
    public float defaultVolume = 1f;
    public GameObject menu;
    private AudioSource src;


    void OnLevelWasLoaded(int level)
    {

    }

    void Awake()
    {
        // When another player already exists, the new copy destroys itself so the first one keeps
        // playing without a restart.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }


    // Use this for initialization
    void Start()
    {
        src = GetComponent<AudioSource>();
        if (Tracks.Length > 0)
        {
            // The order is shuffled once per run, and track starts at 0, so the first clip played
            // is random.
            UnityExtensions.Shuffle(new System.Random(), Tracks);
            src.clip = Tracks[track];
            src.Play();
            play = true;
        }
        defaultVolume = src.volume;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Scene build index 0 plays at full volume 1 and any other scene at 0.3. LateUpdate fades
        // towards this value.
        if (scene.buildIndex == 0)
        {
            src.volume = 1f;
            defaultVolume = 1f;
        }
        else
        {
            src.volume = 0.3f;
            defaultVolume = 0.3f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A clip that has stopped means it finished, unless the menu fade cleared play. The index
        // wraps: with 3 tracks, index 2 becomes 3, which is above 2, so it resets to 0.
        if (play && !src.isPlaying && !AudioListener.pause)
        {
            track++;
            if (track > Tracks.Length - 1)
                track = 0;
            src.clip = Tracks[track];
            src.Play();
        }
    }

    void LateUpdate()
    {
        if (menu != null)
        {
            if (menu.activeSelf)
            {
                if (src.volume > 0f)
                {
                    // At 10 units per second, a fade from 1 to 0 takes about 0.1 s. Once the
                    // volume reaches 0, play is cleared so Update does not treat the pause as a
                    // finished clip.
                    src.volume -= Time.deltaTime * 10f;
                }
                else
                {
                    play = false;
                    src.Pause();
                }
            }
            else
            {
                if (src.volume < defaultVolume)
                {
                    src.UnPause();
                    play = true;
                    src.volume += Time.deltaTime * 10f;
                }
            }
        }
        else
        {
            // With no menu assigned, the volume is still raised after a fade, for example when a
            // scene load raises defaultVolume from 0.3 to 1.
            if (src.volume < defaultVolume)
            {
                src.UnPause();
                play = true;
                src.volume += Time.deltaTime * 10f;
            }
        }
    }
}
