/*
 * Scrolls a material's texture in short bursts. After interval seconds it sets _ScrollX and
 * _ScrollY to the speeds for move seconds, then sets them back to zero for interval seconds, and
 * repeats.
 */
using UnityEngine;

public class UnlitTextureScrollXY : MonoBehaviour
{
    [Range(1.0f, 10.0f)]
    public float interval=2.0f;
    [Range(0.0f, 1.0f)]
    public float move = 0.1f;
    public float speedX;
    public float speedY;

    Material mat;
    float next;
    float _sx, _sy;

    int status = 0;

    void Start()
    {
        // Renderer.material returns this renderer's own material instance, so other objects
        // sharing the material are not affected.
        mat = GetComponent<MeshRenderer>().material;

        mat.SetFloat("_ScrollX", 0.0f);
        mat.SetFloat("_ScrollY", 0.0f);

        next = Time.time + interval;
    }

    void Update()
    {
        if (next <= Time.time)
        {
            if (status == 0)
            {
                // Only positive speeds are written; a zero or negative speed leaves that axis at 0
                // from Start, so it never scrolls.
                if(speedX > 0)
                    mat.SetFloat("_ScrollX", speedX);
                if (speedY > 0)
                    mat.SetFloat("_ScrollY", speedY);
                status = 1;
                // With interval 2 and move 0.1, the texture scrolls for 0.1s in every 2.1s cycle.
                next = Time.time + move;
            }
            else
            {
                next = Time.time + interval;
                status = 0;
                if (speedX > 0)
                    mat.SetFloat("_ScrollX", 0.0f);
                if (speedY > 0)
                    mat.SetFloat("_ScrollY", 0.0f);
            }
        }
    }
}
