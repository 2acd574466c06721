using UnityEngine;

/// <summary>
/// The menu's backdrops, its children; child 0 is the main one, shown behind the world map.
/// </summary>
public class z_MenuDecor : MonoBehaviour
{
    public void ShowMainBackground()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void CloseAllBackgrounds()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
