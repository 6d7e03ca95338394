using UnityEngine;

public class UnityCalliOS : MonoBehaviour
{
    /// <summary>
    /// Has no body, so calling it does nothing on any platform.
    /// </summary>
    public static void GoToCommnet()
    {
    }
}
