/*
 * Opens the book and lights its lamp on hover or select. Each click or action shows the next page
 * sprite in a loop, and deselecting closes the book, turns off the lamp and hides the page.
 */
using UnityEngine;

public class BookListener : MonoBehaviour
{
    public Animator anim;
    public GameObject lamp;
    public Sprite[] bookContent;
    public SpriteRenderer renderer;
    private int index;

    void OnMouseEnter(){
        OnSelect();
    }

    void OnMouseExit(){
        OnDeselect();
    }

    void OnMouseDown(){
        OnAction();
    }

    public void OnSelect(){
        anim.SetBool("IsOpen",true);
        lamp.SetActive(true);
        index = 0;
    }

    public void OnDeselect(){
        anim.SetBool("IsOpen",false);
        lamp.SetActive(false);
        renderer.enabled = false;
    }

    public void OnAction(){
        renderer.enabled = enabled;
        // OnSelect resets index, so with three sprites the clicks show pages 0, 1, 2, 0.
        renderer.sprite = bookContent[index%bookContent.Length];
        index++;
    }
}
