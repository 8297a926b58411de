/*
 * Concrete string event type, which Unity's serializer and inspector can show.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class UnityEventString : UnityEvent<string>
{
}
