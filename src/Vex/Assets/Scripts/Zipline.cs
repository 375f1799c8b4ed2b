using UnityEngine;

// On the "Line": the line runs from its parent's position to endPoint, relative to the parent
public class Zipline : MonoBehaviour
{
    public Vector2 endPoint;
    public int direction = 1;

    void Start()
    {
        direction = endPoint.x < 0 ? -1 : 1;
    }

    // The line wobbles while it is ridden
    public void StartZipline()
    {
        PlayLine("Zipline_Active");
    }

    public void EndZipline()
    {
        PlayLine("Zipline_Idle");
    }

    void PlayLine(string state)
    {
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().Play(state, 0, 0);
        }
    }

    public bool ZiplineDone(float x)
    {
        float endX = transform.parent.position.x + endPoint.x;
        return direction > 0 ? x >= endX : x <= endX;
    }

    // The line's height at x
    public float GetPositionY(float x)
    {
        Vector2 start = transform.parent.position;
        float t = Mathf.Clamp01((x - start.x) / endPoint.x);
        return start.y + endPoint.y * t;
    }
}
