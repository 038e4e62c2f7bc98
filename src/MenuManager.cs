/*
 * Lets the first controller choose between the book and the telephone. Pushing the left stick
 * right selects the book, left selects the telephone, and A triggers the selected item's action.
 * The previous item is deselected on a switch.
 */
using InputSystem;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public TelephoneListener tel;
    public BookListener book;

    [SerializeField]
    private ControllerManager m_controllerManager;

    /// <summary>
    /// Starts as Undefined, the enum's default, so A does nothing until the stick has been pushed.
    /// </summary>
    private MenuState state;

    private enum MenuState
    {
        Undefined,
        Book,
        Telephone
    };

    void Update()
    {
        // 0.3 is the dead zone. While the stick is held, a switch happens only on a change of
        // direction, but the log line runs every frame.
        if (Mathf.Abs(m_controllerManager.GetAxisForIndex("leftStickX", 0)) > 0.3f)
        {
            if (m_controllerManager.GetAxisForIndex("leftStickX", 0) > 0)
            {
                switch (state)
                {
                    case MenuState.Undefined:
                        state = MenuState.Book;
                        // Selecting the book resets its page index, so returning to it starts the
                        // pages again.
                        book.OnSelect();
                        break;
                    case MenuState.Book:
                        //already selected
                        break;
                    case MenuState.Telephone:
                        state = MenuState.Book;
                        book.OnSelect();
                        tel.OnDeselect();
                        break;
                }
            }
            else
            {
                switch (state)
                {
                    case MenuState.Undefined:
                        state = MenuState.Telephone;
                        tel.OnSelect();
                        break;
                    case MenuState.Book:
                        state = MenuState.Telephone;
                        tel.OnSelect();
                        book.OnDeselect();
                        break;
                    case MenuState.Telephone:
                        //already selected
                        break;
                }
            }
            Debug.Log("New Selected: " + state);
        }

        if (m_controllerManager.GetButtonDownForIndex("aButton", 0))
        {
            if (state == MenuState.Book)
            {
                book.OnAction();

            }

            if (state == MenuState.Telephone)
            {
                tel.OnAction();

            }
        }

    }
}
