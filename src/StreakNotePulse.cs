/*
 * Intensifies a particle system while the mouse is pressed over this object's collider. Start
 * records the base emission rate and start speed. The mouse callbacks track hover and button
 * state. Update applies 2x emission and 5x speed while both hold and restores the originals
 * otherwise.
 */
using UnityEngine;
using VRTK;

public class StreakNotePulse : MonoBehaviour {
    private ParticleSystem m_pSystem;
    private float originalEmissionRate;
    private float originalSpeed;
    private bool mouseWithin;
    private bool mouseDown;
    // Use this for initialization
    void Start () {
        m_pSystem = GetComponent<ParticleSystem>();
        // The emission and main modules are handles into the particle system, so setting their
        // properties takes effect without any reassignment.
        var pSystemEmission = m_pSystem.emission;
        var pSystemMain = m_pSystem.main;
        originalEmissionRate = pSystemEmission.rateOverTimeMultiplier;
        originalSpeed = pSystemMain.startSpeedMultiplier;
    }
	
	// Update is called once per frame
	void Update () {
        var pSystemEmission = m_pSystem.emission;
        var pSystemMain = m_pSystem.main;
        // A press counts only if it starts while hovered. If the mouse leaves while held, the
        // boost stops, but mouseDown stays set until OnMouseUp.
        if (mouseWithin == true && Input.GetMouseButtonDown(0))
        {
            this.mouseDown = true;
        }
        if (mouseWithin == true && this.mouseDown == true)
        {
            pSystemEmission.rateOverTimeMultiplier = originalEmissionRate * 2f;
            pSystemMain.startSpeedMultiplier = originalSpeed * 5f;
        }
        else
        {
            pSystemEmission.rateOverTimeMultiplier = originalEmissionRate;
            pSystemMain.startSpeedMultiplier = originalSpeed;
        }
        
    }

    void OnMouseUp()
    {
        this.mouseDown = false;
    }

    void OnMouseEnter()
    {
        this.mouseWithin = true;
    }

    void OnMouseExit()
    {
        this.mouseWithin = false;
    }
}
