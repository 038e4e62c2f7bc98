/*
 * One objective row in the UI. Update recolours the background every frame: blue while
 * highlighted, otherwise green once completed, otherwise white, so a highlight overrides
 * completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UIObjective : MonoBehaviour
{
    public Image background;
    public Text text;
    public Image imageBack;
    public Image imageFront;

    private bool completed = false;
    private bool highlighted = false;
    
    public void Complete()
    {
        completed = true;
    }

    void Update()
    {
        if (highlighted)
        {
            background.color = new Color(0, 0, 1, 1);
        }
        else if (completed)
        {
            background.color = new Color(0, 1, 0, 1);
        }
        else
        {
            background.color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// With overlapping calls, the first to finish clears the flag for all of them.
    /// </summary>
    public IEnumerator Highlight(float t)
    {
        highlighted = true;
        yield return new WaitForSeconds(t);
        highlighted = false;
    }
}
