using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ImageSpiner : MonoBehaviour
{
    public float speed = -200f;
    RectTransform rtf;
    // Start is called before the first frame update
    void Start()
    {
        rtf = this.transform.GetComponent<RectTransform>();

    }

    // Update is called once per frame
    void Update()
    {
        // Speed is in degrees per second; scaling by frame time keeps the spin rate frame-rate
        // independent.
        this.transform.eulerAngles += new Vector3(0, 0, speed * Time.deltaTime);
    }
}
