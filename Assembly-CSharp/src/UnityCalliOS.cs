/*
 * Opens the iOS system prompt that asks the user to rate the app.
 */
using UnityEngine;

public class UnityCalliOS : MonoBehaviour
{
    public static void GoToCommnet()
    {
        UnityEngine.iOS.Device.RequestStoreReview();
    }
}
