/*
 * Gives UI events an instance to target and passes each call on to static GameController or
 * UIController methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameControllerStaticRouter : MonoBehaviour
{
    public void StartSimulation()
    {
        // Starting goes through the UI controller's play-button handler, not through
        // GameController directly.
        UIController.PlayButtonPressed();
    }

    public void StartSimulationWithCode(InputField textfield)
    {
        GameController.StartSimulationWithCode(textfield);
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
