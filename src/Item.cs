/*
 * Base pickup that may remove itself by chance at Start, gathers outline components from its whole
 * hierarchy, and shows them only while the player is within 10 units. Start looks up the
 * PlayerController that Update measures distance to, so subclasses must call base.Start before
 * base.Update runs. Take plays the sound and empties the outline list, so the highlight then stops
 * changing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour
{
    [Range(0, 100)]
    public int itemChance = 80;
    public string hintText = "";
    public bool canBeNull;
    public AudioClip takeSound;
    /// <summary>
    /// Starts true, so the first Update with the player far away turns the outlines off.
    /// </summary>
    private bool outlineEnabled = true;
    private List<cakeslice.Outline> outlines = new List<cakeslice.Outline>();
    private PlayerController playerController;
    // Start is called before the first frame update
    public virtual void Start()
    {
        // Looked up first: a removed item still gets this frame's Update.
        playerController = FindObjectOfType<PlayerController>();
        // Random.Range with ints returns 0 to 100 inclusive. With itemChance 80, rolls 81 to 100
        // remove the item, so it survives 81 times in 101.
        if (canBeNull && Random.Range(0, 101) > itemChance)
        {
            Destroy(gameObject);
            return;
        }

        GetOutline(transform);
    }

    /// <summary>
    /// Walks the tree depth-first, starting with root, and collects every Outline found.
    /// </summary>
    private void GetOutline(Transform root)
    {
        var outline = root.GetComponent<cakeslice.Outline>();
        if (outline != null)
        {
            outlines.Add(outline);
        }
        for (int i = 0; i < root.childCount; i++)
        {
            GetOutline(root.GetChild(i));
        }

    }

    // Update is called once per frame
    public virtual void Update()
    {
        // Outlines are switched only when the player crosses the 10-unit distance, not every
        // frame.
        if (Vector3.Distance(transform.position, playerController.transform.position) < 10f)
        {
            if (!outlineEnabled)
            {
                for (int i = 0; i < outlines.Count; i++)
                {
                    outlines[i].enabled = true;
                }
                outlineEnabled = true;
            }
        }
        else
        {
            if (outlineEnabled)
            {
                for (int i = 0; i < outlines.Count; i++)
                {
                    outlines[i].enabled = false;
                }
                outlineEnabled = false;
            }
        }
    }

    /// <summary>
    /// Uses a throwaway object that is destroyed after the clip's length. A spatialBlend of 0 plays
    /// it as 2D sound, at the same loudness anywhere.
    /// </summary>
    public void PlaySound(AudioClip clip, Vector3 position)
    {
        var newAudio = new GameObject("TempAudio");
        newAudio.transform.position = position;
        var newSource = newAudio.AddComponent<AudioSource>();
        newSource.clip = clip;
        newSource.spatialBlend = 0f;
        newSource.minDistance = 1f;
        newSource.maxDistance = 15f;
        newSource.rolloffMode = AudioRolloffMode.Linear;
        newSource.Play();
        Destroy(newAudio, clip.length);
    }

    public virtual void Take()
    {
        outlines.Clear();
        if (takeSound != null)
        {
            PlaySound(takeSound, transform.position);
        }
    }
}
