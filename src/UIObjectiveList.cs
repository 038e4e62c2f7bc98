/*
 * Creates objective rows as children of this transform and highlights all of them together.
 */
using UnityEngine;

public class UIObjectiveList : MonoBehaviour
{
    public GameObject UIObjectivePrefab;
    
    public UIObjective AddNewObjective(string description)
    {
        // The prefab must carry a UIObjective, and the row is appended under this transform.
        UIObjective go = Instantiate(UIObjectivePrefab, transform).GetComponent<UIObjective>();
        go.text.text = description;
        return go;
    }

    /// <summary>
    /// Each image is shown only when its sprite is non-null. When both are given, the front image
    /// moves down 5 units and the back image moves down 15, so they sit offset.
    /// </summary>
    public UIObjective AddNewObjective(string description, Sprite frontImageSprite, Sprite backImageSprite)
    {
        UIObjective go = AddNewObjective(description);
        if (frontImageSprite != null)
        {
            go.imageFront.sprite = frontImageSprite;
            go.imageFront.gameObject.SetActive(true);
        }

        if (backImageSprite != null)
        {
            go.imageBack.sprite = backImageSprite;
            go.imageBack.gameObject.SetActive(true);
        }

        if (frontImageSprite != null && backImageSprite != null)
        {
            go.imageFront.transform.localPosition += new Vector3(0, -5);
            go.imageBack.transform.localPosition += new Vector3(0, -15);
        }
        
        return go;
    }

    /// <summary>
    /// Covers every active UIObjective under this object and runs the coroutines on this list;
    /// PlayerInteraction passes 1 second.
    /// </summary>
    public void HighlightPlayerObjectives(float t)
    {
        var objectives = GetComponentsInChildren<UIObjective>();
        foreach (var obj in objectives)
        {
            StartCoroutine(obj.Highlight(t));
        }
    }
}
