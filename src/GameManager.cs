using TMPro;
using UnityEngine;

/// <summary>
/// Holds the game's random numbers and tuning, and shows the game-over screen.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager gameDaddy;

    public System.Random rand = new System.Random();

    // Degrees shared between the children of a split, and the least turn each one gets.
    public double childSpawnRange = 60;
    public double childMinDegree = 15;

    public double currentRunnerSpeed;
    public double speedPerLevelIncrease = 0.001;

    public GameObject gameOverScreen;

    private void Awake()
    {
        if (gameDaddy == null)
        {
            gameDaddy = this;
        }
    }

    public void EndOfGame()
    {
        gameOverScreen.SetActive(true);
        gameOverScreen.GetComponent<TextMeshProUGUI>().text = "Score: " + RootManager.rootDaddy.Score;
    }
}
