/*
 * Places segments points evenly on a circle of the given radius in the LineRenderer's local XY
 * plane, then shifts the line left by a tenth of the radius.
 */
using UnityEngine;

public class ControllerCircleInstantiationScript : MonoBehaviour
{
    [SerializeField] private float radius;
    [SerializeField] private int segments = 1;
    [SerializeField] private LineRenderer line;

    void Start()
    {
        line.positionCount = segments;
        CreatePoints();
        Vector3 circlePosition = line.transform.localPosition;
        circlePosition.x = -radius /10;
        line.transform.localPosition = circlePosition;


    }

    void Update()
    {

    }
    void CreatePoints()
    {
        float angle = 0f;
        for(int i = 0; i<segments; i++)
        {
            float x, y;
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * radius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * radius;

            line.SetPosition(i, new Vector3(x, y, 0));

            // The step is 360/segments degrees, so with 4 segments the points sit at 0, 90, 180
            // and 270 degrees; the first point is not repeated at the end.
            angle += 360f/segments;
        }
    }
}
