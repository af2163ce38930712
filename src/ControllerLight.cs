/*
 * Drives a controller's light stick and torus tip. Pressing C fades the stick's alpha and emission
 * in, and pressing V lerps its colour toward colorToChange. The torus tip grows while a pulse note
 * is touched, then follows that note's position, and shrinks back once released. OnTriggerEnter,
 * OnTriggerExit and the public setters only change activatedTip and the stored note, and Update
 * turns those into scale and position each frame.
 */
using UnityEngine;

public class ControllerLight : MonoBehaviour
{
    [SerializeField] private MeshRenderer lightStick;
    public Color colorToChange;
    private Color originalColor;
    [SerializeField] private float lerpColorTimer;
    private float maxLerpTimer;
    private bool changeColor;
    private float colorValuePerFrame;
    [SerializeField] private Transform torusTipObject, torusPosition;
    private Transform currentParentObject;
    [SerializeField] private float scaleFactor = 1.0f;
    private bool activatedTip;
    private Vector3 originalScale,maxScale;
    [SerializeField] private float maxScaleLerpTimer = 1.0f;
    private float scaleLerpTimer;
    private Vector3 currentNotePosition;
    private Vector3 originalTorusPosition;
    [SerializeField] private float alphaTimer;
    private float maxTimer;
    private bool changeAlpha;
    private float alphaValuePerFrame;
    [SerializeField] private float brightnessFactor;
    private float maxBrightnessFactor;
    private float brightnessValuePerFrame;

    void Start()
    {
        maxTimer = alphaTimer;
        maxBrightnessFactor = brightnessFactor;
        maxLerpTimer = lerpColorTimer;
        // Per-frame step sizes are computed once from the deltaTime at Start, so the fades later
        // advance by a fixed amount per frame, not per second.
        alphaValuePerFrame = Time.deltaTime / maxTimer;
        brightnessValuePerFrame = Time.deltaTime / maxBrightnessFactor;
        colorValuePerFrame = Time.deltaTime / maxLerpTimer;
        activatedTip = false;
        originalScale = torusTipObject.localScale;
        // maxScale is the tip's fully grown size; scaleFactor also sets how fast the tip grows
        // below.
        maxScale = originalScale * scaleFactor;
        scaleLerpTimer = 0.0f;
        originalTorusPosition = torusPosition.localPosition;
    }

    void Update()
    {

        // Alpha fade-in: each frame adds one step to alpha and to the brightness factor until
        // alphaTimer, reset to maxTimer when the fade starts, runs out.
        if(changeAlpha)
        {
            Color fadeOut = lightStick.material.color;
            fadeOut.a += alphaValuePerFrame;
            lightStick.material.SetColor("_Color", fadeOut);
            // Emission is written only while brightnessFactor is below the inspector value, so
            // brightening stops once it reaches that value.
            if(brightnessFactor < maxBrightnessFactor )
            {
                lightStick.material.SetColor("_EmissionColor", fadeOut * brightnessFactor);
            }
            alphaTimer -= Time.deltaTime;
            brightnessFactor += brightnessValuePerFrame;
            if(alphaTimer <= 0)
            {
                changeAlpha = false;
            }
        }

        if(changeColor )
        {
            // lerpColorTimer is the lerp fraction, so the colour reaches colorToChange once it hits
            // 1, after maxLerpTimer seconds.
            lerpColorTimer += colorValuePerFrame;
            Color newColor = Color.Lerp(originalColor, colorToChange, lerpColorTimer);
            lightStick.material.SetColor("_Color", newColor);
            lightStick.material.SetColor("_EmissionColor", newColor * brightnessFactor);
            if(lerpColorTimer >= 1.0f)
            {
                changeColor = false;
            }
        }

        // C restarts the fade from alpha 0 only when no colour lerp is running. V below waits for
        // the fade in the same way, so the two effects do not overlap, even when both keys are
        // pressed in one frame.
        if(changeColor == false && Input.GetKeyDown(KeyCode.C))
        {
            Color newColor = lightStick.material.color;
            newColor.a = 0.0f;
            lightStick.material.SetColor("_Color", newColor);
            lightStick.material.SetColor("_EmissionColor", newColor * brightnessValuePerFrame );
            alphaTimer = maxTimer;
            brightnessFactor = 0;
            changeAlpha = true;
        }

        if(changeAlpha == false && Input.GetKeyDown(KeyCode.V))
        {
            lerpColorTimer = 0.0f;
            // The current colour becomes the lerp start, so the change continues from whatever the
            // fade or an earlier lerp left.
            originalColor = lightStick.material.color;
            changeColor = true;
        }

        if(activatedTip)
        {
            // scaleLerpTimer serves as the lerp fraction but advances by deltaTime times
            // scaleFactor and is compared with maxScaleLerpTimer; with both set to 1, the tip
            // grows over one second.
            if(scaleLerpTimer < maxScaleLerpTimer)
            { 
                Vector3 lerpScale = Vector3.Lerp(originalScale, maxScale, scaleLerpTimer);
                torusTipObject.localScale = lerpScale;
                scaleLerpTimer += Time.deltaTime * scaleFactor;
            }

            if(scaleLerpTimer >= maxScaleLerpTimer)
            {
                // Once fully grown, the torus is moved to the note's world position every frame.
                torusTipObject.localScale = maxScale;
                torusPosition.transform.position = currentNotePosition;
            }
        }
        else
        {
            // When released, the same timer runs backward so the tip shrinks along the same curve,
            // snapping to originalScale at zero.
            if(scaleLerpTimer > 0.0f)
            {
                Vector3 lerpScale = Vector3.Lerp(originalScale, maxScale, scaleLerpTimer);
                torusTipObject.localScale = lerpScale;
                scaleLerpTimer -= Time.deltaTime * scaleFactor;
                if(scaleLerpTimer <= 0.0f)
                {
                    torusTipObject.localScale = originalScale;
                }
            }
        }
        
    }
    private void OnTriggerEnter(Collider other)
    {
        // Only a collider carrying PulseNoteScript whose BaseNoteScript reports it is not yet
        // interacted activates the tip, and it is then marked interacted.
        if(activatedTip == false && other.GetComponent<PulseNoteScript>() && other.GetComponent<BaseNoteScript>().GetInteracted() == false)
        {
            activatedTip = true;
            other.GetComponent<BaseNoteScript>().SetInteracted(true);
            currentNotePosition = other.transform.position;
            // The torus's local position is saved here so exit can put it back.
            originalTorusPosition = torusPosition.localPosition;
            currentParentObject = other.transform;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(currentParentObject != null )
        {
            // Only the exit of the same note that was recorded releases it, clearing its
            // interacted flag and returning the torus.
            if(currentParentObject.GetComponent<PulseNoteScript>() && other.transform == currentParentObject)
            {
                other.GetComponent<BaseNoteScript>().SetInteracted(false);
                torusPosition.transform.localPosition = originalTorusPosition;
                currentParentObject = null;
                if(activatedTip)
                {
                    activatedTip = false;
                }
            }
        }
    }

    public void SetTipActivated()
    {
        activatedTip = true;
    }

    public void SetTipInActivated()
    {
        // Unlike the trigger exit, this leaves the note's interacted flag untouched.
        activatedTip = false;
        torusPosition.localPosition = originalTorusPosition;
        currentParentObject = null;
    }

    /// <summary>
    /// Sets the target that the torus follows once grown; it does not activate the tip by itself.
    /// </summary>
    public void SetNoteTransform( Transform other )
    {
        currentNotePosition = other.position;
        currentParentObject = other;
    }
}
