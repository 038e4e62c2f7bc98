/*
 * Holds a character's hat and head sprite renderers; SetHat swaps the hat sprite.
 */
using UnityEngine;

namespace PlayerInstance
{
    public class SetDatHatUp : MonoBehaviour
    {
        public SpriteRenderer m_hatObject;
        public SpriteRenderer m_headObject;

        public void SetHat(Sprite hat)
        {
            m_hatObject.sprite = hat;
        }
    }
}
