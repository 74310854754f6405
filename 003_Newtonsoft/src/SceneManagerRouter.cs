/*
 * Gives UI events an instance method that loads the main menu through SceneController.
 */
using UnityEngine;

public class SceneManagerRouter : MonoBehaviour
{
    public void LoadMainMenu()
    {
        SceneController.LoadMainMenu();
    }
}
