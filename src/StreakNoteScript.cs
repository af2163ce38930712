/*
 * A streak note that builds interactable tori along its line and reports when they are all done.
 * Start registers with the beat manager and the VRTK interaction events, creates an inactive pool
 * of pulse objects, and finds the path LineRenderer. Once spawned is set, Update clones
 * objectToClone at each LineRenderer position into interactables_cont, numbering the torus scripts
 * in order. When currentTorusToScale exceeds the number created, the note plays its sound,
 * progresses the song, hides the tori and activates its StreakNode. Disabling the note resets that
 * progress.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class StreakNoteScript : BaseNoteScript
{

    [Header("Streak Note Settings")]
    public float m_TravelLength = 1.0f;
    public float m_TravelTime = 1.0f;
    public GameObject m_StreakPulse;
    public float m_FadeoutTime = 0.5f;

    float fadeTimer;
    float timer;

    /// <summary>
    /// With poolAmt 1 and iterator left at its default 0, streakLight reads from the single pooled
    /// pulse object.
    /// </summary>
    int poolAmt = 1;
    private int iterator;
    List<GameObject> streaks;
    Light streakLight;
    LineRenderer streakPath;
    [SerializeField]
    private GameObject interactables_cont;
    [SerializeField]
    private GameObject objectToClone;
    private int totalObjectsCreated = 0;
    [SerializeField]
    private float z_distOffset = 0.5f;
    private Vector3 distOffset;
    [SerializeField]
    private int createInteractableOffset = 0;
    [HideInInspector]
    public int currentTorusToScale = 1;

    [HideInInspector]
    public ControllerLight controller;
    [HideInInspector]
    public bool spawned;
    bool cloned;
    /// <summary>
    /// Scrolls the path texture a tenth of a tile per second along U.
    /// </summary>
    Vector2 uvAnimationRate = new Vector2(-0.1f, 0.0f);
    string textureName = "_MainTex";
    Vector2 uvOffset;
    bool start_death;
    bool played;

    [SerializeField]
    private bool debugMode;

    void Start() {
        base.Start();
        played = false;
        BPMManager.Instance.RegisterOnBeatEvent(OnBeatSync);
        streaks = new List<GameObject>();
        spawned = false;

        StreakNode node = GetComponent<StreakNode>();
        if (node)
        {
            node.OnSpawn();
        }

        distOffset = new Vector3(0, 0, z_distOffset);

        // Instantiate a pool of spheres.
        for (int i = 0; i < poolAmt; ++i) {
            // Pooled pulses are parented to this note and start inactive.
            GameObject streak = GameObject.Instantiate(m_StreakPulse, transform);
            streak.SetActive(false);
            streaks.Add(streak);
        }
        // Keep a track of the lerping spheres (start them at index 0).
        streakLight = streaks[iterator].GetComponent<Light>();
        // Update dereferences streakPath every frame, so a LineRenderer must exist on this object
        // or one of its children.
        streakPath = GetComponentInChildren<LineRenderer>();
        fadeTimer = 0;
        timer = 0;

        // The interactable may be on this object or on a child. If neither has one, no events are
        // wired and controller use can never complete the note.
        inter = GetComponent<VRTK_InteractableObject>();
        if (inter == null) {
            inter = GetComponentInChildren<VRTK_InteractableObject>();
        }
        if (inter != null) {
            inter.InteractableObjectTouched += new InteractableObjectEventHandler(InterObjectTouched);
            inter.InteractableObjectUntouched += new InteractableObjectEventHandler(InterObjectUntouched);
            inter.InteractableObjectUsed += new InteractableObjectEventHandler(InterObjectUsed);
            inter.InteractableObjectUnused += new InteractableObjectEventHandler(InterObjectUnused);
        }
    }
    void NoteInactive()
    {
        if (start_death == false)
        {
            // Update calls this every frame while the state is Inactive, and the flag makes
            // OnDeath fire only the first time.
            start_death = true;
            StreakNode node = GetComponent<StreakNode>();
            if (node)
            {
                node.OnDeath();
            }
        }
    }
    void OnDisable()
    {
        base.OnDisable();
        ResetVariables();
    }
    // Update is called once per frame
    void Update() {
        base.Update();
        uvOffset += uvAnimationRate * Time.deltaTime;
        streakPath.material.SetTextureOffset(textureName, uvOffset);

        // Tori are built on the first frame where spawned is true. cloned is not cleared on
        // disable, so re-enabling the note does not rebuild them.
        if (spawned && cloned == false){
            CreateSpheres();
            cloned = true;
        }

        // A pending state change goes to the registered callbacks if there are any; otherwise only
        // Unused has an effect, which is disabling the object. The flag is cleared in both cases
        // so the change is handled once.
        if (changeState == true)
        {
            if (onChangeStateCallbacks != null)
            {
                onChangeStateCallbacks.Invoke(state);
            }
            else
            {
                if (state == NoteState.Unused)
                {
                    gameObject.SetActive(false);
                }
                else if (state == NoteState.Faded)
                {
                }
            }
            changeState = false;
        }
        switch (state)
        {
            case NoteState.Inactive:
                {
                    NoteInactive();
                    break;
                }
            default:
                {
                    break;
                }
        }
        
        //finished path, wait for player to interact
        if (spawned == true && debugMode == false && currentTorusToScale > totalObjectsCreated && played == false)
        {
            played = true;
            TryPlayOnInteractSound();
            ProgressSong("Reached end of torus lines");
            if (controller)
                controller.SetTipInActivated();
            // Without includeInactive, this finds only torus scripts that are currently active.
            InteractableTorusScript[] torusParent = interactables_cont.GetComponentsInChildren<InteractableTorusScript>();
            foreach (InteractableTorusScript obj in torusParent)
            {
                //switch control to deactivate the objects in the sequence
                obj.gameObject.SetActive(false);
            }
            StreakNode node = GetComponent<StreakNode>();
            if (node)
            {
                node.OnActivate();
            }
        }
    }

    void InterObjectUsed(object sender, InteractableObjectEventArgs e) {
        // Only in debug mode does a controller use complete the note, and it sets changeState so
        // the next Update forwards the state.
        if (e.interactingObject && debugMode) {
            TryPlayOnInteractSound();
            ProgressSong("Inter object used");
            changeState = true;
        }
    }

    void InterObjectTouched(object sender, InteractableObjectEventArgs e) {
        if (e.interactingObject) {
            Debug.Log("Streak: Controller Touched");
        }
    }

    void InterObjectUnused(object sender, InteractableObjectEventArgs e) {
        if (e.interactingObject) {
            Debug.Log("Streak: Controller Unused");
        }
    }

    void InterObjectUntouched(object sender, InteractableObjectEventArgs e) {
        if (e.interactingObject) {
            Debug.Log("Streak: Controller Untouched");
        }
    }

    private void ResetVariables()
    {
        played = false;
        currentTorusToScale = 1;
    }

    /// <summary>
    /// Only Hovered and Active change the state, and only when a StreakNode is present; other
    /// values are ignored.
    /// </summary>
    public void ToggleHover(NoteState val)
    {
        StreakNode node = GetComponent<StreakNode>();
        if (node)
        {
            if(val == NoteState.Hovered)
            {
                node.OnHover();
                state = val;
            }
            else if(val == NoteState.Active)
            {
                node.OnNotHover();
                state = val;
            }
        }
    }
    public NoteState GetCurrentState()
    {
        return state;
    }
    void CreateSpheres()
    {
        // Tori are numbered 1..n in line order. Clones without a torus script still count toward
        // totalObjectsCreated but take no number. For example, torus, plain, torus gives
        // scaleValues 1 and 2 and a total of 3.
        int dist = 1;
        //create prefabs at the line renderer nodes
        int nodeCount = GetComponent<LineRenderer>().positionCount;
        LineRenderer clonePos = GetComponent<LineRenderer>();
        for (int ix = 0; ix < nodeCount; ++ix)
        {
            GameObject obj = GameObject.Instantiate(objectToClone);
            obj.transform.parent = interactables_cont.transform;
            // The position is set after parenting, so the LineRenderer point is used as a world
            // position whatever the container's transform.
            obj.transform.position = clonePos.GetPosition(ix);
            if (obj.GetComponent<InteractableTorusScript>())
            {
                obj.GetComponent<InteractableTorusScript>().scaleValue = dist;
                obj.GetComponent<InteractableTorusScript>().cont_parent = this;
                dist++;
            }
            totalObjectsCreated++;
        }
    }
}
