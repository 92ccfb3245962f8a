/*
 * Starts the game by moving the sky and the camera to set positions together, then activating the
 * starting root.
 */
using ext;
using UnityEngine;

public class StartGameButton : MonoBehaviour
{
    public GameObject Canvas;
    public Vector3 TargetCameraPos;
    public float TransitionTime;
    public GameObject StartingRoot;
    public GameObject Sky;
    public Vector3 SkyPos;

    public async void StartGame()
    {
        LeanTween.move(Sky, SkyPos, TransitionTime);
        // Both tweens use the same duration, but only the camera tween is awaited before the
        // starting root is turned on.
        await LeanTween.move(Camera.main!.gameObject, TargetCameraPos, TransitionTime).MakeOnCompleteTask();
        StartingRoot.SetActive(true);
    }
}
