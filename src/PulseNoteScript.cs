/*
 * Drives a pulse note's states. Hovering by a controller light or a VRTK touch moves the note from
 * Active to Hovered and back. Pulling the trigger inside the note, or a VRTK use, fades it: this
 * plays the interact sound, advances the song and turns off its collider. Update fires the
 * state-change callbacks once after a flagged change, then runs the handler for the current state,
 * which passes that state on to the child PulseNode every frame.
 */
using UnityEngine;
using VRTK;


public class PulseNoteScript : BaseNoteScript
{
    private bool mIsMouseOver = false;
    private bool mAlreadyClicked = false;
    private PulseNode child_node = null;
	private SphereCollider obj_collider;

    /// <summary>
    /// Runs every frame while the note is inactive, so OnDeath is called repeatedly rather than
    /// once.
    /// </summary>
    private void NoteInactive()
    {
		if (child_node)
			child_node.OnDeath();
    }

    private void NoteActive()
    {
        // A mouse click while mIsMouseOver is set fades the note once, and mAlreadyClicked blocks
        // repeats. Unlike the controller paths, this path plays no sound and gives no song
        // progress.
        if (!mAlreadyClicked && mIsMouseOver)
        {
			if (Input.GetMouseButtonDown(0))
			{
                mAlreadyClicked = true;
                StartCoroutine("Fade");
                state = NoteState.Faded;
            }
        }
    }

    /// <summary>
    /// Like NoteInactive, this repeats OnActivate on every frame the note stays faded.
    /// </summary>
    private void NoteFaded()
    {
		if (child_node)
			child_node.OnActivate();
    }

	// Use this for initialization
	void Start ()
	{
		base.Start();
		BPMManager.Instance.RegisterOnBeatEvent(OnBeatSync);

		child_node = GetComponentInChildren<PulseNode>();
		// Only a note that is already active at Start tells its child it has spawned.
		if (state == NoteState.Active && child_node)
			child_node.OnSpawn();
		obj_collider = GetComponent<SphereCollider>();
		if (!obj_collider)
			Debug.Log("No colliders found!");

		inter.InteractableObjectTouched += new InteractableObjectEventHandler(InterObjectTouched);
		inter.InteractableObjectUntouched += new InteractableObjectEventHandler(InterObjectUntouched);
		inter.InteractableObjectUsed += new InteractableObjectEventHandler(InterObjectUsed);
		inter.InteractableObjectUnused += new InteractableObjectEventHandler(InterObjectUnused);
	}
	
	// Update is called once per frame
	void Update ()
    {
        base.Update();

        // Callbacks get the state as it is at this frame, and run only once for each time the flag
        // is set.
        if (changeState)
        {
            if (onChangeStateCallbacks != null)
                onChangeStateCallbacks.Invoke(state);

            changeState = false;
        }

        switch (state)
        {
			case NoteState.Inactive:
				NoteInactive();
				break;
			case NoteState.Active:
				NoteActive();
				break;
			case NoteState.Faded:
				NoteFaded();
				break;
        }
	}

	void OnDisable()
	{
		base.OnDisable();
		// The collider turned off on fade is switched back on here, so the note can be touched
		// again once it is re-enabled.
		if (obj_collider)
			obj_collider.enabled = true;
	}

	void OnTriggerEnter(Collider other)
	{	
		if (other.GetComponent<ControllerLight>() && state == NoteState.Active)
		{
			state = NoteState.Hovered;

			Debug.Log("Pulse: Controller Touched");

			// CACHED.
			if (child_node)
				child_node.OnHover();
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (other.GetComponent<ControllerLight>() && state != NoteState.Inactive)
		{
			// The controller light's parent must carry VRTK_ControllerEvents. Any state except
			// Inactive can fade here, and turning off the collider afterwards stops further stay
			// calls.
			if (other.transform.parent.GetComponent<VRTK_ControllerEvents>())
			{
				if (other.transform.parent.GetComponent<VRTK_ControllerEvents>().triggerClicked)
				{
					other.GetComponent<ControllerLight>().SetTipInActivated();
					TryPlayOnInteractSound();
					ProgressSong("Inter object used");
					changeState = true;

					Debug.Log("Pulse: Controller Used");

					state = NoteState.Faded;

					if (obj_collider)
						obj_collider.enabled = false;
				}
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.GetComponent<ControllerLight>())
		{			
			// A faded note never returns to Active when the controller leaves.
			if (state != NoteState.Faded)
			{
				if (state == NoteState.Hovered)
				{
					state = NoteState.Active;
					Debug.Log("Pulse: Controller Untouched");

					//CACHED
					if (child_node)
						child_node.OnNotHover();
				}
			}
		}
	}

	private void InterObjectUsed(object sender, InteractableObjectEventArgs e)
	{
		Debug.Log(gameObject.name + ": Something used");
		if(e.interactingObject)
		{
			// Same fade as the trigger path, but guarded so it does not repeat once the note is
			// Faded.
			if (state != NoteState.Faded)
			{
				TryPlayOnInteractSound();
				ProgressSong("Inter object used");
				e.interactingObject.GetComponentInChildren<ControllerLight>().SetTipInActivated();
				changeState = true;

				Debug.Log("Pulse: Controller Used");

				state = NoteState.Faded;

				if (obj_collider)
					obj_collider.enabled = false;
			}
		}
	}

	private void InterObjectTouched(object sender, InteractableObjectEventArgs e)
	{
		Debug.Log(gameObject.name + ": Something touched");
		if(e.interactingObject)
		{
			if (state == NoteState.Active)
			{
				state = NoteState.Hovered;
				Debug.Log("Pulse: Controller Touched");

				// CACHED.
				if (child_node)
					child_node.OnHover();
			}
		}
	}
	private void InterObjectUnused(object sender, InteractableObjectEventArgs e)
	{
        if (e.interactingObject)
        {

            Debug.Log("Pulse: Controller Unused");
        }
    }
	private void InterObjectUntouched(object sender, InteractableObjectEventArgs e)
	{
        if (e.interactingObject)
        {
            if (state != NoteState.Faded)
            {
                if (state == NoteState.Hovered)
                {
                    state = NoteState.Active;
                    Debug.Log("Pulse: Controller Untouched");

                    //CACHED
                    if (child_node)
                        child_node.OnNotHover();
                }
            }
        }
    }
}
