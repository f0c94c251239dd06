/*
 * Plays named clips on a UI panel. Animate picks a clip by name, jumps the transform to the clip's
 * start offset and scale, and Update then eases the position, the scale and the alpha of every
 * Image and Text below it toward the clip's targets each frame, using unscaled time. Colours are
 * recorded in imageMemory at Awake, on Refresh and before each ToInitial clip, and are put back
 * when a clip ends or Stop is called. While a clip runs, the EventSystem object is switched off,
 * which blocks input until the colours are restored. Clips named "Open" activate the panel before
 * moving it, and clips named "Close" deactivate it on arrival.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIAnimation : MonoBehaviour
{
    /// <summary>
    /// Selects the alpha each Image or Text fades toward: ToInitial uses its recorded colour's
    /// alpha, and ToZero uses full transparency.
    /// </summary>
    public enum OpacityAnimationType : int
    {
        ToInitial = 0,
        ToZero = 1
    }

    /// <summary>
    /// AnimateFrom and AnimateTo are offsets from the position the panel had when Animate was
    /// called. Speed is the lerp factor scaled to 30 fps: at 60 fps, Speed 0.5 gives 0.5 * (1/60) *
    /// 30 = 0.25 of the remaining distance per frame.
    /// </summary>
    [System.Serializable]
    public class UIAnimationClip
    {
        public string Name;
        public Vector3 AnimateFrom;
        public Vector3 AnimateTo;
        public Vector3 ScaleFrom = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3 ScaleTo = new Vector3(1.0f, 1.0f, 1.0f);
        public float Speed = 0.5f;

        public OpacityAnimationType OpacityAnimation = OpacityAnimationType.ToInitial;

        /// <summary>
        /// Animate overwrites startPosition and oldPosition on every clip; oldPosition is where the
        /// panel returns when RestorePosition is set.
        /// </summary>
        [HideInInspector]
        public Vector3 startPosition;
        [HideInInspector]
        public Vector3 oldPosition;
    }

    [System.Serializable]
    public class ImageMemory
    {
        public Transform Object;
        public Color AnimateColor;
        public ImageMemory(Transform obj, Color color)
        {
            Object = obj;
            AnimateColor = color;
        }
    }
    /// <summary>
    /// Recorded colours keyed by transform; lookups take the first match, so later appends for the
    /// same object never override earlier ones, and only Refresh clears the list.
    /// </summary>
    List<ImageMemory> imageMemory = new List<ImageMemory>();
    public Transform Root;
    /// <summary>
    /// When set, this object's Image is enabled on Open, disabled at the start of Close and
    /// re-enabled when any clip finishes.
    /// </summary>
    public bool DisableBlur;
    public bool RestorePosition = true;
    public delegate void StartEvent(string animName);
    public delegate void EndEvent(string animName);
    /// <summary>
    /// Fires after the clip is found, before the panel is moved.
    /// </summary>
    public event StartEvent onStartPlaying;
    public event EndEvent onEndPlaying;
    public UIAnimationClip[] Clips;
    /// <summary>
    /// Non-null only while a clip is running or Stop has not yet cleared it; Update dereferences it
    /// whenever isPlaying is true.
    /// </summary>
    UIAnimationClip currentAnimation;
    bool isPlaying;
    EventSystem Events;
    /// <summary>
    /// Finish tolerances on the distance to the target: 2 units for position and 0.1 for scale.
    /// </summary>
    float delta = 2;
    float scaleDelta = 0.1f;
    private void Awake()
    {
        // Records colours before any clip runs, so the first Close can fade back to them.
        SaveImagesOpacity(transform);
        Events = FindObjectOfType<EventSystem>();
    }
    /// <summary>
    /// Aborts the running clip without firing onEndPlaying or changing active state; scale goes
    /// back to one whatever ScaleTo was.
    /// </summary>
    public void Stop()
    {
        if (currentAnimation != null)
        {
            RestoreImagesOpacity(transform);
            if (RestorePosition)
            {
                transform.position = currentAnimation.oldPosition;
            }
            isPlaying = false;
            currentAnimation = null;
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }
    /// <summary>
    /// Ignored while a clip plays. If no clip has the given name, nothing moves and no event fires.
    /// </summary>
    public void Animate(string animationName)
    {
        if (!isPlaying)
        {
            for (int i = 0; i < Clips.Length; i++)
            {
                // Every clip's positions are rebased on the current position, not only the chosen
                // one.
                Clips[i].oldPosition = transform.position;
                Clips[i].startPosition = transform.position + Clips[i].AnimateFrom;
            }
            currentAnimation = Clips.Where(x => x.Name == animationName).FirstOrDefault();
            if (currentAnimation != null)
            {
                if (onStartPlaying != null) onStartPlaying(animationName);
                
                if (currentAnimation.OpacityAnimation == OpacityAnimationType.ToInitial)
                {
                    // Appends entries; colours recorded earlier for the same objects still win on
                    // lookup.
                    SaveImagesOpacity(transform);
                }
                // The object must be active before Update can run, so Open activates it first;
                // when Root is set, Root is activated instead.
                if (currentAnimation.Name == "Open")
                {
                    if (DisableBlur && GetComponent<Image>() != null)
                    {
                        GetComponent<Image>().enabled = true;
                    }
                    if (Root != null)
                    {
                        Root.gameObject.SetActive(true);
                    }
                    else
                    {
                        gameObject.SetActive(true);
                    }
                }
                if (currentAnimation.Name == "Close" && (DisableBlur))
                {
                    GetComponent<Image>().enabled = false;
                }


                // Snap to the start pose; Update eases from here.
                transform.position = currentAnimation.startPosition;
                transform.localScale = currentAnimation.ScaleFrom;
                isPlaying = true;
            }
        }
    }
    public bool IsPlaying()
    {
        return isPlaying;
    }
    /// <summary>
    /// Runs per frame with unscaled time, so paused time scales do not stop the animation.
    /// </summary>
    void Update()
    {
        if (isPlaying)
        {
            Vector3 targetPosition = currentAnimation.oldPosition + currentAnimation.AnimateTo;
            transform.position = Vector3.Lerp(transform.position, targetPosition, currentAnimation.Speed * Time.unscaledDeltaTime * 30.0f);
            if (transform.localScale != currentAnimation.ScaleTo)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, currentAnimation.ScaleTo, currentAnimation.Speed * Time.unscaledDeltaTime * 30.0f);
            }
            AnimateImages(transform);
            // Lerp only approaches the target, so completion uses a tolerance on the distance to
            // it: a position 1.7 units short of the target is within 2, so it finishes.
            if (Vector3.Distance(transform.position, targetPosition) <= delta)
            {
                if (Vector3.Distance(transform.localScale, currentAnimation.ScaleTo) <= scaleDelta)
                {
                    // Snap exactly to the end pose before any restore.
                    transform.position = targetPosition;
                    transform.localScale = currentAnimation.ScaleTo;
                    // Deactivating here also stops further Update calls on this object when Root
                    // is not set.
                    if (currentAnimation.Name == "Close")
                    {
                        if (Root != null)
                        {
                            Root.gameObject.SetActive(false);
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }
                    }
                    if (DisableBlur)
                    {
                        GetComponent<Image>().enabled = true;
                    }
                    // Puts back the recorded colours and re-enables the EventSystem, ending the
                    // input block.
                    RestoreImagesOpacity(transform);
                    if (RestorePosition)
                    {
                        transform.position = currentAnimation.oldPosition;
                    }
                    isPlaying = false;
                    // Handlers receive the name while currentAnimation is still set; it is cleared
                    // right after.
                    if (onEndPlaying != null) onEndPlaying(currentAnimation.Name);
                    currentAnimation = null;
                }
            }

        }
    }
    /// <summary>
    /// Switches the EventSystem off each frame, then steps the alpha of root, of Root (on the first
    /// call of the frame only) and of each direct child toward the target, and recurses into every
    /// child. Only alpha moves; RGB keeps the graphic's current values.
    /// </summary>
    void AnimateImages(Transform root)
    {
        Events.gameObject.SetActive(false);
        ImageMemory mem = null;
        foreach (var item in imageMemory)
        {
            if (item.Object == root)
            {
                mem = item;
                break;
            }
        }
        if (mem != null)
        {
            Color _targetColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            if (currentAnimation.OpacityAnimation == OpacityAnimationType.ToInitial)
            {
                _targetColor = mem.AnimateColor;
            }
            else
            {
                _targetColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            if (root.GetComponent<Image>() != null)
            {
                Color col = root.GetComponent<Image>().color;
                root.GetComponent<Image>().color = new Color(col.r, col.g, col.b, Mathf.Lerp(col.a, _targetColor.a, currentAnimation.Speed * Time.unscaledDeltaTime * 30.0f));

            }
            if (root.GetComponent<Text>() != null)
            {
                Color col = root.GetComponent<Text>().color;
                root.GetComponent<Text>().color = new Color(col.r, col.g, col.b, Mathf.Lerp(col.a, _targetColor.a, currentAnimation.Speed * Time.unscaledDeltaTime * 30.0f));

            }
        }
        // mem may still hold root's entry from above; it is replaced only when an entry for Root
        // is found.
        if (root == transform && Root != null && Root.GetComponent<Image>() != null)
        {
            foreach (var item in imageMemory)
            {
                if (item.Object == Root)
                {
                    mem = item;
                    break;
                }
            }
            if (mem != null)
            {
                Color _targetColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                if (currentAnimation.OpacityAnimation == OpacityAnimationType.ToInitial)
                {
                    _targetColor = mem.AnimateColor;
                }
                else
                {
                    _targetColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
                Color col = Root.GetComponent<Image>().color;
                Root.GetComponent<Image>().color = new Color(col.r, col.g, col.b, Mathf.Lerp(col.a, _targetColor.a, currentAnimation.Speed * Time.unscaledDeltaTime * 30.0f));
            }
        }
        for (int i = 0; i < root.childCount; i++)
        {
            mem = null;
            foreach (var item in imageMemory)
            {
                if (item.Object == root.GetChild(i))
                {
                    mem = item;
                    break;
                }
            }
            if (mem != null)
            {
                Color _targetColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                if (currentAnimation.OpacityAnimation == OpacityAnimationType.ToInitial)
                {
                    _targetColor = mem.AnimateColor;
                }
                else
                {
                    _targetColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
                if (root.GetChild(i).GetComponent<Image>() != null)
                {
                    Color col = root.GetChild(i).GetComponent<Image>().color;
                    root.GetChild(i).GetComponent<Image>().color = new Color(col.r, col.g, col.b, Mathf.Lerp(col.a, _targetColor.a, currentAnimation.Speed * Time.unscaledDeltaTime * 30.0f));

                }
                if (root.GetChild(i).GetComponent<Text>() != null)
                {
                    Color col = root.GetChild(i).GetComponent<Text>().color;
                    root.GetChild(i).GetComponent<Text>().color = new Color(col.r, col.g, col.b, Mathf.Lerp(col.a, _targetColor.a, currentAnimation.Speed * Time.unscaledDeltaTime * 30.0f));

                }
            }
            AnimateImages(root.GetChild(i));
        }
    }
    /// <summary>
    /// Rebuilds the colour record from the current state, for example after children were added or
    /// recoloured.
    /// </summary>
    public void Refresh()
    {
        imageMemory.Clear();
        SaveImagesOpacity(transform);
    }
    /// <summary>
    /// Registers one Image, keeping its current colour, unless its transform already has an entry.
    /// </summary>
    public void AddImageMemory(Image img)
    {
        if (imageMemory.Where(x => x.Object == img.transform).FirstOrDefault() == null)
        {
            Color color = img.color;
            ImageMemory mem = new ImageMemory(img.transform, color);
            imageMemory.Add(mem);
        }
    }
    /// <summary>
    /// Records the colours of Root, root and each child, then recurses, so a child is recorded both
    /// as a child and as the next root. An object with both Image and Text gets two entries, and
    /// the Image one is found first.
    /// </summary>
    void SaveImagesOpacity(Transform root)
    {
        if (Root != null && Root.GetComponent<Image>() != null)
        {
            Color color = Root.GetComponent<Image>().color;
            ImageMemory mem = new ImageMemory(Root, color);
            imageMemory.Add(mem);
        }
        if (root.GetComponent<Image>() != null)
        {
            Color color = root.GetComponent<Image>().color;
            ImageMemory mem = new ImageMemory(root, color);
            imageMemory.Add(mem);
        }
        if (root.GetComponent<Text>() != null)
        {
            Color color = root.GetComponent<Text>().color;
            ImageMemory mem = new ImageMemory(root, color);
            imageMemory.Add(mem);
        }
        for (int i = 0; i < root.childCount; i++)
        {
            if (root.GetChild(i).GetComponent<Image>() != null)
            {
                Color color = root.GetChild(i).GetComponent<Image>().color;
                ImageMemory mem = new ImageMemory(root.GetChild(i), color);
                imageMemory.Add(mem);
            }
            if (root.GetChild(i).GetComponent<Text>() != null)
            {
                Color color = root.GetChild(i).GetComponent<Text>().color;
                ImageMemory mem = new ImageMemory(root.GetChild(i), color);
                imageMemory.Add(mem);
            }
            SaveImagesOpacity(root.GetChild(i));
        }
    }
    /// <summary>
    /// Re-enables the EventSystem, then sets each Image and Text under root to the first colour
    /// recorded for its transform.
    /// </summary>
    void RestoreImagesOpacity(Transform root)
    {
        if (!Events.gameObject.activeSelf)
        {
            Events.gameObject.SetActive(true);
        }
        if (root.GetComponent<Image>() != null)
        {
            root.GetComponent<Image>().color = imageMemory.Where(x => x.Object == root).FirstOrDefault().AnimateColor;

        }
        if (root.GetComponent<Text>() != null)
        {
            root.GetComponent<Text>().color = imageMemory.Where(x => x.Object == root).FirstOrDefault().AnimateColor;

        }
        for (int i = 0; i < root.childCount; i++)
        {
            if (root.GetChild(i).GetComponent<Image>() != null)
            {
                root.GetChild(i).GetComponent<Image>().color = imageMemory.Where(x => x.Object == root.GetChild(i)).FirstOrDefault().AnimateColor;

            }
            if (root.GetChild(i).GetComponent<Text>() != null)
            {
                root.GetChild(i).GetComponent<Text>().color = imageMemory.Where(x => x.Object == root.GetChild(i)).FirstOrDefault().AnimateColor;

            }
            RestoreImagesOpacity(root.GetChild(i));
        }
    }
    /// <summary>
    /// Multiplies the recorded colour by (1, 1, 1, opacity): a recorded alpha of 0.8 with opacity
    /// 0.5 gives 0.4, and RGB is unchanged.
    /// </summary>
    void SetImagesOpacity(Transform root, float opacity)
    {
        if (root.GetComponent<Image>() != null)
        {
            root.GetComponent<Image>().color = imageMemory.Where(x => x.Object == root).FirstOrDefault().AnimateColor * new Color(1.0f, 1.0f, 1.0f, opacity);

        }
        if (root.GetComponent<Text>() != null)
        {
            root.GetComponent<Text>().color = imageMemory.Where(x => x.Object == root).FirstOrDefault().AnimateColor * new Color(1.0f, 1.0f, 1.0f, opacity);

        }
        for (int i = 0; i < root.childCount; i++)
        {
            if (root.GetChild(i).GetComponent<Image>() != null)
            {
                root.GetChild(i).GetComponent<Image>().color = imageMemory.Where(x => x.Object == root.GetChild(i)).FirstOrDefault().AnimateColor * new Color(1.0f, 1.0f, 1.0f, opacity);

            }
            if (root.GetChild(i).GetComponent<Text>() != null)
            {
                root.GetChild(i).GetComponent<Text>().color = imageMemory.Where(x => x.Object == root.GetChild(i)).FirstOrDefault().AnimateColor * new Color(1.0f, 1.0f, 1.0f, opacity);

            }
            SetImagesOpacity(root.GetChild(i), opacity);
        }
    }
}
