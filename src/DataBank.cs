/*
 * Holds shared effect assets and a list of surface types, each mapping a set of tags to bullet
 * holes, bullet effects and footstep sounds, reached by other scripts through a static singleton.
 */
using System.Linq;
using UnityEngine;

public class DataBank : MonoBehaviour
{
    public static DataBank singleton;
    public GameObject bloodSplash;

    [System.Serializable]
    public class SurfaceType
    {
        public string[] tags;
        public GameObject[] bulletHoles;
        public GameObject[] bulletEffects;
        public AudioClip[] footstepSounds;

        /// <summary>
        /// Each getter returns a random entry, or null when its array is empty.
        /// </summary>
        public GameObject GetRandomBulletEffect()
        {
            if (bulletEffects.Length > 0)
            {
                int n = Random.Range(0, bulletEffects.Length);
                return bulletEffects[n];
            }
            return null;
        }

        public GameObject GetRandomBulletHole()
        {
            if (bulletHoles.Length > 0)
            {
                int n = Random.Range(0, bulletHoles.Length);
                return bulletHoles[n];
            }
            return null;
        }

        public AudioClip GetRandomFootstepSound()
        {
            if (footstepSounds.Length > 0)
            {
                int n = Random.Range(0, footstepSounds.Length);
                return footstepSounds[n];
            }
            return null;
        }
    }

    public SurfaceType[] surfaceTypes;

    private void Start()
    {
        // Assigned in Start, so it may still be unset for code running in other objects' Start
        // methods.
        singleton = this;
    }

    /// <summary>
    /// Returns the first surface whose tags include tag, or null if none does.
    /// </summary>
    public SurfaceType GetSurface(string tag)
    {
        return (from x in surfaceTypes where x.tags.Contains(tag) select x).FirstOrDefault();
    }
}
