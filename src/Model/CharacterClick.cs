/*
 * Raises OnMouseClick, when it is set, on a press and release over this object's collider.
 */
using System;
using UnityEngine;

namespace ETModel
{
    public class CharacterClick : MonoBehaviour
    {
        public Action OnMouseClick;

        private void OnMouseUpAsButton()
        {
            OnMouseClick?.Invoke();
        }
    }
}
