// Stand-in for VRTK (VRTK): a controller's UI pointer holding the pointer event data (hovered objects).
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VRTK
{
    public class VRTK_UIPointer : MonoBehaviour
    {
        [NonSerialized] public PointerEventData pointerEventData;

        protected virtual void Awake()
        {
            pointerEventData = new PointerEventData(null);
        }
    }
}
