/*
 * Highlights the telephone and its lamp on hover or select. On the first click or action it plays
 * the click animation and loads sceneName once delay seconds have passed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TelephoneListener : MonoBehaviour
{
    public Animator anim;
    public GameObject lamp;

    public string sceneName = "Final";
    public float delay = 1;

    private float starttime;
    private bool isLoading;
    // Update is called once per frame
    void Update()
    {
        // Clicked at a time of 10 with a delay of 1, the scene loads on the first frame after time
        // 11.
        if (isLoading && (Time.time - delay) > starttime)
        {
            SceneManager.LoadScene(sceneName);
        }

    }
    void OnMouseEnter()
    {
        OnSelect();
    }

    void OnMouseExit()
    {
        OnDeselect();
    }

    void OnMouseDown()
    {
        OnAction();
    }

    public void OnSelect()
    {
        anim.SetBool("IsMouseOver", true);
        lamp.SetActive(true);
    }

    public void OnDeselect()
    {
        anim.SetBool("IsMouseOver", false);
        lamp.SetActive(false);
    }

    public void OnAction()
    {
        if (!isLoading)
        {
            anim.SetTrigger("IsClicked");
            isLoading = true;
            starttime = Time.time;
        }
    }

}
