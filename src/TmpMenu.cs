/*
 * A scene menu: Start labels each button under Canv with its GameObject name, and LoadLVL loads
 * the scene named after the currently selected UI object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TmpMenu : MonoBehaviour
{
    public Canvas Canv;

    public void LoadLVL()
    {
        Debug.Log("Loading scene " + EventSystem.current.currentSelectedGameObject.name);

        try
        {
            SceneManager.LoadScene(EventSystem.current.currentSelectedGameObject.name);
        }
        catch
        {
        }
    }

    // Use this for initialization
    void Start()
    {
        Button[] buttons = Canv.GetComponentsInChildren<Button>();
        foreach (Button bt in buttons)
        {
            Text txt = bt.GetComponentInChildren<Text>();

            // This makes each button's label match the scene name that LoadLVL loads when that
            // button is selected.
            txt.text = bt.name;
        }
    }
}
