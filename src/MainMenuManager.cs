/*
 * Drives the main menu. It switches between the main panel and the join-server panel, and starts a
 * game either by loading the scene by name or by connecting the Client and loading scene index 2.
 * Cancel returns to the main panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    public static MainMenuManager instance;
    public GameObject MainMenu;
    public GameObject JoinServerMenu;

    public InputField ipAdress;
    public InputField username;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("Instance already exists, destroying object!");
            // Destroy(this) removes only this component and leaves the duplicate's GameObject in
            // place.
            Destroy(this);
        }
    }

    public void NewGame()
    {
        SceneManager.LoadScene("GameScene");
    }

    public void OpenJoinServerMenu()
    {
        MainMenu.SetActive(false);
        JoinServerMenu.SetActive(true);
    }

    public void OpenMainMenu()
    {
        MainMenu.SetActive(true);
        JoinServerMenu.SetActive(false);
    }

    public void JoinServer()
    {
        Client.instance.ConnectToServer(ipAdress.text, username.text);
        // The connection is requested first, then the scene load.
        SceneManager.LoadScene(2);
    }

    private void Update()
    {
        if(Input.GetButtonDown("Cancel"))
        {
            OpenMainMenu();
        }
    }

    public void Exit()
    {
        Application.Quit();

    }

}
