// Stand-in for SendMessageOptions (UnityEngine): whether SendMessage logs an error when nobody receives it.
namespace UnityEngine;

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
