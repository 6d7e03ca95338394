/*
 * Cycles an Image through sprites. Every interval seconds it fades out over 0.5s, switches to the
 * next sprite (wrapping to the first), and fades back in over 0.5s.
 */
using DG.Tweening;
using UnityEngine;

public class ImageScroller : MonoBehaviour
{
    [Range(1.0f, 10.0f)]
    public float interval = 2.0f;

    public Sprite[] sprites;
    float next;
    int index;
    UnityEngine.UI.Image image;

    private void Start()
    {
        image = GetComponent<UnityEngine.UI.Image>();
        // Needs at least one sprite; an empty array throws here.
        image.sprite = sprites[0];

        next = Time.time + interval;
    }

    void Update () {
		if(next <= Time.time)
        {
            image.DOFade(0, 0.5f).OnComplete(delegate {

                    index++;
                    if (index >= sprites.Length)
                        index = 0;

                    image.sprite = sprites[index];
                    image.DOFade(1, 0.5f).OnComplete(delegate
                    {
                    });
                });

            // The timer restarts when the fade-out begins, and a fade cycle takes 1s, so with the
            // minimum interval of 1 the next fade-out starts just as the fade-in ends.
            next = Time.time + interval;
        }
	}
}
