using UnityEngine;

/// <summary>
/// Instance methods that forward to static controllers, so UI events can call them.
/// </summary>
public class GameControllerStaticRouter : MonoBehaviour
{
    public void StartSimulation()
    {
        UIController.PlayButtonPressed();
    }

    public void StopSimulation()
    {
        GameController.StopSimulation();
    }

    public void BackToWorldMap()
    {
        GameController.BackToWorldMap();
    }

    public void BackToMainMenu()
    {
        GameController.BackToMainMenu();
    }
}
